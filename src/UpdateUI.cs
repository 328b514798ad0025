/*
 * Fills the update popup's title, description and confirm labels with localized text on Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateUI : MonoBehaviour 
{
    public Text textUpdate;
    public Text textUpdateDescription;
    public Text textConfirm;

    void Start () 
    {
        // Each label is optional; an unassigned one is skipped rather than throwing.
        if (textUpdate != null)
            textUpdate.text = MonoSingleton<TextManager>.Instance.GetText("Ares_230");

        if (textUpdateDescription != null)
            textUpdateDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_231");

        if (textConfirm != null)
            textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_234");
    }
}
