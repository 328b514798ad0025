/*
 * Shows a description text in a popup that SetText opens and the confirm button closes. The
 * confirm label is reloaded from the text table on every enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupAlert : MonoBehaviour {

    public Text _textDescription;
    public Text textConfirm;

    public void OnEnable() {
        textConfirm.text = TextManager.Instance.GetText("Ares_234");
    }
    public void SetText(string desc)
    {
        this.gameObject.SetActive(true);
        _textDescription.text = desc;
    }

    public void OnBtnConfirm()
    {
        this.gameObject.SetActive(false);
    }
}
