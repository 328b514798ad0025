/*
 * Shows one owned character as a list row with its icon, grade, job, skill, level, soul level and
 * stats, and lets the player buy one level or up to ten at once with gold, add the character to
 * the squad, or toggle its lock. Create instantiates the prefab and Initialize fills it: Refresh
 * draws the visuals against cached copies, InitStat writes the stat labels including active buffs,
 * and SetUIType picks what the main button does. Update runs each frame, hiding the row when it is
 * off screen, turning a long press into the ten-level button and keeping the level and cost labels
 * current. Level-ups change the local CharacterInfo and gold, save and redraw, then log a
 * GameSparks event. The lock label waits for the server's answer.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterListItem : MonoBehaviour
{
	/// <summary>
	/// The main button's action follows this value: Normal spends gold on one level,
	/// SquadManagement adds the character to the squad, and SquadInsert inserts it at its squad
	/// slot. None has no case in SetUIType or OnBtn, and Count equals None, so Count is 3.
	/// </summary>
	public enum CharacterUIType
	{
		Normal,
		SquadManagement,
		SquadInsert,
		None,
		Count = None
	}

	/// <summary>
	/// Shown only while the current user reports this character as entered; Refresh toggles it.
	/// </summary>
	public GameObject nodeEnter;

	public Image imageIcon;

	public Image imageGrade;

	public Image imageJob;

	public Image imageSkillIcon;

	public Text textName;

	public Text textLevel;

	public Text textSoulLevel;

	/// <summary>
	/// Refresh shows only one of this and nodeMagic, for AD or MD characters; other attack types
	/// leave both as they were.
	/// </summary>
	public GameObject nodeAttack;

	public Text textAttackValue;

	public GameObject nodeMagic;

	public Text textMagicValue;

	public Text textAC;

	public Text textMR;

	public Text textLife;

	public Text textTP;

	/// <summary>
	/// Label of the single-level button: the gold cost of the next level, or "Max" in red at the
	/// level cap. Update recolours it white or red by whether the user can afford the cost.
	/// </summary>
	public Text buttonText;

	/// <summary>
	/// Played by a single level-up and hidden again by every Refresh.
	/// </summary>
	public SkeletonAnimation anim;

	/// <summary>
	/// Played only by the ten-level button.
	/// </summary>
	public SkeletonAnimation anim10;

	public SkeletonAnimation animLevelup;

	/// <summary>
	/// The ten-level button, hidden in Awake and shown by a long press or a single level-up; Update
	/// hides it again after showTime seconds.
	/// </summary>
	public Button btn10;

	public Text text10;

	public Button btnEnter;

	public Text textEnter;

	/// <summary>
	/// Content root that Update hides while the row is outside the visible band.
	/// </summary>
	public GameObject nodeObj;

	public GameObject nodeToast;

	public Text textToast;

	public Image imageLock;

	public Image imageUnlock;

	public Text textLock;

	/// <summary>
	/// job, iconImageName and activeSkill, like grade and upgrade, hold the last applied values;
	/// Refresh compares against them and only fetches sprites or rewrites text when one differs.
	/// </summary>
	private EJob job = EJob.None;

	private string iconImageName = string.Empty;

	private int activeSkill = -1;

	private CharacterListItem.CharacterUIType uiType;

	public RectTransform rectTr;

	private uint id;

	/// <summary>
	/// Starts at 0, so for a character with upgrade 0 the upgrade check in Refresh never writes the
	/// name; the Contains check after it covers that case.
	/// </summary>
	private int upgrade;

	private int grade;

	/// <summary>
	/// Last level shown; Refresh, Update and SetUIType compare against it before rewriting the
	/// level and cost labels.
	/// </summary>
	private int level;

	/// <summary>
	/// -1 makes the first Update write the soul-level label unless the soul level is itself -1.
	/// </summary>
	private int soulLevel = -1;

	/// <summary>
	/// The user's CharacterInfo for id. Level-ups and the lock toggle change its fields directly,
	/// and several methods fetch it again before use.
	/// </summary>
	private CharacterInfo info;

	/// <summary>
	/// Seconds the ten-level button stays up. showTimer counts toward it and is reset by
	/// ShowButton10 and OnBtn10, so each tap on that button restarts the countdown.
	/// </summary>
	private float showTime = 3f;

	/// <summary>
	/// These four statics are shared by every row. InitStat rebuilds them as buff adjustments,
	/// while ShowButton10 and OnBtn10 reuse tempAC as a running gold total, so each value holds
	/// only during the call that sets it.
	/// </summary>
	private static double tempAttack = 0.0;

	private static double tempAC = 0.0;

	private static double tempMR = 0.0;

	private static double tempTap = 0.0;

	/// <summary>
	/// Long-press state: OnPointerDown starts it, OnDrag cancels it, Update turns a 0.5-second hold
	/// into the ten-level button, and OnPointerUp treats a press still pending as a tap.
	/// </summary>
	private bool press;

	private float pressTime;

	/// <summary>
	/// Close10Coroutine hides the ten-level button only while this is true and no press is active.
	/// </summary>
	private bool close10;

	private bool on10;

	private bool isLock;

	/// <summary>
	/// When set, the next Update returns at once and clears it.
	/// </summary>
	private bool skipFrame;

	private float showTimer;

	/// <summary>
	/// Set while a level-up or lock request is being handled; OnBtn, OnBtn10 and OnBtnLock skip
	/// their request while it is true.
	/// </summary>
	private bool request;

	private void Awake()
	{
		// Keeps the ten-level button hidden until a long press or level-up shows it, whatever its
		// state in the prefab.
		if (btn10.gameObject.activeSelf)
		{
			btn10.gameObject.SetActive(false);
		}
	}

	public static CharacterListItem Create(uint characterID)
	{
		// Loads the prefab through ResourceLoader and instantiates it without a parent; the caller
		// places the returned row.
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(MonoSingleton<ResourceLoader>.Instance.LoadPrefab("CharacterListItem"));
		CharacterListItem component = gameObject.GetComponent<CharacterListItem>();
		// Initialize runs before the return, so the row is already filled when the caller receives
		// it.
		component.Initialize(characterID);
		return component;
	}

	/// <summary>
	/// Fetches the info, draws the visuals through Refresh and the stat texts through InitStat with
	/// no extra stat sources, then resets the UI type to Normal, which runs Refresh a second time.
	/// Lock icons and label are written unconditionally here, whereas Refresh touches them only on
	/// a change. Level-ups call this again to redraw the whole row.
	/// </summary>
	public void Initialize(uint characterID)
	{
		this.id = characterID;
		this.info = UserDataAccessor.currentUser.GetCharacterInfo(this.id);
		this.Refresh();
		this.InitStat(null, null);
		this.SetUIType(CharacterListItem.CharacterUIType.Normal);
		this.imageLock.gameObject.SetActive(this.info.isLock);
		this.imageUnlock.gameObject.SetActive(!this.info.isLock);
		this.isLock = this.info.isLock;
		if (this.isLock)
		{
			this.textLock.text = MonoSingleton<TextManager>.Instance.GetText("Ares_195");
		}
		else
		{
			this.textLock.text = MonoSingleton<TextManager>.Instance.GetText("Ares_194");
		}
	}

	public void Refresh()
	{
		// Re-reads the info on every call, because level-ups and other code may have changed it
		// since the last draw.
		this.info = UserDataAccessor.currentUser.GetCharacterInfo(this.id);
		// Both level-up animations are hidden here. Callers that play them must activate them
		// after Refresh or Initialize, or they would be turned off again.
		if (this.anim.gameObject.activeSelf)
		{
			this.anim.gameObject.SetActive(false);
		}
		CHARACTER_DATA characterData = MonoSingleton<DataManager>.Instance.GetCharacterData(this.info.dbNum);
		if (UserDataAccessor.currentUser.IsCharacterEnter(this.id))
		{
			if (!this.nodeEnter.activeSelf)
			{
				this.nodeEnter.SetActive(true);
			}
		}
		else if (this.nodeEnter.activeSelf)
		{
			this.nodeEnter.SetActive(false);
		}
		if (this.animLevelup.gameObject.activeSelf)
		{
			this.animLevelup.gameObject.SetActive(false);
		}
		if (this.grade != (int)characterData.grade)
		{
			this.grade = (int)characterData.grade;
			this.imageGrade.sprite = ImageSupport.GetGradeSprite((int)characterData.grade);
		}
		if (this.job != characterData.job)
		{
			this.job = characterData.job;
			this.imageJob.sprite = ImageSupport.GetJobSprite(characterData.job);
		}
		if (!this.iconImageName.Equals(characterData.iconImage))
		{
			this.iconImageName = characterData.iconImage;
			this.imageIcon.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", characterData.iconImage, false);
		}
		if (this.upgrade != this.info.upgrade)
		{
			this.upgrade = this.info.upgrade;
			this.textName.text = characterData.name + " +" + this.info.upgrade;
		}
		// Example: a new row with upgrade 0 skips the check above and keeps the prefab's text,
		// which does not contain the character name, so this writes the name followed by " +0".
		if (!this.textName.text.Contains(characterData.name))
		{
			this.textName.text = characterData.name + " +" + this.info.upgrade;
		}
		// The name colour also follows the attack type, taken from Defines.COLOR_AD or
		// Defines.COLOR_MD.
		if (characterData.attackType == EAttackType.AD)
		{
			this.nodeAttack.SetActive(true);
			this.nodeMagic.SetActive(false);
			this.textName.color = Defines.COLOR_AD;
		}
		else if (characterData.attackType == EAttackType.MD)
		{
			this.nodeAttack.SetActive(false);
			this.nodeMagic.SetActive(true);
			this.textName.color = Defines.COLOR_MD;
		}
		SKILL_DATA skillData = MonoSingleton<DataManager>.Instance.GetSkillData(this.info.activeSkill);
		if (this.activeSkill != skillData.num)
		{
			this.imageSkillIcon.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", skillData.iconImage, false);
			this.activeSkill = skillData.num;
		}
		// The cap is read from game script data under the grade followed by "GuardianMaxLv",
		// parsed as a float and truncated to int. At or past it, both buttons show "Max" in red.
		if ((int)this.info.levelValue >= (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData(this.info.grade + "GuardianMaxLv")))
		{
			this.buttonText.color = UnityEngine.Color.red;
			this.buttonText.text = "Max";
		}
		if ((int)this.info.levelValue >= (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData(this.info.grade + "GuardianMaxLv")))
		{
			this.text10.color = UnityEngine.Color.red;
			this.text10.text = "Max";
		}
		// The cost shown is the gold of the LEVEL_DATA entry for the current level, which is the
		// price of the next level-up; at level 10 it shows GetLevelData(10).gold.
		if (this.level != (int)this.info.levelValue)
		{
			this.level = (int)this.info.levelValue;
			this.textLevel.text = "Lv. " + this.info.levelValue;
			LEVEL_DATA levelData = MonoSingleton<DataManager>.Instance.GetLevelData((int)this.info.levelValue);
			this.buttonText.text = TextSupport.ToFormatString(levelData.gold);
		}
		// Lock icons and label change only when the stored lock state differs from the cached one,
		// and the text key is chosen by the new state.
		if (this.isLock != this.info.isLock)
		{
			this.imageLock.gameObject.SetActive(this.info.isLock);
			this.imageUnlock.gameObject.SetActive(!this.info.isLock);
			this.isLock = this.info.isLock;
			if (this.isLock)
			{
				this.textLock.text = MonoSingleton<TextManager>.Instance.GetText("Ares_195");
			}
			else
			{
				this.textLock.text = MonoSingleton<TextManager>.Instance.GetText("Ares_194");
			}
		}
	}

	/// <summary>
	/// Writes the stat labels. While the character is entered, every buff in BattleManager's player
	/// data is looked up. Attack, Ac, Mr and Tap buffs add a share of this character's stat when
	/// their target includes it, and Enemy targets subtract that share. HP gets no buff adjustment.
	/// </summary>
	public void InitStat(SkillStat totalSkillStat = null, SkillStat totalRelicStat = null)
	{
		CHARACTER_DATA characterData = MonoSingleton<DataManager>.Instance.GetCharacterData(this.info.dbNum);
		// Reset first, because the statics keep whatever the previous row or call left in them.
		CharacterListItem.tempAttack = 0.0;
		CharacterListItem.tempAC = 0.0;
		CharacterListItem.tempMR = 0.0;
		CharacterListItem.tempTap = 0.0;
		if (UserDataAccessor.currentUser.IsCharacterEnter(this.info.id))
		{
			for (int i = 0; i < MonoSingleton<BattleManager>.Instance.playerData.buffList.Count; i++)
			{
				SKILL_DATA skillData = MonoSingleton<DataManager>.Instance.GetSkillData(MonoSingleton<BattleManager>.Instance.playerData.buffList[i].skillDBnum);
				if (skillData.skillStat == ESkillStat.Attack)
				{
					switch (skillData.target)
					{
					case ESkillTarget.Self:
						if (MonoSingleton<BattleManager>.Instance.playerData.buffList[i].useCharacter == this.id)
						{
							// Each term is stat × (int)(value × 100) / 10000, so value is read as
							// a percent with its third decimal dropped: value 20 with attack 1500
							// gives 1500 × 2000 / 10000 = 300. For Attack, the Self case applies
							// only when the buff's useCharacter is this id.
							CharacterListItem.tempAttack += DataCalculator.Character.GetAttack(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.Enemy:
						// Enemy-targeted buffs lower the displayed stat by the same formula.
						CharacterListItem.tempAttack -= DataCalculator.Character.GetAttack(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						break;
					// Squad buffs apply to every entered character; the Ally cases apply only when
					// this character's job matches.
					case ESkillTarget.Squad:
						CharacterListItem.tempAttack += DataCalculator.Character.GetAttack(this.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						break;
					case ESkillTarget.AllyTanker:
						if (characterData.job == EJob.Tanker)
						{
							CharacterListItem.tempAttack += DataCalculator.Character.GetAttack(this.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyWarrior:
						if (characterData.job == EJob.Warrior)
						{
							CharacterListItem.tempAttack += DataCalculator.Character.GetAttack(this.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyMage:
						if (characterData.job == EJob.Mage)
						{
							CharacterListItem.tempAttack += DataCalculator.Character.GetAttack(this.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyRanger:
						if (characterData.job == EJob.Ranger)
						{
							CharacterListItem.tempAttack += DataCalculator.Character.GetAttack(this.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyPriest:
						if (characterData.job == EJob.Priest)
						{
							CharacterListItem.tempAttack += DataCalculator.Character.GetAttack(this.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					}
				}
				if (skillData.skillStat == ESkillStat.Ac)
				{
					switch (skillData.target)
					{
					// For AC, as for MR and Tap below, the Self case adds without checking which
					// character used the buff.
					case ESkillTarget.Self:
						CharacterListItem.tempAC += DataCalculator.Character.GetAC(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						break;
					case ESkillTarget.Enemy:
						CharacterListItem.tempAC -= DataCalculator.Character.GetAC(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						break;
					case ESkillTarget.Squad:
						CharacterListItem.tempAC += DataCalculator.Character.GetAC(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						break;
					case ESkillTarget.AllyTanker:
						if (characterData.job == EJob.Tanker)
						{
							CharacterListItem.tempAC += DataCalculator.Character.GetAC(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyWarrior:
						if (characterData.job == EJob.Warrior)
						{
							CharacterListItem.tempAC += DataCalculator.Character.GetAC(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyMage:
						if (characterData.job == EJob.Mage)
						{
							CharacterListItem.tempAC += DataCalculator.Character.GetAC(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyRanger:
						if (characterData.job == EJob.Ranger)
						{
							CharacterListItem.tempAC += DataCalculator.Character.GetAC(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyPriest:
						if (characterData.job == EJob.Priest)
						{
							CharacterListItem.tempAC += DataCalculator.Character.GetAC(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					}
				}
				if (skillData.skillStat == ESkillStat.Mr)
				{
					switch (skillData.target)
					{
					case ESkillTarget.Self:
						CharacterListItem.tempMR += DataCalculator.Character.GetMR(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						break;
					case ESkillTarget.Enemy:
						CharacterListItem.tempMR -= DataCalculator.Character.GetMR(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						break;
					case ESkillTarget.Squad:
						CharacterListItem.tempMR += DataCalculator.Character.GetMR(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						break;
					case ESkillTarget.AllyTanker:
						if (characterData.job == EJob.Tanker)
						{
							CharacterListItem.tempMR += DataCalculator.Character.GetMR(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyWarrior:
						if (characterData.job == EJob.Warrior)
						{
							CharacterListItem.tempMR += DataCalculator.Character.GetMR(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyMage:
						if (characterData.job == EJob.Mage)
						{
							CharacterListItem.tempMR += DataCalculator.Character.GetMR(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyRanger:
						if (characterData.job == EJob.Ranger)
						{
							CharacterListItem.tempMR += DataCalculator.Character.GetMR(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyPriest:
						if (characterData.job == EJob.Priest)
						{
							CharacterListItem.tempMR += DataCalculator.Character.GetMR(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					}
				}
				// Tap has no Enemy case, so enemy-targeted Tap buffs leave its value unchanged.
				if (skillData.skillStat == ESkillStat.Tap)
				{
					switch (skillData.target)
					{
					case ESkillTarget.Self:
						CharacterListItem.tempTap += DataCalculator.Character.GetTap(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						break;
					case ESkillTarget.Squad:
						CharacterListItem.tempTap += DataCalculator.Character.GetTap(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						break;
					case ESkillTarget.AllyTanker:
						if (characterData.job == EJob.Tanker)
						{
							CharacterListItem.tempTap += DataCalculator.Character.GetTap(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyWarrior:
						if (characterData.job == EJob.Warrior)
						{
							CharacterListItem.tempTap += DataCalculator.Character.GetTap(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyMage:
						if (characterData.job == EJob.Mage)
						{
							CharacterListItem.tempTap += DataCalculator.Character.GetTap(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyRanger:
						if (characterData.job == EJob.Ranger)
						{
							CharacterListItem.tempTap += DataCalculator.Character.GetTap(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					case ESkillTarget.AllyPriest:
						if (characterData.job == EJob.Priest)
						{
							CharacterListItem.tempTap += DataCalculator.Character.GetTap(this.info.id, totalSkillStat, totalRelicStat) * (int)(skillData.value * 100f) / 10000.0;
						}
						break;
					}
				}
			}
		}
		// Without a skill stat, nulls are passed for both sources, so totalRelicStat reaches the
		// base stats only when totalSkillStat is also given; the buff loop above passes both as
		// received.
		if (totalSkillStat == null)
		{
			if (characterData.attackType == EAttackType.AD)
			{
				// The attack label takes AD or MD by attack type, each plus tempAttack, which was
				// derived from GetAttack.
				this.textAttackValue.text = TextSupport.ToFormatString(DataCalculator.Character.GetAD(this.info.id, null, null) + CharacterListItem.tempAttack);
			}
			else if (characterData.attackType == EAttackType.MD)
			{
				this.textMagicValue.text = TextSupport.ToFormatString(DataCalculator.Character.GetMD(this.info.id, null, null) + CharacterListItem.tempAttack);
			}
			this.textAC.text = TextSupport.ToFormatString(DataCalculator.Character.GetAC(this.info.id, null, null) + CharacterListItem.tempAC);
			this.textMR.text = TextSupport.ToFormatString(DataCalculator.Character.GetMR(this.info.id, null, null) + CharacterListItem.tempMR);
			// Life has no buff term.
			this.textLife.text = TextSupport.ToFormatString(DataCalculator.Character.GetHP(this.info.id, null, null));
			this.textTP.text = TextSupport.ToFormatString(DataCalculator.Character.GetTap(this.info.id, null, null) + CharacterListItem.tempTap);
		}
		else
		{
			if (characterData.attackType == EAttackType.AD)
			{
				this.textAttackValue.text = TextSupport.ToFormatString(DataCalculator.Character.GetAD(this.info.id, totalSkillStat, totalRelicStat) + CharacterListItem.tempAttack);
			}
			else if (characterData.attackType == EAttackType.MD)
			{
				this.textMagicValue.text = TextSupport.ToFormatString(DataCalculator.Character.GetMD(this.info.id, totalSkillStat, totalRelicStat) + CharacterListItem.tempAttack);
			}
			this.textAC.text = TextSupport.ToFormatString(DataCalculator.Character.GetAC(this.info.id, totalSkillStat, totalRelicStat) + CharacterListItem.tempAC);
			this.textMR.text = TextSupport.ToFormatString(DataCalculator.Character.GetMR(this.info.id, totalSkillStat, totalRelicStat) + CharacterListItem.tempMR);
			this.textLife.text = TextSupport.ToFormatString(DataCalculator.Character.GetHP(this.info.id, totalSkillStat, totalRelicStat));
			this.textTP.text = TextSupport.ToFormatString(DataCalculator.Character.GetTap(this.info.id, totalSkillStat, totalRelicStat) + CharacterListItem.tempTap);
		}
	}

	/// <summary>
	/// Turns the next Update into a no-op, for one frame only.
	/// </summary>
	public void SkipFrame()
	{
		this.skipFrame = true;
	}

	public void Update()
	{
		if (this.skipFrame)
		{
			this.skipFrame = false;
			return;
		}
		// Rows whose world y lies outside -3 to 3 hide their content and skip the rest of Update,
		// including the press timer and label syncing. A row at y 3.5 stays hidden until it is
		// scrolled back inside.
		if (base.transform.position.y > 3f || base.transform.position.y < -3f)
		{
			if (this.nodeObj.activeSelf)
			{
				this.nodeObj.SetActive(false);
			}
			return;
		}
		if (!this.nodeObj.activeSelf)
		{
			this.nodeObj.SetActive(true);
		}
		if (this.uiType == CharacterListItem.CharacterUIType.Normal)
		{
			if (this.press)
			{
				this.pressTime += Time.deltaTime;
				// After 0.5 s of holding, the ten-level button appears with its cost. press is
				// cleared so that the release which follows does not also fire OnBtn as a tap.
				if (this.pressTime >= 0.5f)
				{
					this.pressTime = 0f;
					if (this.uiType == CharacterListItem.CharacterUIType.Normal)
					{
						this.btn10.gameObject.SetActive(true);
						this.anim10.gameObject.SetActive(false);
						this.on10 = true;
						this.close10 = false;
						this.ShowButton10();
					}
					this.press = false;
				}
			}
			// With the default showTime, the ten-level button closes 3 seconds after it was last
			// shown or tapped.
			if (this.btn10.gameObject.activeSelf)
			{
				this.showTimer += Time.deltaTime;
				if (this.showTime <= this.showTimer)
				{
					this.btn10.gameObject.SetActive(false);
					this.showTimer = 0f;
				}
			}
		}
		// Level and soul labels are synced every frame, so changes made elsewhere show without a
		// Refresh.
		LEVEL_DATA levelData = MonoSingleton<DataManager>.Instance.GetLevelData((int)this.info.levelValue);
		if (this.level != (int)this.info.levelValue)
		{
			this.level = (int)this.info.levelValue;
			this.textLevel.text = "Lv. " + this.info.levelValue;
			this.buttonText.text = TextSupport.ToFormatString(levelData.gold);
		}
		if (this.soulLevel != (int)this.info.soulLevelValue)
		{
			this.textSoulLevel.text = MonoSingleton<TextManager>.Instance.GetText("Ares_241") + " Lv" + this.info.soulLevelValue;
			this.soulLevel = (int)this.info.soulLevelValue;
		}
		// Affordability colour is re-checked each frame; having exactly the cost counts as
		// affordable.
		if (levelData.gold <= UserDataAccessor.currentUser.gold)
		{
			if (!this.buttonText.color.Equals(Color.white))
			{
				this.buttonText.color = Color.white;
			}
		}
		else if (!this.buttonText.color.Equals(Color.red))
		{
			this.buttonText.color = Color.red;
		}
		// Compares info.grade with the cached grade and runs a full Refresh when they differ.
		if (this.grade != (int)this.info.grade)
		{
			this.Refresh();
		}
	}

	/// <summary>
	/// Sums gold for up to ten levels from the current one, stopping at a missing LEVEL_DATA or at
	/// an entry whose level reaches the cap, and shows the sum, white if affordable and red
	/// otherwise. Example: at level 95 with cap 100 and entries whose level equals their index,
	/// levels 95 to 99 are summed and the loop stops at 100.
	/// </summary>
	private void ShowButton10()
	{
		this.showTimer = 0f;
		CharacterListItem.tempAC = 0.0;
		int levelCount = 0;
		for (int i = 0; i < 10; i++)
		{
			LEVEL_DATA levelData = MonoSingleton<DataManager>.Instance.GetLevelData((int)this.info.levelValue + i);
			if (levelData == null)
			{
				break;
			}
			if (levelData.level >= (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData(this.info.grade + "GuardianMaxLv")))
			{
				break;
			}
			// Here tempAC is only a gold accumulator.
			CharacterListItem.tempAC += levelData.gold;
			levelCount++;
		}
		this.text10.text = TextSupport.ToFormatString(CharacterListItem.tempAC);
		if (CharacterListItem.tempAC <= UserDataAccessor.currentUser.gold)
		{
			this.text10.color = Color.white;
		}
		else
		{
			this.text10.color = Color.red;
		}
	}

	private IEnumerator Close10Coroutine()
	{
		// Waits 0.1 s, then hides the ten-level button if no press began meanwhile and close10 is
		// still set.
		yield return new WaitForSeconds(0.1f);
		if (!this.press && this.close10)
		{
			this.btn10.gameObject.SetActive(false);
			this.close10 = false;
		}
		yield break;
	}

	public void SetUIType(CharacterListItem.CharacterUIType type)
	{
		// uiType is stored only at the end, so the type-change test in the Normal case still sees
		// the previous type.
		this.Refresh();
		switch (type)
		{
		case CharacterListItem.CharacterUIType.Normal:
		{
			this.info = UserDataAccessor.currentUser.GetCharacterInfo(this.id);
			LEVEL_DATA levelData = MonoSingleton<DataManager>.Instance.GetLevelData((int)this.info.levelValue);
			if (this.btnEnter.gameObject.activeSelf)
			{
				this.btnEnter.gameObject.SetActive(false);
			}
			if (this.level != (int)this.info.levelValue)
			{
				this.buttonText.text = TextSupport.ToFormatString(levelData.gold);
			}
			else if (type != this.uiType)
			{
				this.buttonText.text = TextSupport.ToFormatString(levelData.gold);
			}
			if (levelData.gold <= UserDataAccessor.currentUser.gold)
			{
				this.buttonText.color = Color.white;
			}
			else
			{
				this.buttonText.color = Color.red;
			}
			break;
		}
		// Both squad types show the enter button with the same text key; the single-level button
		// label is left as it was.
		case CharacterListItem.CharacterUIType.SquadManagement:
		case CharacterListItem.CharacterUIType.SquadInsert:
			this.textEnter.color = Color.white;
			this.textEnter.text = MonoSingleton<TextManager>.Instance.GetText("Ares_242");
			if (!this.btnEnter.gameObject.activeSelf)
			{
				this.btnEnter.gameObject.SetActive(true);
			}
			break;
		}
		this.uiType = type;
	}

	public void OnBtn()
	{
		switch (this.uiType)
		{
		case CharacterListItem.CharacterUIType.Normal:
		{
			this.info = UserDataAccessor.currentUser.GetCharacterInfo(this.id);
			// prevLevel is taken before the level rises, as the higher of soul level and level;
			// the passive-skill check below compares against it.
			int prevLevel = Mathf.Max((int)this.info.soulLevelValue, (int)this.info.levelValue);
			LEVEL_DATA levelData = MonoSingleton<DataManager>.Instance.GetLevelData((int)this.info.levelValue);
			// Returns without the button sound at the cap or when gold is short; having exactly
			// the cost is enough.
			if ((int)this.info.levelValue >= (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData(this.info.grade + "GuardianMaxLv")))
			{
				return;
			}
			if (levelData.gold > UserDataAccessor.currentUser.gold)
			{
				return;
			}
			// The ten-level button opens on every accepted single level-up, before the request
			// guard is checked.
			this.btn10.gameObject.SetActive(true);
			this.anim10.gameObject.SetActive(false);
			this.on10 = true;
			this.close10 = false;
			if (!this.request)
			{
				this.request = true;
				// Local state changes first: level + 1 and gold minus the current level's cost, so
				// level 10 costing 500 with 1200 gold becomes level 11 with 700 gold. The row,
				// battle data and squad stats then redraw and the slots are saved before the
				// server is told.
				this.info.levelValue = (ObscuredInt)((int)this.info.levelValue + 1);
				UserData user = UserDataAccessor.currentUser;
				user.gold = (ObscuredDouble)((double)user.gold - levelData.gold);
				this.Initialize(this.id);
				MonoSingleton<BattleManager>.Instance.UpdatePlayerData();
				MonoSingleton<BattleManager>.Instance._battleUI.RefreshStatSquad();
				Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);
				// Animations start after Initialize because its Refresh hides them.
				this.anim.gameObject.SetActive(true);
				this.anim.state.SetAnimation(0, "animation", false);
				this.animLevelup.gameObject.SetActive(true);
				this.animLevelup.state.SetAnimation(0, "LEVELUP", false);
				MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.LevelUp);
				CHARACTER_DATA characterData = MonoSingleton<DataManager>.Instance.GetCharacterData(this.info.dbNum);
				// Only the first passive skill whose unlock level, read from "P_Skill" plus a
				// 1-based index plus "Lv", lies in (old level, new level] shows a popup. A slot
				// value of 0 or -1 (an empty cell) means there is no skill.
				for (int i = 0; i < characterData.passiveSkill.Length; i++)
				{
					int currentLevel = Mathf.Max((int)this.info.soulLevelValue, (int)this.info.levelValue);
					if (characterData.passiveSkill[i] > 0)
					{
						int unlockLevel = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("P_Skill" + (i + 1) + "Lv"));
						if (prevLevel < unlockLevel && currentLevel >= unlockLevel)
						{
							MonoSingleton<BattleManager>.Instance._battleUI.popupKnightPassiveOpen.SetPopup(this.info, characterData.passiveSkill[i]);
							break;
						}
					}
				}
				// Recomputes the ten-level cost from the new level.
				this.ShowButton10();
				// Logs the level-up to the server with the character id; the local change stays in
				// place whatever the response.
				new LogEventRequest().SetEventKey("gold_level_up").SetEventAttribute("characterID", (long)this.id).Send(delegate(LogEventResponse response)
				{
					if (!response.HasErrors)
					{
					}
					else
					{
						UnityEngine.Debug.Log("Error Saving Player Data...");
						UnityEngine.Debug.Log(response.Errors.GetString("error"));
						// When the errors carry an "error" string, each error entry is logged and
						// its value passed to HandleErrorCode; otherwise the whole error JSON is
						// passed.
						if (response.Errors.GetString("error") != string.Empty)
						{
							foreach (KeyValuePair<string, object> current in response.Errors.BaseData)
							{
								UnityEngine.Debug.Log(string.Format("{0} : {1}", current.Key, current.Value));
								if (current.Key == "error")
								{
									MonoSingleton<RequestManager>.Instance.HandleErrorCode(current.Value.ToString());
								}
								else
								{
									MonoSingleton<RequestManager>.Instance.HandleErrorCode(current.Value.ToString());
								}
							}
						}
						else
						{
							MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
						}
					}
					// Success and failure both refresh the ten-level cost and hide the indicator.
					this.ShowButton10();
					MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
				});
				// This runs as soon as Send returns rather than in the callback, so the flag
				// covers only the steps above.
				this.request = false;
			}
			break;
		}
		case CharacterListItem.CharacterUIType.SquadManagement:
			MonoSingleton<BattleManager>.Instance.OnSquadAdd(this.GetInfo().id);
			break;
		case CharacterListItem.CharacterUIType.SquadInsert:
			// Each squad slot holding this character triggers an insert with its 1-based position.
			for (int j = 0; j < UserDataAccessor.currentUser.squad.Length; j++)
			{
				if (UserDataAccessor.currentUser.squad[j] == this.info.id)
				{
					MonoSingleton<BattleManager>.Instance.OnSquadInsert(j + 1);
				}
			}
			break;
		}
		// Plays for every type unless the Normal case returned early.
		MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Button);
	}

	public void OnBtn10()
	{
		// Reset before any check, so every tap keeps the button up for another showTime seconds,
		// even a refused one.
		this.showTimer = 0f;
		this.info = UserDataAccessor.currentUser.GetCharacterInfo(this.id);
		int prevLevel = Mathf.Max((int)this.info.soulLevelValue, (int)this.info.levelValue);
		LEVEL_DATA levelData = MonoSingleton<DataManager>.Instance.GetLevelData((int)this.info.levelValue);
		// At the cap it returns with no sound.
		if ((int)this.info.levelValue >= (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData(this.info.grade + "GuardianMaxLv")))
		{
			return;
		}
		// This repeats the ShowButton10 sum so that the amount charged matches the levels granted.
		// levelCount is the number of levels actually added.
		CharacterListItem.tempAC = 0.0;
		int levelCount = 0;
		for (int i = 0; i < 10; i++)
		{
			LEVEL_DATA levelData2 = MonoSingleton<DataManager>.Instance.GetLevelData((int)this.info.levelValue + i);
			if (levelData2 == null)
			{
				break;
			}
			if (levelData2.level >= (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData(this.info.grade + "GuardianMaxLv")))
			{
				break;
			}
			CharacterListItem.tempAC += levelData2.gold;
			levelCount++;
		}
		this.text10.text = TextSupport.ToFormatString(CharacterListItem.tempAC);
		// Having exactly the sum is enough. With the earlier example (level 95, cap 100),
		// levelCount is 5, so the level becomes 100 and gold drops by the five entries' sum.
		if (CharacterListItem.tempAC <= UserDataAccessor.currentUser.gold)
		{
			if (!this.request)
			{
				this.info.levelValue = (ObscuredInt)((int)this.info.levelValue + levelCount);
				UserData user = UserDataAccessor.currentUser;
				user.gold = (ObscuredDouble)((double)user.gold - CharacterListItem.tempAC);
				this.Initialize(this.id);
				MonoSingleton<BattleManager>.Instance.UpdatePlayerData();
				MonoSingleton<BattleManager>.Instance._battleUI.RefreshStatSquad();
				Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);
				// The ten-level animation is turned on after Initialize, for the same reason as in
				// OnBtn.
				this.btn10.gameObject.SetActive(true);
				this.anim10.gameObject.SetActive(true);
				this.anim10.state.SetAnimation(0, "animation", false);
				this.animLevelup.gameObject.SetActive(true);
				this.animLevelup.state.SetAnimation(0, "LEVELUP", false);
				MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.LevelUp);
				// Runs against the new level, so once the cap is reached, with entries as in the
				// example, the loop stops on its first entry and shows 0.
				this.ShowButton10();
				CHARACTER_DATA characterData = MonoSingleton<DataManager>.Instance.GetCharacterData(this.info.dbNum);
				for (int j = 0; j < characterData.passiveSkill.Length; j++)
				{
					int currentLevel = Mathf.Max((int)this.info.soulLevelValue, (int)this.info.levelValue);
					if (characterData.passiveSkill[j] > 0)
					{
						int unlockLevel = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("P_Skill" + (j + 1) + "Lv"));
						if (prevLevel < unlockLevel && currentLevel >= unlockLevel)
						{
							MonoSingleton<BattleManager>.Instance._battleUI.popupKnightPassiveOpen.SetPopup(this.info, characterData.passiveSkill[j]);
							break;
						}
					}
				}
				// Logs the ten-level purchase with the character id; as in OnBtn, the local change
				// is kept whatever the reply.
				new LogEventRequest().SetEventKey("gold_level_up10").SetEventAttribute("characterID", (long)this.id).Send(delegate(LogEventResponse response)
				{
					if (!response.HasErrors)
					{
					}
					else
					{
						this.request = false;
						UnityEngine.Debug.Log("Error Saving Player Data...");
						UnityEngine.Debug.Log(response.Errors.GetString("error"));
						if (response.Errors.GetString("error") != string.Empty)
						{
							foreach (KeyValuePair<string, object> current in response.Errors.BaseData)
							{
								UnityEngine.Debug.Log(string.Format("{0} : {1}", current.Key, current.Value));
								if (current.Key == "error")
								{
									MonoSingleton<RequestManager>.Instance.HandleErrorCode(current.Value.ToString());
								}
								else
								{
									MonoSingleton<RequestManager>.Instance.HandleErrorCode(current.Value.ToString());
								}
							}
						}
						else
						{
							MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
						}
					}
					// Reached on success and failure alike.
					MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
				});
			}
		}
		else
		{
			// When the summed cost exceeds gold, only the fail sound plays and nothing else
			// changes.
			MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Fail);
		}
	}

	public void OnBtnIcon()
	{
		// Hands this row's id to BattleManager for icon selection.
		MonoSingleton<BattleManager>.Instance.OnSelectCharacterIcon(this.id);
		MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Button);
	}

	public CharacterInfo GetInfo()
	{
		// Returns the reference held by this row, as last fetched by a method of this class.
		return this.info;
	}

	public int GetGrade()
	{
		// Grade comes from the character table entry, not from info.grade, which is what Update
		// compares.
		CHARACTER_DATA characterData = MonoSingleton<DataManager>.Instance.GetCharacterData(this.GetInfo().dbNum);
		return (int)characterData.grade;
	}

	public void OnPointerDown()
	{
		this.press = true;
		this.pressTime = 0f;
	}

	public void OnPointerUp()
	{
		// A release counts as a tap only if neither a drag nor a completed long press has cleared
		// press.
		if (this.press)
		{
			this.OnBtn();
		}
		this.press = false;
		this.pressTime = 0f;
	}

	public void OnDrag()
	{
		// Any drag cancels the pending tap and long press, so scrolling the list does not buy a
		// level.
		this.press = false;
	}

	public void OnBtnToastTap()
	{
		// Of the toast handlers, only this one activates the toast node directly; ToastCoroutine
		// activates it for all of them.
		this.nodeToast.gameObject.SetActive(true);
		this.textToast.text = MonoSingleton<TextManager>.Instance.GetText("Ares_125");
		// Each toast sits 0.3 units above the stat label it belongs to.
		this.nodeToast.transform.position = new Vector3(this.textTP.transform.position.x, this.textTP.transform.position.y + 0.3f, 0f);
		// StopAllCoroutines ends any running toast so that the new one gets a full 2 seconds; it
		// also stops every other coroutine on this row.
		base.StopAllCoroutines();
		base.StartCoroutine(this.ToastCoroutine());
	}

	public void OnBtnToastAC()
	{
		this.textToast.text = MonoSingleton<TextManager>.Instance.GetText("Ares_128");
		this.nodeToast.transform.position = new Vector3(this.textAC.transform.position.x, this.textAC.transform.position.y + 0.3f, 0f);
		base.StopAllCoroutines();
		base.StartCoroutine(this.ToastCoroutine());
	}

	public void OnBtnToastMR()
	{
		this.textToast.text = MonoSingleton<TextManager>.Instance.GetText("Ares_129");
		this.nodeToast.transform.position = new Vector3(this.textMR.transform.position.x, this.textMR.transform.position.y + 0.3f, 0f);
		base.StopAllCoroutines();
		base.StartCoroutine(this.ToastCoroutine());
	}

	public void OnBtnToastAD()
	{
		this.textToast.text = MonoSingleton<TextManager>.Instance.GetText("Ares_126");
		this.nodeToast.transform.position = new Vector3(this.textAttackValue.transform.position.x, this.textAttackValue.transform.position.y + 0.3f, 0f);
		base.StopAllCoroutines();
		base.StartCoroutine(this.ToastCoroutine());
	}

	public void OnBtnToastMD()
	{
		this.textToast.text = MonoSingleton<TextManager>.Instance.GetText("Ares_127");
		// The MD toast is anchored to textAttackValue, the same label as the AD toast.
		this.nodeToast.transform.position = new Vector3(this.textAttackValue.transform.position.x, this.textAttackValue.transform.position.y + 0.3f, 0f);
		base.StopAllCoroutines();
		base.StartCoroutine(this.ToastCoroutine());
	}

	public void OnBtnToastLife()
	{
		this.textToast.text = MonoSingleton<TextManager>.Instance.GetText("Ares_130");
		this.nodeToast.transform.position = new Vector3(this.textLife.transform.position.x, this.textLife.transform.position.y + 0.3f, 0f);
		base.StopAllCoroutines();
		base.StartCoroutine(this.ToastCoroutine());
	}

	private IEnumerator ToastCoroutine()
	{
		this.nodeToast.gameObject.SetActive(true);
		// The toast hides 2 s after the most recent toast call.
		yield return new WaitForSeconds(2f);
		this.nodeToast.gameObject.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Toggles the lock locally and updates the icons at once. The label text changes only when the
	/// server confirms. While a request is in flight, a further tap does nothing.
	/// </summary>
	public void OnBtnLock()
	{
		if (this.request)
		{
			return;
		}
		this.info.isLock = !this.info.isLock;
		this.isLock = this.info.isLock;
		this.imageLock.gameObject.SetActive(this.info.isLock);
		this.imageUnlock.gameObject.SetActive(!this.info.isLock);
		if (!this.request)
		{
			this.request = true;
			MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
			// Sends the new lock state as 1 or 0 together with the character id.
			new LogEventRequest().SetEventKey("character_lock").SetEventAttribute("characterID", (long)this.id).SetEventAttribute("lock", this.info.isLock ? 1 : 0).Send(delegate(LogEventResponse response)
			{
				if (!response.HasErrors)
				{
					this.request = false;
					// On success the server's character is parsed from the script data and loaded,
					// and the label follows the local isLock.
					string json = response.ScriptData.JSON;
					CharacterInfo result = JsonUtility.FromJson<ResponseCharacterLock>(json).Result;
					result.Load();
					if (this.info.isLock)
					{
						this.textLock.text = MonoSingleton<TextManager>.Instance.GetText("Ares_195");
					}
					else
					{
						this.textLock.text = MonoSingleton<TextManager>.Instance.GetText("Ares_194");
					}
					MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
				}
				else
				{
					// On failure the flag clears and the errors are reported, while the locally
					// toggled lock state and icons stay as they are.
					this.request = false;
					UnityEngine.Debug.Log("Error Saving Player Data...");
					UnityEngine.Debug.Log(response.Errors.GetString("error"));
					if (response.Errors.GetString("error") != string.Empty)
					{
						foreach (KeyValuePair<string, object> current in response.Errors.BaseData)
						{
							UnityEngine.Debug.Log(string.Format("{0} : {1}", current.Key, current.Value));
							if (current.Key == "error")
							{
								MonoSingleton<RequestManager>.Instance.HandleErrorCode(current.Value.ToString());
							}
							else
							{
								MonoSingleton<RequestManager>.Instance.HandleErrorCode(current.Value.ToString());
							}
						}
					}
					else
					{
						MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
					}
				}
				MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
			});
		}
	}
}
