/*
 * Fills its message and button label from the string table on every enable. The button opens an
 * external web page through Application.OpenURL.
 */
using UnityEngine;

public class ServerCheckPopup : MonoBehaviour
{
    public UnityEngine.UI.Text textServerCheck;
    public UnityEngine.UI.Text textBtn;

    public void OnEnable()
    {
        textServerCheck.text = MonoSingleton<TextManager>.Instance.GetText("Ares_232");
        textBtn.text = MonoSingleton<TextManager>.Instance.GetText("Ares_233");
    }

    public void OnBtn()
    {
        Application.OpenURL("https://community.example/posts?menuId=1");
    }
}
