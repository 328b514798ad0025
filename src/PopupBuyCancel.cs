/*
 * Fills a title, description and confirm label from the string table once, in Start, and hides
 * itself on confirm without doing anything else.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupBuyCancel : MonoBehaviour
{
    public Text textTitle;
    public Text textDescription;

    public Text textConfirm;

    public void Start()
    {
        textTitle.text = MonoSingleton<TextManager>.Instance.GetText("Shop_7");
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Shop_6");
        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Common_Ok");
    }

    public void OnBtnConfirm()
    {
        gameObject.SetActive(false);
        
    }

}
