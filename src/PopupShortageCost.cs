/*
 * Shows a two-text popup filled from the string table when SetPopup is called, and hides it on
 * confirm. It keeps no state.
 */
using UnityEngine;
using UnityEngine.UI;


public class PopupShortageCost : MonoBehaviour
{
    public Text textTitle;
    public Text textDescription;

    public void SetPopup()
    {
        gameObject.SetActive(true);
        textTitle.text = MonoSingleton<TextManager>.Instance.GetText("Shop_10");
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Shop_9");
    }


    public void OnBtnConfirm()
    {
        gameObject.SetActive(false);
    }
}
