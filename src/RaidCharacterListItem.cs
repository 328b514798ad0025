/*
 * A raid list row showing one owned character's icon, grade, job, level and stats, plus a damage
 * bar that compares its damage to the highest recorded. Create instantiates the prefab and calls
 * Initialize, which stores the ID, zeroes damage and runs Refresh. AddDamage accumulates damage
 * and raises the static maxDamage shared by all rows; UpdateDamage then draws this row's share of
 * that maximum, so calling AddDamage on every row before any UpdateDamage keeps the bars on one
 * scale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class RaidCharacterListItem : MonoBehaviour
{
    public GameObject nodeEnter;
    public Image imageIcon;
    public Image imageGrade;
    public Image imageJob;
    public Text textName;
    public Text textLevel;
    public GameObject nodeAttack;
    public Text textAttackValue;
    public GameObject nodeMagic;
    public Text textMagicValue;
    public Text textAC;
    public Text textMR;
    public Text textLife;
    public GageUI damageGage;
    public Text textEnter;

    private uint id;
    public double damage;
    /// <summary>
    /// Shared by every row; in this file only AddDamage assigns it, and only upward.
    /// </summary>
    static public double maxDamage = 0;

    static public RaidCharacterListItem Create(uint characterID)
    {
        GameObject go = GameObject.Instantiate(MonoSingleton<ResourceLoader>.Instance.LoadPrefab("RaidCharacterListItem"));
        RaidCharacterListItem item = go.GetComponent<RaidCharacterListItem>();
        item.Initialize(characterID);
        return item;
    }

    public void Initialize(uint characterID)
    {
        id = characterID;
        damage = 0;
        damageGage.SetGageValue(0, "Damage " + TextSupport.ToFormatString(damage));
        Refresh();
    }

    public void AddDamage(double damage_)
    {
        damage += damage_;
        if (damage >= maxDamage)
        {
            maxDamage = damage;
        }
    }

    public void UpdateDamage()
    {
        // Example: 250 damage against a maxDamage of 1000 fills a quarter of the bar.
        float value = (float)(damage / maxDamage);
        damageGage.SetGageValue(value, "Damage " + TextSupport.ToFormatString(damage));
    }

    public void Refresh()
    {
        // Every field is re-read from the user data by the stored ID, so calling Refresh again
        // picks up stat changes.
        CharacterInfo characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(id);

        CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(characterInfo.dbNum);

        nodeEnter.SetActive(false);

        imageIcon.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.iconImage);
        imageGrade.sprite = ImageSupport.GetGradeSprite((int)data.grade);
        imageJob.sprite = ImageSupport.GetJobSprite(data.job);

        textName.text = data.name;
        textLevel.text = "Lv. " + characterInfo.soulLevelValue;

        textEnter.text = MonoSingleton<TextManager>.Instance.GetText("Ares_242");

        // Only AD and MD are handled; for any other attack type the attack and magic nodes and the
        // name color keep their previous state.
        switch (data.attackType)
        {
            case EAttackType.AD:
                nodeAttack.SetActive(true);
                nodeMagic.SetActive(false);
                textAttackValue.text = TextSupport.ToFormatString(DataCalculator.Character.GetAD(characterInfo.id));
                textName.color = Defines.COLOR_AD;
                break;
            case EAttackType.MD:
                nodeAttack.SetActive(false);
                nodeMagic.SetActive(true);
                textMagicValue.text = TextSupport.ToFormatString(DataCalculator.Character.GetMD(characterInfo.id));
                textName.color = Defines.COLOR_MD;
                break;
        }

        textAC.text = TextSupport.ToFormatString(DataCalculator.Character.GetAC(characterInfo.id));
        textMR.text = TextSupport.ToFormatString(DataCalculator.Character.GetMR(characterInfo.id));
        textLife.text = TextSupport.ToFormatString(DataCalculator.Character.GetHP(characterInfo.id));
    }

    public void OnBtnIcon()
    {
        MonoSingleton<BattleManager>.Instance.OnSelectCharacterIcon(id);
    }

    public CharacterInfo GetInfo()
    {
        // The info is looked up from the stored ID on each call instead of being kept on the item.
        return UserDataAccessor.currentUser.GetCharacterInfo(id);
    }

    public int GetGrade()
    {
        CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(GetInfo().dbNum);
        return (int)data.grade;
    }
}
