/*
 * Fills the character detail panel. SetCharacterInfo looks up the user's character and its static
 * data, then sets the card, job, grade and attack-type icons and the name colour. It shows ratio
 * ratings, stats computed by DataCalculator, and percentage stats that add skill and relic bonuses
 * to base data. Finally it rebuilds the skill list: the active skill first, then each passive
 * skill, greyed out when the character's level is below that passive's scripted threshold.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterInfoDetailUI : MonoBehaviour
{

    public Image imageCard;
    public Image imageJob;
    public Text textSoulLevel;
    public Image imageGrade;
    public Image imageAD;
    public Image imageMD;

    public Text textName;
    public Text textLevel;

    public Text textTP;
    public Text textAtk;
    public Text textAc;
    public Text textMr;
    public Text textHp;

    public Text textTpValue;
    public Text textAtkValue;
    public Text textAcValue;
    public Text textMrValue;
    public Text textHpValue;
    public Text textAsValue;

    public Text textCritical;
    public Text textCriticalDamage;
    public Text textIgnoreDefence;
    public Text textBossAttack;
    public Text textReduceDamage;

    public GameObject nodeSkillContent;

    public void SetCharacterInfo(uint characterID)
    {
        var info = UserDataAccessor.currentUser.GetCharacterInfo(characterID);
        var data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);

        imageCard.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.cardImage);
        imageJob.sprite = ImageSupport.GetJobSprite(data.job);
        imageGrade.sprite = ImageSupport.GetGradeSprite(info.grade);
        textSoulLevel.text = info.soulLevelValue.ToString();

        // AD is shown with the AD icon and colour; any other attack type uses MD.
        if (data.attackType == EAttackType.AD)
        {
            imageAD.gameObject.SetActive(true);
            imageMD.gameObject.SetActive(false);
            textName.color = Defines.COLOR_AD;
        }
        else
        {
            imageAD.gameObject.SetActive(false);
            imageMD.gameObject.SetActive(true);
            textName.color = Defines.COLOR_MD;
        }

        // Ratios are scaled by 10 and truncated, so a tapRatio of 1.25 shows "12". hpRatio is
        // shown truncated but not scaled.
        textTP.text = ((int)(data.tapRatio*10)).ToString();
        textAtk.text = ((int)(data.attackRatio * 10)).ToString();
        textAc.text = ((int)(data.acRatio * 10)).ToString();
        textMr.text = ((int)(data.mrRatio * 10)).ToString();
        textHp.text = ((int)data.hpRatio).ToString();

        textName.text = data.name + " +" + info.upgrade;
        // The maximum level comes from the script key formed by the grade followed by
        // "GuardianMaxLv" and is shown as raw text.
        textLevel.text = info.levelValue + "/" + MonoSingleton<DataManager>.Instance.GetGameScriptData(info.grade + "GuardianMaxLv");

        textTpValue.text = TextSupport.ToFormatString(DataCalculator.Character.GetTap(info.id));
        textAtkValue.text = TextSupport.ToFormatString(DataCalculator.Character.GetAttack(info.id));
        textAcValue.text = TextSupport.ToFormatString(DataCalculator.Character.GetAC(info.id));
        textMrValue.text = TextSupport.ToFormatString(DataCalculator.Character.GetMR(info.id));
        textHpValue.text = TextSupport.ToFormatString(DataCalculator.Character.GetHP(info.id));
        textAsValue.text = data.attackSpeed.ToString();

        // Init is called with this character before any values are read from the skill stats.
        var characterSkillStat = DataCalculator.Character.skillStat;
        characterSkillStat.Init(characterID);

        var relicStat = DataCalculator.Common.GetTotalRelicSkillStat();

        // Critical and critical damage add the character's Self skill value and the Squad relic
        // value. The three stats below add only the Self skill value, and damage reduction uses
        // ADRes.
        textCritical.text = (data.critical + characterSkillStat.GetValue(ESkillTarget.Self, ESkillStat.Critical) + relicStat.GetValue(ESkillTarget.Squad, ESkillStat.Critical)) + "%";
        textCriticalDamage.text = (data.criticalDamage + characterSkillStat.GetValue(ESkillTarget.Self, ESkillStat.CriticalDamage) + relicStat.GetValue(ESkillTarget.Squad, ESkillStat.CriticalDamage)) + "%";
        textIgnoreDefence.text = (data.defenceCut + characterSkillStat.GetValue(ESkillTarget.Self, ESkillStat.DefenceHole)) + "%";
        textBossAttack.text = (data.bossAttack + characterSkillStat.GetValue(ESkillTarget.Self, ESkillStat.Boss_Attack)) + "%";
        textReduceDamage.text = (data.damageRes + characterSkillStat.GetValue(ESkillTarget.Self, ESkillStat.ADRes)) + "%";

        // Unity's Destroy takes effect at the end of the frame, so childCount and the child
        // indexes stay stable during this loop.
        for (int i = 0; i < nodeSkillContent.transform.childCount; i++)
        {
            Destroy(nodeSkillContent.transform.GetChild(i).gameObject);
        }

        // The active skill is created first, so it comes before the passives in the list.
        var item = SkillInfoItem.Create(info.activeSkill, true, info);
        item.transform.SetParent(nodeSkillContent.transform);
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = Vector3.zero;

        for (int i = 0; i < data.passiveSkill.Length; i++)
        {
            // A passive unlocks against the higher of soul level and level.
            int level = Mathf.Max((int)info.soulLevelValue, (int)info.levelValue);

            // Entries of zero or less are skipped and get no item.
            if (data.passiveSkill[i] > 0)
            {
                var passiveItem = SkillInfoItem.Create(data.passiveSkill[i], false, info);
                passiveItem.transform.SetParent(nodeSkillContent.transform);
                passiveItem.transform.localScale = Vector3.one;
                passiveItem.transform.localPosition = Vector3.zero;

                // Passive i needs the "P_Skill(i+1)Lv" value; i = 0 reads P_Skill1Lv. If that is
                // 20 and the level is 15, the item is disabled and shows 20.
                int targetLv = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("P_Skill" + (i + 1) + "Lv"));

                if (level < targetLv)
                {
                    passiveItem.Disable(targetLv);
                }
            }
        }
    }

    public void OnBtnClose()
    {
        this.gameObject.SetActive(false);
    }
}
