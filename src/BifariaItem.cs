/*
 * Serves as the entry button for the Bif Aria window, locked until the user's best stage reaches
 * the "Bif_Stage" script value. The lock overlay is refreshed on each enable, and the same check
 * gates opening the window on press.
 */
using UnityEngine;
using UnityEngine.UI;

public class BifariaItem : MonoBehaviour
{
    public Text textDescription;

    public BifAriaUI bifAriaUI;
    public GameObject nodeLimit;

    private void Awake()
    {
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_279");
    }

    /// <summary>
    /// Rechecked each time the object is enabled. The overlay is hidden once maxStageValue,
    /// truncated to int, is at least the limit.
    /// </summary>
    public void OnEnable()
    {
        int limitStage = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("Bif_Stage"));

        if ((int)UserDataAccessor.currentUser.maxStageValue >= limitStage)
            nodeLimit.gameObject.SetActive(false);
        else
            nodeLimit.gameObject.SetActive(true);
    }

    /// <summary>
    /// Repeats the stage check at press time. On pass, the window is initialised before it is
    /// activated; otherwise the Ares_319 toast is shown.
    /// </summary>
    public void OnBtn()
    {
        int limitStage = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("Bif_Stage"));

        if ((int)UserDataAccessor.currentUser.maxStageValue >= limitStage)
        {
            bifAriaUI.Initialize();
            bifAriaUI.gameObject.SetActive(true);
        }
        else
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_319"), 2.0f);
    }
}
