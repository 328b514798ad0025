/*
 * Marks the battle as waiting for the server, shows a retry popup, and reruns the save through
 * PlayfabManager until its callback reports success.
 */
using UnityEngine;

public class PopupRetry : MonoBehaviour
{
    public GameObject nodeLoading;
    public UnityEngine.UI.Text textStatus;

    public void ShowPopup()
    {
        // Acts only when the popup is hidden, so repeated calls don't reset the status text or the
        // loading node.
        if(gameObject.activeSelf == false)
        {
            MonoSingleton<BattleManager>.Instance.waitServer = true;
            nodeLoading.gameObject.SetActive(false);
            gameObject.SetActive(true);
            textStatus.text = string.Empty;
        }
    }

    public void OnBtnRetry()
    {
        // The callback is registered before SaveServer starts, so the result is routed here.
        // Success unregisters it and clears waitServer, while failure keeps the popup open for
        // another try.
        MonoSingleton<PlayfabManager>.Instance.callbackSave = CallbackSave;
        MonoSingleton<PlayfabManager>.Instance.SaveServer(false);
        nodeLoading.gameObject.SetActive(true);
        textStatus.text = "접속중...";
    }

    public void CallbackSave(bool success)
    {
        nodeLoading.gameObject.SetActive(false);
        Debug.Log("RetryCallback " + success);
        if(success)
        {
            gameObject.SetActive(false);
            MonoSingleton<BattleManager>.Instance.waitServer = false;
            MonoSingleton<PlayfabManager>.Instance.callbackSave = null;
        }
        else
        {
            textStatus.text = MonoSingleton<TextManager>.Instance.GetText("Ares_256");
        }
    }
}
