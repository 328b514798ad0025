/*
 * Asks the player to confirm a soul transition. SetPopup stores the callback and fills the texts;
 * confirm hides the popup and then runs the stored callback, and cancel only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupCautionSoulTransition : MonoBehaviour
{
    public Text textTitle;
    public Text textDescription;
    public Text textDescription2;
    public Text textConfirm;
    public Text textCancel;

    /// <summary>
    /// Unset until SetPopup runs, so SetPopup must come before any confirm.
    /// </summary>
    private CALLBACK_PROCESS_SOUL_TRANSITION callback;

    public void SetPopup(CALLBACK_PROCESS_SOUL_TRANSITION callback_)
    {
        callback = callback_;
        gameObject.SetActive(true);
        textTitle.text = TextManager.Instance.GetText("Ares_218");
        textDescription.text = TextManager.Instance.GetText("Ares_219");
        textDescription2.text = TextManager.Instance.GetText("Ares_220");
        textConfirm.text = TextManager.Instance.GetText("Ares_197");
        textCancel.text = TextManager.Instance.GetText("Ares_202");
    }

    public void OnBtnConfirm()
    {
        gameObject.SetActive(false);
        // The popup is deactivated before the callback runs, so anything the callback opens or
        // changes happens after this popup is already closed.
        callback.Invoke();
    }

    public void OnBtnCancel()
    {
        gameObject.SetActive(false);
    }
}
