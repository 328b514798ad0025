/*
 * Shows the stone earned from a raid: its count, its sprite and a description built from localized
 * text plus a grade name chosen by stone type. Both buttons hide the popup, set
 * BattleState.WaitEnemy and show the loading node. They differ in which battle UI panel they open
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupRaidResult : MonoBehaviour
{
    public Text textTitle;

    public Image imageStone;
    public Text textStoneCount;

    public Text textDesc1;
    public Text textDesc2;

    public Text textStage;
    public Text textManagement;

    /// <summary>
    /// Unlike the other popups, this method does not activate its own gameObject, so the caller
    /// must show it.
    /// </summary>
    public void SetPopup(StoneInfo info)
    {
        MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Success);
        textTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_140");

        textStoneCount.text = info.count.ToCommaString();

        var stoneData = MonoSingleton<DataManager>.Instance.GetStoneData(info.stoneDBNum);

        imageStone.sprite = ImageSupport.GetStoneSprite((int)stoneData.stone);

        textDesc1.text = MonoSingleton<TextManager>.Instance.GetText("Ares_141");
        // The stone type is used as a 1-based grade, so type 1 reads TEXT_RAID_BOSS_GRADE[0]. The
        // count and the grade text fill the two format slots.
        textDesc2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_142") + " " +
                            string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_143"),info.count, 
                            MonoSingleton<TextManager>.Instance.GetText(Defines.TEXT_RAID_BOSS_GRADE[((int)stoneData.stone) - 1]) + MonoSingleton<TextManager>.Instance.GetText("Ares_16"));

        textStage.text = MonoSingleton<TextManager>.Instance.GetText("Ares_145");
        textManagement.text = MonoSingleton<TextManager>.Instance.GetText("Ares_144");
    }

    public void OnBtnStage()
    {
        MonoSingleton<BattleManager>.Instance._battleUI.OnBtnCharacter();
        MonoSingleton<BattleManager>.Instance.state = BattleState.WaitEnemy;
        gameObject.SetActive(false);
        MonoSingleton<BattleManager>.Instance._battleUI._nodeLoading.gameObject.SetActive(true);
    }

    public void OnBtnStoneManagement()
    {
        // The challenge tab opens first, then the raid panel is activated and initialized before
        // it switches to stone management.
        MonoSingleton<BattleManager>.Instance._battleUI.OnBtnChallenge();
        MonoSingleton<BattleManager>.Instance._battleUI._raidUI.gameObject.SetActive(true);
        MonoSingleton<BattleManager>.Instance._battleUI._raidUI.Initialize();
        MonoSingleton<BattleManager>.Instance._battleUI._raidUI.OnBtnManageStone();
        MonoSingleton<BattleManager>.Instance.state = BattleState.WaitEnemy;
        gameObject.SetActive(false);
        MonoSingleton<BattleManager>.Instance._battleUI._nodeLoading.gameObject.SetActive(true);
    }
}
