/*
 * On Awake, replaces the label's text with the localized string for textKey.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextSetter : MonoBehaviour {

    public Text text;
    public string textKey;

    public void Awake()
    {
        text.text = MonoSingleton<TextManager>.Instance.GetText(textKey);
    }

}
