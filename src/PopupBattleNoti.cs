/*
 * Shows a battle notification with one confirm button. Its effect is fixed when SetPopup opens the
 * popup: a notice only closes it, and any other message quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupBattleNoti : MonoBehaviour
{
    public Text textDescription;
    public Text textConfirm;

    private bool notice;

    public void SetPopup(string str, bool isNotice)
    {
        textConfirm.text = TextManager.Instance.GetText("Ares_234");
        notice = isNotice;
        textDescription.text = str;
        gameObject.SetActive(true);
    }

    public void OnBtnConfirm()
    {
        if(notice)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Application.Quit();
        }
    }
}
