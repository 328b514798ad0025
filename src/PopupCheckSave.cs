/*
 * Offers a choice between loading the existing save and overwriting it. Both buttons mark the save
 * check as done in the game config and start their own load path. Each then shows the
 * initializer's loading node and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupCheckSave : MonoBehaviour
{

    public Text textLoad;
    public Text textOverwrite;
    public Text textDescription;

    // Use this for initialization
    void Start()
    {
        textLoad.text = TextManager.Instance.GetText("Ares_122");
        // The overwrite text may be left unassigned, so its label is only set when one is present.
        if (textOverwrite != null)
        {
            textOverwrite.text = TextManager.Instance.GetText("Ares_121");
        }
        textDescription.text = TextManager.Instance.GetText("Ares_124");
    }

    public void OnBtnLoad()
    {
        Singleton<GameConfigManager>.Instance.SetCheckSave(true);
        // The load path goes through SaveManager.Load.
        SaveManager.Instance.Load();

        SystemInitializerGameSpark.Instance.nodeLoading.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    public void OnBtnOverwrite()
    {
        Singleton<GameConfigManager>.Instance.SetCheckSave(true);
        // The overwrite path instead reloads the character slot config and then has the
        // initializer load its data.
        Singleton<GameConfigManager>.Instance.LoadCharacterSlot();
        SystemInitializerGameSpark.Instance.LoadData();
        SystemInitializerGameSpark.Instance.nodeLoading.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
}
