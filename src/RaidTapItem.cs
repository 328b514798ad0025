/*
 * Keeps a running damage total for one raid entry and shows it as a gauge scaled against the
 * shared RaidCharacterListItem.maxDamage, which AddDamage raises whenever this total overtakes it.
 * UpdateDamage should follow the AddDamage calls so that every gauge uses the same maximum.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaidTapItem : MonoBehaviour
{
    public Text textTitle;
    public GageUI damageGage;

    public double damage;

    public void Initialize()
    {
        this.textTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_125");
        this.damage = 0;

        this.damageGage.SetGageValue(0, "Damage " + this.damage.ToFormatString());
    }

    public void AddDamage(double damage_)
    {
        this.damage += damage_;

        if (RaidCharacterListItem.maxDamage <= this.damage)
        {
            RaidCharacterListItem.maxDamage = this.damage;
        }
    }

    public void UpdateDamage()
    {
        // The fill is the share of the largest total. For example, damage 50 with maxDamage 200
        // gives a rate of 0.25.
        float rate = (float)(this.damage / RaidCharacterListItem.maxDamage);

        this.damageGage.SetGageValue(rate, "Damage " + this.damage.ToFormatString());
    }
}
