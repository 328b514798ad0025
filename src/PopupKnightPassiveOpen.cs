/*
 * Announces a passive unlocked for a character. It shows the passive's name, description and icon,
 * the character card, and the job icon from the character data. Each call activates the popup and
 * rebuilds every field.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupKnightPassiveOpen : MonoBehaviour
{
    public CharacterItem characterItem;
    public Text textDescription;
    public Text textSkillName;
    public Text textSkillDescription;
    public Image imageSkill;
    public Image imageJob;
    public Text textConfirm;

    public void SetPopup(CharacterInfo info, int passiveDBNum)
    {
        gameObject.SetActive(true);

        var characterData = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
        var knightPassive = MonoSingleton<DataManager>.Instance.GetPassiveData(passiveDBNum);

        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_157");
        textSkillName.text = knightPassive.name;
        textSkillDescription.text = knightPassive.description;
        // The icon comes from the UI sprite set, using the passive data's iconImage name.
        imageSkill.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", knightPassive.iconImage, false);
        // The character card is built from info.id, while job and skill come from info.dbNum and
        // passiveDBNum.
        characterItem.Initialize(info.id, null);
        imageJob.sprite = ImageSupport.GetJobSprite(characterData.job);
        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_234");
    }

    public void OnBtn()
    {
        // Closing only hides the popup and changes no character data.
        gameObject.SetActive(false);
    }
}
