/*
 * Fills a passive-skill info panel from game state: each job's skill level and description, a soul
 * passive derived from the soul level, a feather passive read from level data, and the summed gold
 * and magi bonus percentages. OnBtnPassiveInfo closes the other battle panels, shows this one and
 * then calls Initialize, so every opening recomputes all text from current data instead of keeping
 * earlier values. The explain buttons share one popup, nodeExplain, and overwrite textExplain with
 * job, soul or feather text; CloseExplain hides it. GetSoulLevelNeed and GetFeatherLevelUpNeed
 * supply the denominators of the two progress counters.
 */
using UnityEngine;
using UnityEngine.UI;

public class PassiveSkillUI : MonoBehaviour {

	public Text textSoulPassiveName;
	public Text textSoulPassiveDescription;
	public Text textSoulPassiveCount;

	public Text textFeatherPassiveName;
	public Text textFeatherPassiveDescription;
	public Text textFeatherPassiveCount;

    public Text textExplain;
    public GameObject nodeExplain;

    public GameObject nodeTeam;
    public GameObject nodeDrop;
    public Text textGold;
    public Text textGoldValue;
    public Text textMagi;
    public Text textMagiValue;

    public GameObject uiPassiveInfo;

    public Image[] imageDisable = new Image[5];
	/// <summary>
	/// Initialize fills these arrays in parallel: slot i holds the row for (EJob)i, so their order
	/// must match the EJob values the index is cast to, and textInfoDescription and textInfoCount
	/// must be at least as long as textInfoName, which sets the loop length.
	/// </summary>
	public Text[] textInfoName = new Text[5];
	public Text[] textInfoDescription = new Text[5];
	public Text[] textInfoCount = new Text[5];
	/// <summary>
	/// Initialize gives every entry the same localized caption and dereferences each one, so all
	/// seven must be assigned.
	/// </summary>
	public Text[] textBtnDescription = new Text[7];

	public void Initialize()
	{
        for(int i = 0; i < textBtnDescription.Length; ++i)
        {
            textBtnDescription[i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_83");
        }
		for (int i = 0; i < textInfoName.Length; i++) 
		{
			// A level of 0 or less means the job skill is not unlocked; that branch still shows
			// level-1 data, but greyed and labelled level 0.
			int level = MonoSingleton<BattleManager>.Instance.GetJobSkillLevel ((EJob)i);
			if (level > 0) 
			{
				JOB_SKILL_DATA data =  MonoSingleton<DataManager>.Instance.GetJobSkillData ((EJob)i, level);
				// The data name is written first and then replaced by the switch for the five
				// listed jobs; a job outside them keeps the raw data name.
				textInfoName [i].text = data.name;
				textInfoDescription [i].text = data.description;
                textInfoDescription[i].color = Color.white;
                // Example: Mage at level 3 becomes the localized job label followed by " 3".
                switch (data.job) 
				{
				case EJob.Tanker:
					textInfoName [i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_70") + " " + level;
					break;
				case EJob.Warrior:
                        textInfoName [i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_71") + " " + level;
                    break;
				case EJob.Mage:
                        textInfoName [i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_72") + " " + level;
                    break;
				case EJob.Ranger:
				    textInfoName[i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_73") + " " + level;
				        break;
				case EJob.Priest:
						textInfoName [i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_74") + " " + level;
					break;
				}
			} 
			else 
			{
				// Level-1 data is fetched only to have a description to show; the gray color and
				// the trailing 0 mark the skill as inactive.
				JOB_SKILL_DATA data =  MonoSingleton<DataManager>.Instance.GetJobSkillData ((EJob)i, 1);
					textInfoName [i].text = data.name;
                textInfoDescription[i].text = data.description;
                    textInfoDescription[i].color = Color.gray;
                switch (data.job) 
				{
				case EJob.Tanker:
					textInfoName [i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_70") + " " + 0;
					break;
				case EJob.Warrior:
                        textInfoName [i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_71") + " " + 0;
                    break;
				case EJob.Mage:
                        textInfoName [i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_72") + " " + 0;
                    break;
				case EJob.Ranger:
						textInfoName [i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_73") + " " + 0;
					break;
				case EJob.Priest:
						textInfoName [i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_74") + " " + 0;
					break;
				}
			}
            // The counter is the job's total grade from BattleManager over a fixed 18, shown for
            // locked and unlocked jobs alike.
            textInfoCount[i].text = MonoSingleton<BattleManager>.Instance.GetTotalJobGrade((EJob)i) + "/18";
		}

        textSoulPassiveName.text = MonoSingleton<TextManager>.Instance.GetText("Ares_75") + DataCalculator.Common.GetSoulLevel();
		// The bonus percent is soul level times the SoulP.Skill_ValueRatio script value, parsed
		// with the current culture; e.g. level 4 with a ratio of 0.5 gives 2, shown as "2%".
		double value = DataCalculator.Common.GetSoulLevel () * float.Parse (MonoSingleton<DataManager>.Instance.GetGameScriptData ("SoulP.Skill_ValueRatio"));
		textSoulPassiveDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_260") +" "+value+"%";
		if (DataCalculator.Common.GetSoulLevel () > 0) {
            textSoulPassiveDescription.color = Color.white;
		} else 
		{
            textSoulPassiveDescription.color = Color.gray;
		}

		// Soul progress sums soulLevelValue over every squad slot whose ID is not 0, truncating
		// each character's value to int before adding it.
		int totalExp = 0;
		for (int i = 0; i < UserDataAccessor.currentUser.squad.Length; i++) 
		{
			if (UserDataAccessor.currentUser.squad [i] != 0) 
			{
				CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo (UserDataAccessor.currentUser.squad [i]);
				totalExp += (int)info.soulLevelValue;
			}
		}
		// Example: two squad members at 30 and 45 give 75, shown against the amount
		// GetSoulLevelNeed returns.
		textSoulPassiveCount.text = TextSupport.ToCommaString(totalExp) + "/" + TextSupport.ToCommaString(GetSoulLevelNeed ());

		int featherLevel = DataCalculator.Common.GetFeatherLevel ();
		// When the feather level is 0 or less the text shows a fixed 0 and 0% in gray; the counter
		// still shows the stored feather exp against the need for level 1.
		if (featherLevel > 0) 
		{
			GOD_WING_PSKILL_DATA data = MonoSingleton<DataManager>.Instance.GetGodWingPSkillData(featherLevel);
			textFeatherPassiveName.text = MonoSingleton<TextManager>.Instance.GetText("Ares_76") + data.level;
            textFeatherPassiveDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_85") + " " + data.value + " % ";
            textFeatherPassiveDescription.color = Color.white;
            textFeatherPassiveCount.text = TextSupport.ToCommaString(UserDataAccessor.currentUser.featherPassiveLevelExp )+ "/" + TextSupport.ToCommaString(GetFeatherLevelUpNeed ());
		} 
		else 
		{
			GOD_WING_PSKILL_DATA data = MonoSingleton<DataManager>.Instance.GetGodWingPSkillData(1);
			textFeatherPassiveName.text = MonoSingleton<TextManager>.Instance.GetText("Ares_76") + "0";
			textFeatherPassiveDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_85") + " 0% ";
            textFeatherPassiveDescription.color = Color.gray;
            textFeatherPassiveCount.text = TextSupport.ToCommaString(UserDataAccessor.currentUser.featherPassiveLevelExp) + "/" + TextSupport.ToCommaString(GetFeatherLevelUpNeed ());
		}

        textGold.text = MonoSingleton<TextManager>.Instance.GetText("Ares_84");
        textMagi.text = MonoSingleton<TextManager>.Instance.GetText("Ares_85");

        var passiveStat = DataCalculator.Common.GetTotalPassiveSkillStat();
        var relicStat = DataCalculator.Common.GetTotalRelicSkillStat();

        // The gold bonus adds the GoldUp purchase buff, squad passive GoldDrop and the player's
        // gold rate, truncates that sum to int, then adds relic squad GoldDrop and, next line,
        // self passive GoldDrop.
        int gold = (int)(MonoSingleton<BattleManager>.Instance.GetPurchaseBuffValue("GoldUp") + passiveStat.GetValue(ESkillTarget.Squad, ESkillStat.GoldDrop) + MonoSingleton<BattleManager>.Instance.playerData.GetGoldRate())
            + relicStat.GetValue(ESkillTarget.Squad, ESkillStat.GoldDrop);
        gold += passiveStat.GetValue(ESkillTarget.Self, ESkillStat.GoldDrop);
        // A nonzero goldBufStartTimeValue counts as an active shop gold buff and adds the count of
        // the G_Buff shop entry.
        if (UserDataAccessor.currentUser.goldBufStartTimeValue != 0)
        {
            gold += (int)MonoSingleton<DataManager>.Instance.GetShopData("G_Buff").count;
        }
        // The selected play mode's skill adds only when its type matches: value plus ratio per
        // mode level above 1, e.g. value 10, ratio 2 and modeLevel 4 give 10 + 2 * 3 = 16.
        PLAY_MODE_SKILL_DATA modeData = MonoSingleton<DataManager>.Instance.GetPlayModeSkillData(UserDataAccessor.currentUser.modeIndex);
        if (modeData.type == ESkillStat.GoldDrop)
        {
            gold += (int)(modeData.value + modeData.ratio * (UserDataAccessor.currentUser.modeLevel - 1));
        }
        textGoldValue.text = gold + "%";
        // The magi total is the SoulUp purchase buff, plus the feather passive value when the
        // feather level is above 0, self passive Magi, relic squad Magi and the play-mode skill
        // when its type is Magi; only the displayed sum is truncated to int.
        int magi = MonoSingleton<BattleManager>.Instance.GetPurchaseBuffValue("SoulUp");
        if (DataCalculator.Common.GetFeatherLevel() > 0)
        {
            GOD_WING_PSKILL_DATA data = MonoSingleton<DataManager>.Instance.GetGodWingPSkillData(DataCalculator.Common.GetFeatherLevel());
            magi += data.value;
        }
        float magiTotal = magi + passiveStat.GetValue(ESkillTarget.Self, ESkillStat.Magi) + relicStat.GetValue(ESkillTarget.Squad, ESkillStat.Magi);
        if (modeData.type == ESkillStat.Magi)
        {
            magiTotal += modeData.value + modeData.ratio * (UserDataAccessor.currentUser.modeLevel - 1);
        }
        float stageMagi = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StageMagiRatio"));
        textMagiValue.text = ((int)magiTotal) + "%";
    }

	public void OnBtnPassiveInfo()
	{
        // Other battle panels are closed first so this panel opens alone; Initialize then
        // refreshes every field after activation.
        MonoSingleton<BattleManager>.Instance._battleUI.CloseOpenUI();
		uiPassiveInfo.SetActive (true);
		Initialize ();
	}

	public void OnBtnClosePassiveInfo()
	{
		uiPassiveInfo.SetActive (false);
	}

	/// <summary>
	/// job is an EJob value passed as int; the popup text is that job's localized text followed by
	/// a blank line and one line per level 1 to 5.
	/// </summary>
	public void OnBtnPassive(int job)
	{
        nodeExplain.gameObject.SetActive(true);
        int level = MonoSingleton<BattleManager>.Instance.GetJobSkillLevel((EJob)job);
        switch ((EJob)job)
        {
            case EJob.Tanker:
                textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_67");
                break;
            case EJob.Warrior:
                textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_79");
                break;
            case EJob.Mage:
                textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_80");
                break;
            case EJob.Ranger:
                textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_81");
                break;
            case EJob.Priest:
                textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_82");
                break;
        }
        // Each level line reads JobP.Skill_Lv1 to JobP.Skill_Lv5 truncated to int, e.g. a value of
        // "2.5" for level 1 shows "1Level = 2".
        string text = "\n";
        for(int i = 0; i < 5; ++i)
        {
            var value = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("JobP.Skill_Lv" + (i + 1)));
            text += "\n" + (i + 1) + "Level = " + value;
        }
        textExplain.text += text;
	}
    public void CloseExplain()
    {
        nodeExplain.gameObject.SetActive(false);
    }
	public void OnBtnPassiveSoul()
	{
        nodeExplain.gameObject.SetActive(true);
        textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_68");
	}

	public void OnBtnPassiveFeather()
	{
        nodeExplain.gameObject.SetActive(true);
        textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_69");
	}

	public int GetSoulLevelNeed()
	{
		// The need is (soul level + 1) times the ratio, truncated to int; e.g. soul level 3 with a
		// ratio of 100 needs 400.
		float ratio = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SoulP.Skill_LvRatio"));
		return (int)(DataCalculator.Common.GetSoulLevel () * ratio + ratio);
	}

	public double GetFeatherLevelUpNeed()
	{
        // Reads the feather passive row for the next level and returns its exp; at feather level 0
        // this is the level-1 row.
        GOD_WING_PSKILL_DATA data = MonoSingleton<DataManager>.Instance.GetGodWingPSkillData(DataCalculator.Common.GetFeatherLevel() + 1);
		return data.exp;
	}
}
