/*
 * Drives one enemy's on-screen panel in battle. SetEnemy must run first: it stores the EnemyModel
 * and the attack interval, and fills the static parts (level and name, attack-type icon, full HP
 * gauge, resistance totals) from whichever data table the current battle mode uses. UpdateUI is
 * then called repeatedly; it does nothing until a model is set, and otherwise redraws HP,
 * crowd-control markers and the attack gauge and calls UpdateBuff. AddedBuf refreshes the buff
 * icons in bufList, and OnBtnBuff opens a detail toast whose remaining time UpdateBuff keeps
 * current through the shared selectedBuffIndex.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MonsterUI : MonoBehaviour
{
    public GameObject nodeBuffToast;
    public GameObject nodeBuffToastMove;
    public Text textBuffName;
    public Text textBuffDescription;
    public Text textRemainTime;
    public Image imageAD;
    public Image imageMD;
    public Image imageAttackGage;
    public GageUI hpGage;
    public GameObject nodeHP;
    public GameObject nodeStun;
    public GameObject nodeIce;
    public GameObject nodeFire;
    public Text textMonsterName;
    public Text textResist;

    private EnemyModel enemyModel;
    /// <summary>
    /// Seconds between attacks, read from the data row in SetEnemy and used as the divisor for the
    /// attack gauge in UpdateUI.
    /// </summary>
    private float attackTime;
    /// <summary>
    /// Index into bufList of the icon whose toast is open; stays -1 until OnBtnBuff sets it, and
    /// closing the toast does not reset it.
    /// </summary>
    private int selectedBuffIndex = -1;
    private string hptext = string.Empty;
    public Text textCC;

    /// <summary>
    /// Icons are matched to incoming buffs by skillID, so a buff with no icon of that id is never
    /// shown.
    /// </summary>
    public List<BuffIcon> bufList = new List<BuffIcon>();

    public void SetEnemy(int dbnum, EnemyModel model)
    {
        enemyModel = model;

        // The battle-mode checks run in order, and the first true one picks the table that dbnum
        // indexes: raid boss, forgotten dungeon boss, Bif boss, or else ordinary monster. All four
        // branches fill the same widgets in the same way.
        if (MonoSingleton<BattleManager>.Instance.IsBossRaid())
        {
            RAID_BOSS_DATA raidBossData = MonoSingleton<DataManager>.Instance.GetRaidBossData(dbnum);
            attackTime = raidBossData.attackSpeed;
            // An attackType of 0 shows the AD icon; any other value shows the MD icon.
            if ((int)raidBossData.attackType == 0)
            {
                imageAD.gameObject.SetActive(true);
                imageMD.gameObject.SetActive(false);
            }
            else
            {
                imageAD.gameObject.SetActive(false);
                imageMD.gameObject.SetActive(true);
            }
            // The gauge starts full, labelled with max HP without comma formatting until UpdateUI
            // rewrites the label.
            hpGage.SetGageValue(1f, "HP " + enemyModel.enemyData.maxHP);
            textMonsterName.text = "Lv." + raidBossData.level + "\n" + raidBossData.name;
            int adR = 0;
            int mdR = 0;
            int hpR = 0;

            // Passive ids 0 and -1 are skipped. ADRes and MDRes count only when aimed at Enemy,
            // and HPRes only when aimed at Squad; any other passive is ignored. Each value is cast
            // to int before adding, so ADRes values 10 and 5.5 give adR 15.
            for (int i = 0; i < raidBossData.passiveSkill.Length; i++)
            {
                if (raidBossData.passiveSkill[i] != 0 && raidBossData.passiveSkill[i] != -1)
                {
                    PASSIVE_DATA pSkill = MonoSingleton<DataManager>.Instance.GetPassiveData(raidBossData.passiveSkill[i]);
                    if (pSkill.skillStat == ESkillStat.ADRes && pSkill.target == ESkillTarget.Enemy)
                        adR += (int)pSkill.value;
                    else if (pSkill.skillStat == ESkillStat.MDRes && pSkill.target == ESkillTarget.Enemy)
                        mdR += (int)pSkill.value;
                    else if (pSkill.skillStat == ESkillStat.HPRes && pSkill.target == ESkillTarget.Squad)
                        hpR += (int)pSkill.value;
                }
            }

            // Three localized format strings each receive one total and are joined by newlines in
            // the order AD, MD, HP.
            textResist.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_160"), adR) + "\n" + string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_161"), mdR) + "\n" + string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_177"), hpR);
        }
        else if (MonoSingleton<BattleManager>.Instance.IsForgottenDungeon())
        {
            FORGOTTEN_DUNGEON_BOSS_DATA boss = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(dbnum);
            attackTime = boss.attackSpeed;
            if ((int)boss.attackType == 0)
            {
                imageAD.gameObject.SetActive(true);
                imageMD.gameObject.SetActive(false);
            }
            else
            {
                imageAD.gameObject.SetActive(false);
                imageMD.gameObject.SetActive(true);
            }
            hpGage.SetGageValue(1f, "HP " + enemyModel.enemyData.maxHP);
            textMonsterName.text = "Lv." + boss.level + "\n" + boss.name;
            int adR = 0;
            int mdR = 0;
            int hpR = 0;

            for (int i = 0; i < boss.passiveSkill.Length; i++)
            {
                if (boss.passiveSkill[i] != 0 && boss.passiveSkill[i] != -1)
                {
                    PASSIVE_DATA pSkill = MonoSingleton<DataManager>.Instance.GetPassiveData(boss.passiveSkill[i]);
                    if (pSkill.skillStat == ESkillStat.ADRes && pSkill.target == ESkillTarget.Enemy)
                        adR += (int)pSkill.value;
                    else if (pSkill.skillStat == ESkillStat.MDRes && pSkill.target == ESkillTarget.Enemy)
                        mdR += (int)pSkill.value;
                    else if (pSkill.skillStat == ESkillStat.HPRes && pSkill.target == ESkillTarget.Squad)
                        hpR += (int)pSkill.value;
                }
            }
            textResist.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_160"), adR) + "\n" + string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_161"), mdR) + "\n" + string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_177"), hpR);
        }
        else if (MonoSingleton<BattleManager>.Instance.IsBifSlave())
        {
            BIF_BOSS_DATA boss = MonoSingleton<DataManager>.Instance.GetBifBossData(dbnum);
            attackTime = boss.attackSpeed;
            if ((int)boss.attackType == 0)
            {
                imageAD.gameObject.SetActive(true);
                imageMD.gameObject.SetActive(false);
            }
            else
            {
                imageAD.gameObject.SetActive(false);
                imageMD.gameObject.SetActive(true);
            }
            hpGage.SetGageValue(1f, "HP " + enemyModel.enemyData.maxHP);
            textMonsterName.text = "Lv." + boss.level + "\n" + boss.name;
            int adR = 0;
            int mdR = 0;
            int hpR = 0;

            for (int i = 0; i < boss.passiveSkill.Length; i++)
            {
                if (boss.passiveSkill[i] != 0 && boss.passiveSkill[i] != -1)
                {
                    PASSIVE_DATA pSkill = MonoSingleton<DataManager>.Instance.GetPassiveData(boss.passiveSkill[i]);
                    if (pSkill.skillStat == ESkillStat.ADRes && pSkill.target == ESkillTarget.Enemy)
                        adR += (int)pSkill.value;
                    else if (pSkill.skillStat == ESkillStat.MDRes && pSkill.target == ESkillTarget.Enemy)
                        mdR += (int)pSkill.value;
                    else if (pSkill.skillStat == ESkillStat.HPRes && pSkill.target == ESkillTarget.Squad)
                        hpR += (int)pSkill.value;
                }
            }
            textResist.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_160"), adR) + "\n" + string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_161"), mdR) + "\n" + string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_177"), hpR);
        }
        else
        {
            // Default branch for ordinary battles reads MONSTER_DATA and follows the same steps as
            // the boss branches.
            MONSTER_DATA monsterData = MonoSingleton<DataManager>.Instance.GetMonsterData(dbnum);
            attackTime = monsterData.attackSpeed;
            if ((int)monsterData.attackType == 0)
            {
                imageAD.gameObject.SetActive(true);
                imageMD.gameObject.SetActive(false);
            }
            else
            {
                imageAD.gameObject.SetActive(false);
                imageMD.gameObject.SetActive(true);
            }
            hpGage.SetGageValue(1f, "HP " + enemyModel.enemyData.maxHP);
            textMonsterName.text = "Lv." + monsterData.level + "\n" + monsterData.name;
            int adR = 0;
            int mdR = 0;
            int hpR = 0;

            for (int i = 0; i < monsterData.passiveSkill.Length; i++)
            {
                if (monsterData.passiveSkill[i] != 0 && monsterData.passiveSkill[i] != -1)
                {
                    PASSIVE_DATA pSkill = MonoSingleton<DataManager>.Instance.GetPassiveData(monsterData.passiveSkill[i]);
                    if (pSkill.skillStat == ESkillStat.ADRes && pSkill.target == ESkillTarget.Enemy)
                        adR += (int)pSkill.value;
                    else if (pSkill.skillStat == ESkillStat.MDRes && pSkill.target == ESkillTarget.Enemy)
                        mdR += (int)pSkill.value;
                    else if (pSkill.skillStat == ESkillStat.HPRes && pSkill.target == ESkillTarget.Squad)
                        hpR += (int)pSkill.value;
                }
            }
            textResist.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_160"), adR) + "\n" + string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_161"), mdR) + "\n" + string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_177"), hpR);
        }
    }

    public void UpdateUI()
    {
        // This guard keeps UpdateUI a no-op until SetEnemy has supplied a model.
        if (enemyModel != null)
        {
            // 버프 아이디 갱신 시간값 갱신
            UpdateBuff();

            // The current-to-max HP ratio becomes the gauge fill, while the label shows current HP
            // with thousands separators.
            float amount = (float)(enemyModel.enemyData.currentHP / enemyModel.enemyData.maxHP);

            hptext = "HP " + TextSupport.ToCommaString(enemyModel.enemyData.currentHP);
            hpGage.SetGageValue(amount, hptext);

            // textCC is cleared on each call and then overwritten by each active condition in
            // turn, so when several hold at once, fire wins over ice and ice wins over stun.
            textCC.text = string.Empty;

            if (enemyModel.enemyData.IsStun())
            {
                // SetActive is called only when the marker's state actually has to change.
                if (!nodeStun.gameObject.activeSelf)
                    nodeStun.gameObject.SetActive(true);
                textCC.text = MonoSingleton<TextManager>.Instance.GetText("Ares_109");
            }
            else
            {
                if (nodeStun.gameObject.activeSelf)
                    nodeStun.gameObject.SetActive(false);
            }

            if (enemyModel.enemyData.IsIce())
            {
                if (!nodeIce.gameObject.activeSelf)
                    nodeIce.gameObject.SetActive(true);
                textCC.text = MonoSingleton<TextManager>.Instance.GetText("Ares_111");
            }
            else
            {
                if (nodeIce.gameObject.activeSelf)
                    nodeIce.gameObject.SetActive(false);
            }

            if (enemyModel.enemyData.IsFire())
            {
                if (!nodeFire.gameObject.activeSelf)
                    nodeFire.gameObject.SetActive(true);
                textCC.text = MonoSingleton<TextManager>.Instance.GetText("Ares_110");
            }
            else
            {
                if (nodeFire.gameObject.activeSelf)
                    nodeFire.gameObject.SetActive(false);
            }
            // The gauge fills as the attack timer runs down: with attackTime 2 and attackTimer 0.5
            // the fill is (2 - 0.5) / 2 = 0.75.
            imageAttackGage.fillAmount = (attackTime - enemyModel.Data.attackTimer) / attackTime;
        }
    }

    public void OnBtnBuff(int buffListIndex)
    {
        // Saved so that UpdateBuff can keep this toast's remaining time current.
        selectedBuffIndex = buffListIndex;

        SKILL_DATA skill = MonoSingleton<DataManager>.Instance.GetSkillData(bufList[buffListIndex].bufData.skillDBnum);

        nodeBuffToast.gameObject.SetActive(true);

        // An icon at a world x of 1.2 or less pushes the toast 1.2 units right, and every toast
        // sits 0.3 units up. An icon at (0.5, 1) puts the toast at (1.7, 1.3), while an icon at x
        // 2 leaves the toast at x 2.
        float adjustX = 0f;
        if (bufList[buffListIndex].image.transform.position.x <= 1.2f)
            adjustX = 1.2f;

        nodeBuffToastMove.transform.position = bufList[buffListIndex].image.transform.position + new Vector3(adjustX, 0.3f, 0f);
        textBuffName.text = skill.name;
        textBuffDescription.text = skill.description;
        // Remaining time is cast to int, so 4.8 seconds reads as 4.
        textRemainTime.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_159"), (int)bufList[buffListIndex].bufData.remainTime);
    }

    public void UpdateBuff()
    {            
        // 버프 아이콘의 정보창 남은 시간 업데이트 
        if (nodeBuffToast.gameObject.activeSelf) {
            // Relies on the selectedBuffIndex set by the OnBtnBuff call that opened the toast; the
            // toast hides itself once that buff's time reaches zero.
            textRemainTime.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_159"), (int)bufList[selectedBuffIndex].bufData.remainTime);
            if (bufList[selectedBuffIndex].bufData.remainTime <= 0) {
                nodeBuffToast.gameObject.SetActive(false);
            }
        }

        // 활성화 된 버프 아이콘의 남은 시간 업데이트
        for (int i = 0; i < bufList.Count; i++)
        {
            // A slot with no buff data or no time left has its icon hidden.
            if (bufList[i].bufData == null || bufList[i].bufData.remainTime <= 0)
            {
                if (bufList[i].image.gameObject.activeSelf) bufList[i].image.gameObject.SetActive(false);
            }
            else if (bufList[i].bufData != null && bufList[i].bufData.remainTime <= 10 && bufList[i].bufData.remainTime > 0)
            {
                // In the last ten seconds the icon blinks by the parity of whole seconds: 7.4
                // truncates to 7 and stays opaque, while 6.9 truncates to 6 and turns half
                // transparent. Above ten seconds the colour is left as it was.
                if ((int)bufList[i].bufData.remainTime % 2 == 0)
                    bufList[i].image.color = new Color(1f, 1f, 1f, 0.5f);
                else
                    bufList[i].image.color = new Color(1f, 1f, 1f, 1f);
            }
        }            
    }

    public void AddedBuf(BattleManager.BuffData buffData)
    {
        Debug.Log("addedBuf" + buffData.skillDBnum);
        // The buff's skill number is resolved to its skill data so that its skillID can be
        // compared with each icon.
        SKILL_DATA skill = MonoSingleton<DataManager>.Instance.GetSkillData(buffData.skillDBnum);

        for (int i = 0; i < bufList.Count; i++)
        {
            Debug.Log(bufList[i].skillID + "==" + skill.skillID);
            // The loop has no break, so every icon sharing the skillID is updated; if none match,
            // the buff is not displayed.
            if (bufList[i].skillID == skill.skillID)
            {
                // check 이미받은 버프라면 갱신
                bufList[i].bufData = buffData;

                // 버프가 없는 상태였다면 활성화
                if (!bufList[i].image.gameObject.activeSelf)
                    bufList[i].image.gameObject.SetActive(true);
                // Resets any half alpha that UpdateBuff's blinking may have left on the icon.
                bufList[i].image.color = new Color(1f, 1f, 1f, 1f);

                // 새로 적용된 버프 강조를 위해 우선순위 높음
                bufList[i].image.transform.SetAsLastSibling();
            }
        }
    }

    public void OnBtnBuffToastClose()
    {
        // Only hides the toast. selectedBuffIndex keeps its value, and UpdateBuff stops refreshing
        // the time while the toast is hidden.
        nodeBuffToast.gameObject.SetActive(false);
    }
}
