/*
 * Fills one card of the ten-pull result grid from a character's data and skill icon, and on click
 * hands that character back to the owning GatchaResultUI for the detail view.
 */
using UnityEngine;
using UnityEngine.UI;

public class GatchaResultItem : MonoBehaviour {

	public Image imageJob;
	public Image imageSkillIcon;
	public Image imageIcon;
	public Text textName;

	GatchaResultUI ui;
	public CharacterInfo info;

	/// <summary>
	/// The ui reference must be set here before OnBtn runs; the name colour follows the attack
	/// type, AD or otherwise.
	/// </summary>
	public void Initialize(CharacterInfo info_, GatchaResultUI ui_)
	{
		ui = ui_;
		info = info_;

		CHARACTER_DATA cData = DataManager.Instance.GetCharacterData (info.dbNum);
		SKILL_DATA sData = DataManager.Instance.GetSkillData (info.activeSkill);
		imageJob.sprite = ImageSupport.GetJobSprite (cData.job);
		imageSkillIcon.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite ("UI", sData.iconImage, false);
		imageIcon.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite ("UI", cData.cardImage, false);
		textName.text = cData.name;
		if (cData.attackType == EAttackType.AD) {
			textName.color = Defines.COLOR_AD;
		} else {
			textName.color = Defines.COLOR_MD;
		}

	}

	public void OnBtn()
	{
		ui.ShowCharacterInfo (info);
	}
}
