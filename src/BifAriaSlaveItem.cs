/*
 * Shows one row of the boss list. Initialize stores the record number, fills icon, name with
 * level, description and regist text from the boss data, and shows remaining over maximum
 * challenges. The challenge button and the "on" portal image are enabled only while the available
 * challenge count is above zero. Pressing the button starts that fight through BattleManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class BifAriaSlaveItem : MonoBehaviour
{
    public Image imageIcon;
    public Text textName;
    public Text textDescription;
    public Text textRegist;
    public Text textChallengeCount;
    public Image imagePortalOn;
    public Image imagePortalOff;
    public Button btnChallenge;

    /// <summary>
    /// Stays -1 until Initialize is called; OnBtnChallenge passes whatever value is stored.
    /// </summary>
    private int dbnum = -1;

    public void Initialize(int dbnum_)
    {
        dbnum = dbnum_;

        var rawData = MonoSingleton<DataManager>.Instance.GetBifBossData(dbnum);

        imageIcon.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", rawData.icon);
        textName.text = rawData.name + " Lv " + rawData.level;
        textDescription.text = rawData.description;
        textRegist.text = rawData.regist;

        // The shown count is remaining/max, but whether the button is enabled depends on the
        // separate available count.
        textChallengeCount.text = DataCalculator.BifAria.GetRemainSlaveChallengeCount(dbnum) + "/" + DataCalculator.BifAria.GetMaxSlaveChallengeCount(dbnum);

        if (DataCalculator.BifAria.GetAvailableSlaveChallengeCount(dbnum) > 0)
        {
            btnChallenge.interactable = true;
            imagePortalOn.gameObject.SetActive(true);
            imagePortalOff.gameObject.SetActive(false);
        }
        else
        {
            btnChallenge.interactable = false;
            imagePortalOn.gameObject.SetActive(false);
            imagePortalOff.gameObject.SetActive(true);
        }
    }

    public void OnBtnChallenge()
    {
        MonoSingleton<BattleManager>.Instance.StartBifSlave(dbnum);
    }
}
