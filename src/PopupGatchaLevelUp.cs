/*
 * Shows a fixed notice whose four labels are refilled from localized text on each ShowPopup call,
 * and hides it on confirm.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupGatchaLevelUp : MonoBehaviour
{
    public Text textTitle;
    public Text textDescription;
    public Text textDescription2;
    public Text textConfirm;

    public void ShowPopup()
    {
        gameObject.SetActive(true);
        textTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_221");
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_222");
        textDescription2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_223");
        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_197");
    }

    public void OnBtnConfirm()
    {
        // Confirming only hides the popup; no game state changes.
        gameObject.SetActive(false);
    }
}
