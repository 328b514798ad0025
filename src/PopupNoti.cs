/*
 * A reusable system popup with a one-button and a two-button layout. Every button forwards to
 * SystemInitializerGameSpark. The notice flag decides whether the single button acknowledges a
 * notice or acts as cancel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupNoti : MonoBehaviour
{
    public Text textDescription;
    public GameObject nodeOne;
    public GameObject nodeTwo;
    /// <summary>
    /// The flag is true only after SetNoticePopup; the other two setters reset it.
    /// </summary>
    bool notice = false;

    public void SetPopup(string str)
    {
        notice = false;
        textDescription.text = str;
        gameObject.SetActive(true);
        nodeOne.gameObject.SetActive(true);
        nodeTwo.gameObject.SetActive(false);
    }

    public void SetTwoButtonPopup(string str)
    {
        notice = false;
        textDescription.text = str;
        gameObject.SetActive(true);
        nodeOne.gameObject.SetActive(false);
        nodeTwo.gameObject.SetActive(true);
    }

    public void OnBtnConfirmOne()
    {
        // The notice branch hides the popup itself, and the other branch leaves that to the called
        // method.
        if (notice)
        {
            MonoSingleton<SystemInitializerGameSpark>.Instance.OnNoticeOk();
            gameObject.SetActive(false);
        }
        else
        {
            MonoSingleton<SystemInitializerGameSpark>.Instance.OnSystemPopupCancel();
        }
    }

    public void OnBtnConfirmTwo()
    {
        MonoSingleton<SystemInitializerGameSpark>.Instance.OnSystemPopupConfirm();
    }

    public void OnBtnCancelTwo()
    {
        MonoSingleton<SystemInitializerGameSpark>.Instance.OnSystemPopupCancel();
    }

    public void SetNoticePopup(string str)
    {
        // A literal backslash-n is turned into a newline, so a string holding the characters
        // Line1\nLine2 shows as two lines.
        str = str.Replace("\\n", "\n");
        notice = true;
        textDescription.text = str;
        gameObject.SetActive(true);
        nodeOne.gameObject.SetActive(true);
        nodeTwo.gameObject.SetActive(false);
    }
}
