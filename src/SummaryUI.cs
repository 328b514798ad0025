/*
 * Keeps the summary HUD in step with the current user and the battle player. UpdateUI redraws
 * currency and stats, and first calls UpdateBuff, which refreshes buff icons, shows or hides each
 * shop buff button and rewrites the time of an open shop buff panel. AddedBuf attaches battle
 * buffs to the fixed icon slots in bufList, and their fading and hiding follow each buff's
 * remaining time. The stat explanation and the shop buff panel close themselves after two seconds
 * through coroutines. buffIndex ties an open shop buff panel to the refresh in UpdateBuff until
 * that panel hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SummaryUI : MonoBehaviour
{
    public Text textMagi;
    public Text textCash;
    public Text textGold;

    public Text textTabAttack;
    public Text textAttackDamage;
    public Text textMagicDamage;
    public Text textAC;
    public Text textMR;

    public GameObject nodeToast;
    public Text textExplain;

    public GameObject nodeBuffToast;
    public GameObject nodeBuffToastMove;

    public Text textBuffName;
    public Text textBuffDescription;
    public Text textRemainTime;

    /// <summary>
    /// Fixed icon slots matched to buffs by skill ID. An entry's bufData stays null until AddedBuf
    /// fills it, and UpdateBuff hides the icon while it is null or expired.
    /// </summary>
    public List<BuffIcon> bufList = new List<BuffIcon>();
    /// <summary>
    /// Index into bufList of the buff whose toast is open. It is -1 until OnBtnBuff sets it, and
    /// UpdateBuff reads it only while the toast node is active.
    /// </summary>
    private int selectedBuffIndex = -1;

    public Button btnBuffPremium;
    public Button btnBuffVIP;
    public Button btnBuffTap;
    public Button btnBuffGold;

    public Text textShopBuffTitle;
    public Text textShopBuffDescription;
    public Text textShopBuffTime;
    public GameObject nodeBuffExplain;

    /// <summary>
    /// The last values drawn. Starting at -1 makes the first UpdateUI draw any value other than -1;
    /// after that, each text is rewritten only when its value changes.
    /// </summary>
    private double magi = -1;
    private double gold = -1;
    private double tap = -1;
    private double ad = -1;
    private double md = -1;
    private double ac = -1;
    private double mr = -1;
   

    /// <summary>
    /// Which shop buff panel is open: 1 premium, 2 VIP, 3 auto tap, 4 gold, -1 none. Each panel
    /// button sets it, UpdateBuff reads it to refresh that panel's time, and HideBuffCoroutine sets
    /// it back to -1.
    /// </summary>
    public int buffIndex = -1;

    /// <summary>
    /// The running hide timers of the stat explanation and the shop buff panel; each restarts only
    /// its own.
    /// </summary>
    private Coroutine toastCoroutine;
    private Coroutine hideBuffCoroutine;

    public void OnEnable()
    {
        UpdateUI();
    }

    public void OnBtnBuff(int buffListIndex)
    {
        selectedBuffIndex = buffListIndex;
        // The skill is found through the slot's bufData, so the index must name a slot that
        // AddedBuf has filled; otherwise bufData is null here.
        SKILL_DATA skilldata = DataManager.Instance.GetSkillData(bufList[buffListIndex].bufData.skillDBnum);
        nodeBuffToast.gameObject.SetActive(true);
        float adjustX = 0;
        // Icons near the left edge push the toast right. An icon at x 0.5 puts the toast at x 1.7
        // and 0.3 higher, while an icon at x 2.0 keeps its x.
        if(bufList[buffListIndex].image.transform.position.x <= 1.2f)
        {
            adjustX = 1.2f;
        }
        nodeBuffToastMove.transform.position = bufList[buffListIndex].image.transform.position +
                                            new Vector3(adjustX, 0.3f, 0);
        textBuffName.text = skilldata.name;
        textBuffDescription.text = skilldata.description;
        // The remaining time is truncated to a whole number, so 9.8 shows as 9.
        textRemainTime.text = string.Format(TextManager.Instance.GetText("Ares_159"),
                            (int)bufList[buffListIndex].bufData.remainTime);
    }

    public void UpdateBuff()
    {
        // While the toast is open, its time text follows the selected buff on every call, and the
        // toast closes once that buff reaches zero.
        if(nodeBuffToast.gameObject.activeSelf)
        {
            textRemainTime.text = string.Format(TextManager.Instance.GetText("Ares_159"),
                            (int)bufList[selectedBuffIndex].bufData.remainTime);
            if (bufList[selectedBuffIndex].bufData.remainTime <= 0)
            {
                nodeBuffToast.gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < bufList.Count; i++)
        {
            // A slot with no data or an expired buff is hidden. The activeSelf check avoids
            // repeating SetActive on every call.
            if (bufList[i].bufData == null || bufList[i].bufData.remainTime <= 0)
            {
                if (bufList[i].image.gameObject.activeSelf)
                {
                    bufList[i].image.gameObject.SetActive(false);
                }
            }
            else if (bufList[i].bufData != null && bufList[i].bufData.remainTime <= 10 && bufList[i].bufData.remainTime > 0)
            {
                if(((int)bufList[i].bufData.remainTime) %2 == 0)
                {
                    bufList[i].image.color = new Color(1, 1, 1, 0.5f);
                }
                else
                {
                    bufList[i].image.color = new Color(1, 1, 1, 1);
                }
            }
        }

        // Each shop buff button shows while its condition holds: a nonzero start time for auto tap
        // and gold, and the vip flag for VIP. The activeSelf checks set the state only when it
        // differs.
        if(UserDataAccessor.currentUser.autoBufStartTimeValue != 0)
        {
            if(!btnBuffTap.gameObject.activeSelf)
            {
                btnBuffTap.gameObject.SetActive(true);
            }
        }
        else
        {
            if(btnBuffTap.gameObject.activeSelf)
            {
                btnBuffTap.gameObject.SetActive(false);
            }
        }

        if(UserDataAccessor.currentUser.goldBufStartTimeValue != 0)
        {
            if(!btnBuffGold.gameObject.activeSelf)
            {
                btnBuffGold.gameObject.SetActive(true);
            }
        }
        else
        {
            if(btnBuffGold.gameObject.activeSelf)
            {
                btnBuffGold.gameObject.SetActive(false);
            }
        }

        if(UserDataAccessor.currentUser.vip)
        {
            if(!btnBuffVIP.gameObject.activeSelf)
            {
                btnBuffVIP.gameObject.SetActive(true);
            }
        }
        else
        {
            if(btnBuffVIP.gameObject.activeSelf)
            {
                btnBuffVIP.gameObject.SetActive(false);
            }
        }
        // Premium counts as active when the user has a purchase of the "Premium" shop item whose
        // buy time, read as DateTime ticks, plus coolTime in seconds, is still ahead of the
        // current time.
        bool premium = false;
        SHOP_DATA premiumData = DataManager.Instance.GetShopData("Premium");
        for (int i = 0; i < UserDataAccessor.currentUser.shopPurchaseInfo.Count; i++)
        {
            ShopPurchaseInfo info = UserDataAccessor.currentUser.shopPurchaseInfo[i];
            if(info.dbnumValue == premiumData.num)
            {
                System.DateTime startTime = new System.DateTime((long)info.recentBuyTimeValue);
                startTime = startTime.AddSeconds(premiumData.coolTime);
                System.TimeSpan timeSpan = TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), startTime);
                // A span of zero or less counts as expired. The record is removed from the user's
                // list and the scan stops at once, so the loop never continues over the shifted
                // list, and premium stays false for that call.
                if (timeSpan.TotalSeconds <= 0)
                {
                    UserDataAccessor.currentUser.shopPurchaseInfo.Remove(info);
                    break;
                }
                premium = true;
            }
        }
        if (premium)
        {
            if (!btnBuffPremium.gameObject.activeSelf)
            {
                btnBuffPremium.gameObject.SetActive(true);
            }
        }
        else
        {
            if (btnBuffPremium.gameObject.activeSelf)
            {
                btnBuffPremium.gameObject.SetActive(false);
            }
        }
        // Refreshes the time text of the open shop buff panel on each call, so it counts down
        // while shown. VIP has no end time, and an unknown index changes nothing.
        if (buffIndex != -1)
        {
            switch (buffIndex)
            {
                case 1:
                    // Repeats the premium expiry scan. An expired record is removed here too, and
                    // the time text then keeps its last value until the panel hides.
                    for (int i = 0; i < UserDataAccessor.currentUser.shopPurchaseInfo.Count; i++)
                    {
                        ShopPurchaseInfo shopInfo = UserDataAccessor.currentUser.shopPurchaseInfo[i];
                        if (shopInfo.dbnumValue == premiumData.num)
                        {
                            System.DateTime startTime = new System.DateTime((long)shopInfo.recentBuyTimeValue);
                            startTime = startTime.AddSeconds(premiumData.coolTime);
                            System.TimeSpan timeSpan = TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), startTime);
                            if (timeSpan.TotalSeconds <= 0)
                            {
                                UserDataAccessor.currentUser.shopPurchaseInfo.Remove(shopInfo);
                                break;
                            }
                            textShopBuffTime.text = string.Format(TextManager.Instance.GetText("Ares_169"),
                                    string.Format("({0:00}d:{1:00}h:{2:00}m)", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes));
                        }
                    }
                    break;
                case 2:
                    break;
                case 3:
                    {
                        // The end time is the auto tap start, read as ticks, plus its total time
                        // in seconds. The text shows what is left with two digits each, so 1 day 5
                        // hours 30 minutes gives "(01d:05h:30m)".
                        System.DateTime startTime = new System.DateTime((long)UserDataAccessor.currentUser.autoBufStartTimeValue);
                        startTime = startTime.AddSeconds((long)UserDataAccessor.currentUser.autoBuftotalTimeValue);
                        System.TimeSpan timeSpan = TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), startTime);
                        textShopBuffTime.text = string.Format(TextManager.Instance.GetText("Ares_169"),
                                string.Format("({0:00}d:{1:00}h:{2:00}m)", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes));
                    }
                    break;
                case 4:
                    {
                        SHOP_DATA shopData = DataManager.Instance.GetShopData("G_Buff");
                        // The gold buff end is built the same way from its own start ticks and
                        // total seconds.
                        System.DateTime startTime = new System.DateTime((long)UserDataAccessor.currentUser.goldBufStartTimeValue);
                        startTime = startTime.AddSeconds((long)UserDataAccessor.currentUser.goldBufTotalTimeValue);
                        System.TimeSpan timeSpan = TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), startTime);
                        textShopBuffTime.text = string.Format(TextManager.Instance.GetText("Ares_169"),
                                string.Format("({0:00}d:{1:00}h:{2:00}m)", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes));
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Attaches the buff to each slot whose skill ID matches the buff's skill; the loop does not
    /// stop at the first match. Each such slot replaces any earlier buff data, is shown at full
    /// alpha, and is moved last among its siblings, which puts it at the end of its parent's draw
    /// and layout order.
    /// </summary>
    public void AddedBuf(BattleManager.BuffData buffData)
    {
        Debug.Log("addedBuf" + buffData.skillDBnum);
        SKILL_DATA skilldata = DataManager.Instance.GetSkillData(buffData.skillDBnum);
        for (int i = 0; i < bufList.Count; i++)
        {
            Debug.Log(bufList[i].skillID + "==" + skilldata.skillID);
            if (bufList[i].skillID == skilldata.skillID)
            {
                bufList[i].bufData = buffData;
                if (!bufList[i].image.gameObject.activeSelf)
                {
                    bufList[i].image.gameObject.SetActive(true);
                }
                bufList[i].image.color = new Color(1, 1, 1, 1);
                bufList[i].image.transform.SetAsLastSibling();
            }
        }
    }

    public void OnBtnBuffToastClose() {
        nodeBuffToast.gameObject.SetActive(false);
    }

    public void UpdateUI()
    {
        UpdateBuff();
        // Magi and gold are compared with the values last drawn, so an unchanged value is not
        // formatted again.
        if (magi != UserDataAccessor.currentUser.magi)
        {
            textMagi.text = TextSupport.ToFormatString(UserDataAccessor.currentUser.magi);
            magi = UserDataAccessor.currentUser.magi;
        }
        if (gold != UserDataAccessor.currentUser.gold)
        {
            textGold.text = TextSupport.ToFormatString(UserDataAccessor.currentUser.gold);
            gold = UserDataAccessor.currentUser.gold;
        }

        // Cash uses comma formatting and is rewritten on every call, unlike the other values.
        textCash.text = TextSupport.ToCommaString(UserDataAccessor.currentUser.cashValue);
        // Battle stats are left untouched while there is no player data, keeping whatever was
        // drawn last.
        if (BattleManager.Instance.playerData != null)
        {
            if (tap != BattleManager.Instance.playerData.tap)
            {
                textTabAttack.text = TextSupport.ToFormatString(BattleManager.Instance.playerData.tap);
                tap = BattleManager.Instance.playerData.tap;
            }
            if (ac != BattleManager.Instance.playerData.ac)
            {
                textAC.text = TextSupport.ToFormatString(BattleManager.Instance.playerData.ac);
                ac = BattleManager.Instance.playerData.ac;
            }
            if (mr != BattleManager.Instance.playerData.mr)
            {
                textMR.text = TextSupport.ToFormatString(BattleManager.Instance.playerData.mr);
                mr = BattleManager.Instance.playerData.mr;
            }
        }
    }

    public void OnBtnExplainTap()
    {
        textExplain.text = TextManager.Instance.GetText("Ares_125");
        // The explanation is placed 50 local units above the stat text's local position.
        nodeToast.transform.localPosition = new Vector3(textTabAttack.transform.localPosition.x,
                                                        textTabAttack.transform.localPosition.y + 50,
                                                        0);
        // Restarts the 2 second timer; a running HideBuffCoroutine goes on.
        if (toastCoroutine != null) StopCoroutine(toastCoroutine);
        toastCoroutine = StartCoroutine(ToastCoroutine());
    }

    public void OnBtnExplainAC()
    {
        textExplain.text = TextManager.Instance.GetText("Ares_128");
        nodeToast.transform.localPosition = new Vector3(textAC.transform.localPosition.x,
                                                        textAC.transform.localPosition.y + 50,
                                                        0);
        if (toastCoroutine != null) StopCoroutine(toastCoroutine);
        toastCoroutine = StartCoroutine(ToastCoroutine());
    }

    public void OnBtnExplainMR()
    {
        textExplain.text = TextManager.Instance.GetText("Ares_129");
        nodeToast.transform.localPosition = new Vector3(textMR.transform.localPosition.x,
                                                textMR.transform.localPosition.y + 50,
                                                0);
        if (toastCoroutine != null) StopCoroutine(toastCoroutine);
        toastCoroutine = StartCoroutine(ToastCoroutine());
    }

    /// <summary>
    /// Shows the explanation node for two seconds, then hides it. A handler that stops it early
    /// starts a new one right away, which shows the node again and restarts the timer.
    /// </summary>
    IEnumerator ToastCoroutine()
    {
        nodeToast.gameObject.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        nodeToast.gameObject.SetActive(false);
    }

    public void OnBtnBuffPremium()
    {
        // buffIndex is set first so that UpdateBuff keeps this panel's time current while it is
        // open.
        buffIndex = 1;
        SHOP_DATA data = DataManager.Instance.GetShopData("Premium");
        textShopBuffTitle.text = data.name;
        textShopBuffDescription.text = data.description;
        for (int i = 0; i < UserDataAccessor.currentUser.shopPurchaseInfo.Count; i++)
        {
            ShopPurchaseInfo info = UserDataAccessor.currentUser.shopPurchaseInfo[i];
            // When no unexpired purchase matches, the time text keeps whatever it held before.
            if (info.dbnumValue == data.num)
            {
                System.DateTime startTime = new System.DateTime((long)info.recentBuyTimeValue);
                startTime = startTime.AddSeconds(data.coolTime);
                System.TimeSpan timeSpan = TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), startTime);
                if (timeSpan.TotalSeconds <= 0)
                {
                    UserDataAccessor.currentUser.shopPurchaseInfo.Remove(info);
                    break;
                }
                textShopBuffTime.text = string.Format(TextManager.Instance.GetText("Ares_169"),
                        string.Format("({0:00}d:{1:00}h:{2:00}m)", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes));
            }
        }
        // Each panel button restarts the shared two-second hide; a running ToastCoroutine is not
        // touched.
        if (hideBuffCoroutine != null) StopCoroutine(hideBuffCoroutine);
        hideBuffCoroutine = StartCoroutine(HideBuffCoroutine());
    }

    public void OnBtnBuffVIP()
    {
        buffIndex = 2;
        textShopBuffTitle.text = TextManager.Instance.GetText("Ares_170");
        textShopBuffDescription.text = TextManager.Instance.GetText("Ares_171");
        // VIP has no end time, so the time text is cleared rather than left from another panel.
        textShopBuffTime.text = string.Empty;
        if (hideBuffCoroutine != null) StopCoroutine(hideBuffCoroutine);
        hideBuffCoroutine = StartCoroutine(HideBuffCoroutine());
    }

    public void OnBtnBuffTap()
    {
        buffIndex = 3;
        SHOP_DATA data = DataManager.Instance.GetShopData("AutoTap_Buff");
        // The end time is the auto tap start, read as ticks, plus its total time in seconds, the
        // same values that UpdateBuff uses for index 3.
        System.DateTime startTime = new System.DateTime((long)UserDataAccessor.currentUser.autoBufStartTimeValue);
        startTime = startTime.AddSeconds((long)UserDataAccessor.currentUser.autoBuftotalTimeValue);
        System.TimeSpan timeSpan = TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), startTime);
        textShopBuffTitle.text = data.name;
        textShopBuffDescription.text = data.description;
        textShopBuffTime.text = string.Format(TextManager.Instance.GetText("Ares_169"),
                        string.Format("({0:00}d:{1:00}h:{2:00}m)", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes));
        if (hideBuffCoroutine != null) StopCoroutine(hideBuffCoroutine);
        hideBuffCoroutine = StartCoroutine(HideBuffCoroutine());
    }

    public void OnBtnBuffGold()
    {
        buffIndex = 4;
        SHOP_DATA data = DataManager.Instance.GetShopData("G_Buff");
        System.DateTime startTime = new System.DateTime((long)UserDataAccessor.currentUser.goldBufStartTimeValue);
        startTime = startTime.AddSeconds((long)UserDataAccessor.currentUser.goldBufTotalTimeValue);
        System.TimeSpan timeSpan = TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), startTime);
        textShopBuffTitle.text = data.name;
        textShopBuffDescription.text = data.description;
        textShopBuffTime.text = string.Format(TextManager.Instance.GetText("Ares_169"),
                        string.Format("({0:00}d:{1:00}h:{2:00}m)", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes));
        if (hideBuffCoroutine != null) StopCoroutine(hideBuffCoroutine);
        hideBuffCoroutine = StartCoroutine(HideBuffCoroutine());
    }

    /// <summary>
    /// Shows the shop buff panel for two seconds, then hides it and clears buffIndex, so UpdateBuff
    /// stops rewriting the panel's time.
    /// </summary>
    IEnumerator HideBuffCoroutine()
    {
        nodeBuffExplain.gameObject.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        nodeBuffExplain.gameObject.SetActive(false);
        buffIndex = -1;
    }
}
