/*
 * Drives the raid screen: radar level and experience, the daily raid counter and reset countdown,
 * the time since the current raid search began, and the boss slots in findList, talking to the
 * server through GameSparks log events. Initialize rebuilds every label from
 * UserDataAccessor.currentUser.radarInfo, and each successful server response replaces radarInfo
 * and then calls Initialize again. Update runs every frame. It refreshes the timers and calls
 * RaidUpdateRequest once the configured wait for any empty slot has passed. Picking a slot stores
 * raidIndex, which OnBtnChallenge hands to BattleManager.StartRaid.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using System;
using GameSparks.Api.Requests;
using GameSparks.Core;

public class RaidUI : MonoBehaviour
{
    /// <summary>
    /// Initialize indexes this array with radarInfo.raidBoss positions, so it needs at least as
    /// many entries as raidBoss has.
    /// </summary>
    public RaidUIBossItem[] findList = new RaidUIBossItem[5];
   
    public Text textRadarLevel;
    public Text textRadarLevelStr;
    public GageUI radarExpGage;
    public Text textDescription1;
    public Text textDescription2;

    public Text textRaidStart;
    public Text textRaidStartTime;
    public Text textRaidCharge;

    public Text textFindBoss;

    public Button btnRaidStart;
    public Button btnChallenge;

    public GameObject nodeStoneManage;

    public Text textStoneManage;
    public Text textStoneCount;

    public StoneManagementUI stoneManagementUI;

    public SkeletonAnimation animRaidStart;

    public Text textChallenge;

    /// <summary>
    /// True while the stone management panel is open, so OnBtnClose closes that panel before the
    /// screen itself.
    /// </summary>
    bool managemode = false;

    /// <summary>
    /// -1 means no slot is selected, and OnBtnChallenge then starts nothing.
    /// </summary>
    int raidIndex = -1;

    /// <summary>
    /// Guards RaidUpdateRequest so the per-frame Update check sends at most one request at a time.
    /// After an error it stays set until the screen is opened again.
    /// </summary>
    bool request = false;

    private void Awake()
    {
        animRaidStart.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        request = false;
    }

    public void Initialize()
    {
        // Only the flag is reset here; the stone management panel object is not hidden by this
        // method.
        managemode = false;
        textStoneManage.text = MonoSingleton<TextManager>.Instance.GetText("Ares_38");

        textFindBoss.text = MonoSingleton<TextManager>.Instance.GetText("Ares_37");
        textRadarLevelStr.text = MonoSingleton<TextManager>.Instance.GetText("Ares_33");
        
        // Clears the selection on every rebuild, so the player must pick a slot again after any
        // server refresh.
        raidIndex = -1;
        RadarInfo radarInfo = UserDataAccessor.currentUser.radarInfo;
        RADAR_DATA radarData = MonoSingleton<DataManager>.Instance.GetRadarData(radarInfo.radarLevel);

        this.textRadarLevel.text = radarInfo.radarLevel.ToString();
        
        // The float cast makes the division fractional. For example, radarExp 30 of 120 gives 0.25
        // and the label "25%".
        float ratio = (float)radarInfo.radarExp / radarData.exp;
        this.radarExpGage.SetGageValue(ratio, (int)(ratio * 100) + "%");

        this.textDescription1.text = MonoSingleton<TextManager>.Instance.GetText("Ares_34");
        this.textDescription2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_35");
        this.textChallenge.text = MonoSingleton<TextManager>.Instance.GetText("Ares_6");

        // Script values come back as strings and are parsed as float and then truncated, so "5"
        // and "5.0" both give 5.
        int dayRaidMax = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("DayRaidNum"));

        // The daily limit is reached, so paid resets remaining and their price are shown instead.
        // For example, DayRaidReset 3 with resetCount 1 shows "2/3".
        if (dayRaidMax <= radarInfo.raidCount)
        {
            int dayRaidResetMax = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("DayRaidReset"));
            this.textRaidStart.text = MonoSingleton<TextManager>.Instance.GetText("Ares_39") + (dayRaidResetMax - radarInfo.resetCount) + "/" + dayRaidResetMax + "\n";
            this.textRaidCharge.text = MonoSingleton<DataManager>.Instance.GetGameScriptData("DayRaidNumPrice");
            this.textRaidCharge.gameObject.SetActive(true);
        }
        else
        {
            this.btnRaidStart.interactable = true;
            this.textRaidCharge.gameObject.SetActive(false);
            // For example, DayRaidNum 5 with raidCount 2 shows "3/5".
            this.textRaidStart.text = MonoSingleton<TextManager>.Instance.GetText("Ares_36") + " " + (dayRaidMax - radarInfo.raidCount) + "/" + dayRaidMax;

            // raidStartTime holds DateTime ticks, and 0 means no search has been started.
            if (radarInfo.raidStartTime > 0)
            {
                TimeSpan timeSpan = TimeSupport.GetTimeSpan(new DateTime(radarInfo.raidStartTime), TimeManager.Instance.GetTime());

                // TimeSpan.Hours is only the hours part (0–23), so whole days are not shown in the
                // timer.
                this.textRaidStartTime.text = MonoSingleton<TextManager>.Instance.GetText("Ares_32") + string.Format("({0:00}h:{1:00}m:{2:00}s)", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);

                int findCount = 0;
                for(int i = 0; i < radarInfo.raidBoss.Length; i++)
                {
                    if(radarInfo.raidBoss[i] != -1)
                    {
                        findCount++;
                    }
                }

                // When every slot holds a boss, nothing is left to wait for, so the timer text is
                // blanked.
                if(radarInfo.raidBoss.Length == findCount)
                {
                    this.textRaidStartTime.text = string.Empty;
                }
            }
            else
            {
                this.textRaidStartTime.text = string.Empty;
            }
        }

        for (int i = 0; i < radarInfo.raidBoss.Length; i++)
        {
            // Each slot receives its boss number (-1 for empty), its position and
            // OnRaidBossSelected as its click callback.
            this.findList[i].Initialize(radarInfo.raidBoss[i], i, OnRaidBossSelected);
        }

        // Only stones counted by GetStoneCount are compared with the capacity here.
        this.textStoneCount.text = GetStoneCount() + "/" + radarInfo.stoneInventoryCapacity;
    }
    
    /// <summary>
    /// Counts stoneInventory entries whose slotIndex is -1. OnBtnChallenge refuses to start a raid
    /// once this count reaches stoneInventoryCapacity.
    /// </summary>
    public int GetStoneCount()
    {
        RadarInfo radarInfo = UserDataAccessor.currentUser.radarInfo;

        int stoneCount = 0;
        for (int i = 0; i < radarInfo.stoneInventory.Count; i++)
        {
            if (radarInfo.stoneInventory[i].slotIndex == -1)
            {
                stoneCount++;
            }
        }

        return stoneCount;
    }

    void Update()
    {
        DateTime nowTime = TimeManager.Instance.GetTime();

        RadarInfo radarInfo = UserDataAccessor.currentUser.radarInfo;

        // With raidStartTime 0 this is tick zero, but the span is only read inside the
        // raidStartTime > 0 branch below.
        DateTime raidTime = new DateTime(radarInfo.raidStartTime);
        TimeSpan timeSpan = TimeSupport.GetTimeSpan(raidTime, nowTime);

        // Repeats the timer logic from Initialize every frame so the displayed elapsed time keeps
        // counting.
        if (radarInfo.raidStartTime > 0)
        {
            TimeSpan elapsed = TimeSupport.GetTimeSpan(new DateTime(radarInfo.raidStartTime), TimeManager.Instance.GetTime());

            this.textRaidStartTime.text = MonoSingleton<TextManager>.Instance.GetText("Ares_32") + string.Format("({0:00}h:{1:00}m:{2:00}s)", elapsed.Hours, elapsed.Minutes, elapsed.Seconds);

            int findCount = 0;
            for(int i = 0; i < radarInfo.raidBoss.Length; i++)
            {
                if(radarInfo.raidBoss[i] != -1)
                {
                    findCount++;
                }
            }

            if(radarInfo.raidBoss.Length == findCount)
            {
                this.textRaidStartTime.text = string.Empty;
            }
        }
        else
        {
            this.textRaidStartTime.text = string.Empty;
        }

        // For each empty slot i the wait is RaidBossTime(i+1) seconds. For example, with
        // RaidBossTime1 at 600 and 610 seconds elapsed, slot 0 is due and a refresh is requested.
        if (radarInfo.raidStartTime > 0)
        {
            bool bossDue = false;
            for(int i = 0; i < radarInfo.raidBoss.Length; i++)
            {
                if(radarInfo.raidBoss[i] != -1)
                {
                    continue;
                }

                int raidBossTime = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RaidBossTime" + (i + 1)));

                if (timeSpan.TotalSeconds >= raidBossTime)
                {
                    bossDue = true;
                }
            }

            if(bossDue)
            {
                 // This is called every frame while a slot is due; the request flag lets only one
                 // call through until a reply succeeds.
                 RaidUpdateRequest();
            }
        }

        int dayRaidMax = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("DayRaidNum"));

        // At the daily limit, the label also counts down to midnight at the start of the day after
        // raidCountResetTime.
        if (dayRaidMax <= radarInfo.raidCount)
        {
            DateTime next = new DateTime(UserDataAccessor.currentUser.radarInfo.raidCountResetTime);
            next = next.AddDays(1);
            // Truncating to midnight after adding a day means a reset time of 14:30 on one day
            // targets 00:00 of the next day.
            next = new DateTime(next.Year, next.Month, next.Day, 0, 0, 0);

            DateTime now = TimeManager.Instance.GetTime();

            TimeSpan nextTimeSpan = TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), next);

            int dayRaidResetMax = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("DayRaidReset"));
            // As with the elapsed timer, only the hours, minutes and seconds parts are printed, so
            // days are dropped.
            this.textRaidStart.text = MonoSingleton<TextManager>.Instance.GetText("Ares_39") + " " + (dayRaidResetMax - radarInfo.resetCount) + "/" + dayRaidResetMax + "\n" + string.Format("{0:00}h:{1:00}m:{2:00}s", nextTimeSpan.Hours, nextTimeSpan.Minutes, nextTimeSpan.Seconds);
        }
    }

    /// <summary>
    /// Sends the "raid_update_list" event and, on success, replaces radarInfo with the server copy
    /// and rebuilds the screen. It never shows the loading indicator itself, but hides it when the
    /// reply arrives.
    /// </summary>
    public void RaidUpdateRequest()
    {
        if (this.request)
        {
            return;
        }
        this.request = true;

        new LogEventRequest()
                      .SetEventKey("raid_update_list")
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    // Clearing the flag first lets Update send another request on a later frame if
                    // the new data still has a due slot.
                    request = false;

                    string json = response.ScriptData.JSON;
                    ResponseRaidFind data = JsonUtility.FromJson<ResponseRaidFind>(json);

                    UserDataAccessor.currentUser.radarInfo = data.radarInfo;
                    // LoadTime is called on the new radarInfo before Initialize reads it.
                    UserDataAccessor.currentUser.radarInfo.LoadTime();

                    Initialize();

                    Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                }
                else
                {
                    // The flag stays set on error, so the next frame does not send again; opening
                    // the screen again retries.
                    Debug.Log("Error Saving Player Data...");
                    Debug.Log(response.Errors.GetString("error"));

                    // With a non-empty "error" string, every entry of BaseData, whatever its key,
                    // goes to HandleErrorCode; otherwise the whole error JSON is passed.
                    if (response.Errors.GetString("error") != string.Empty)
                    {
                        foreach (var item in response.Errors.BaseData)
                        {
                            Debug.Log(string.Format("{0} : {1}", item.Key, item.Value));

                            if (item.Key == "error")
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(item.Value.ToString());
                            }
                            else
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(item.Value.ToString());
                            }
                        }
                    }
                    else
                    {
                        MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                    }
                }

                // Runs after both outcomes, so the indicator is hidden whenever a reply arrives.
                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
            });
    }

    /// <summary>
    /// Highlights only the clicked slot and remembers it. Challenge is enabled only when that slot
    /// holds a boss that is not yet cleared.
    /// </summary>
    public void OnRaidBossSelected(int index)
    {
        for(int i = 0; i < this.findList.Length; i++)
        {
            if (index == i)
            {
                this.findList[i].SetSelected(true);

                this.raidIndex = i;
            }
            else
            {
                this.findList[i].SetSelected(false);
            }
        }

        RadarInfo radarInfo = UserDataAccessor.currentUser.radarInfo;
        if (radarInfo.raidBoss[index] != -1 && radarInfo.raidClear[index] == false)
        {
            this.btnChallenge.interactable = true;
        }
        else
        {
            this.btnChallenge.interactable = false;
        }
    }

    public void OnBtnChallenge()
    {
        RadarInfo radarInfo = UserDataAccessor.currentUser.radarInfo;

        int dayRaidMax = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("DayRaidNum"));

        // The stone check comes first. For example, with capacity 10 and 10 counted stones the
        // toast is shown and no raid starts, even with a slot selected.
        if (radarInfo.stoneInventoryCapacity <= GetStoneCount())
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_55"), 2f);
        }
        else if (this.raidIndex != -1)
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_40"), 5f);
            MonoSingleton<BattleManager>.Instance.StartRaid(this.raidIndex);
            // The raid screen hides itself once the battle is started.
            base.gameObject.SetActive(false);
        }
    }


    public void OnBtnManageStone()
    {
        // The panel is filled before it is shown, so it opens with current data.
        this.stoneManagementUI.Initialize();

        this.stoneManagementUI.gameObject.SetActive(true);

        this.managemode = true;
    }


    /// <summary>
    /// The first press leaves stone management, and a press outside that mode closes the raid
    /// screen.
    /// </summary>
    public void OnBtnClose()
    {
        if (this.managemode)
        {
            this.managemode = false;
            this.stoneManagementUI.gameObject.SetActive(false);
        }
        else
        {
            base.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Under the daily limit a free search is sent. At the limit, a paid reset is sent only while
    /// resets remain and the cash, truncated to int, covers DayRaidNumPrice; with no resets left,
    /// nothing happens.
    /// </summary>
    public void OnBtnRaidStart()
    {
        RadarInfo radarInfo = UserDataAccessor.currentUser.radarInfo;

        int dayRaidMax = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("DayRaidNum"));

        if (dayRaidMax <= radarInfo.raidCount)
        {
            int dayRaidResetPrice = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("DayRaidNumPrice"));

            int dayRaidResetMax = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("DayRaidReset"));
            if (radarInfo.resetCount >= dayRaidResetMax)
            {
                //Day Max
            }
            else if ((int)UserDataAccessor.currentUser.cashValue >= dayRaidResetPrice)
            {
                RaidStartRequest(true);
            }
            else
            {
                MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_89"), 2f);
            }
        }
        else
        {
            RaidStartRequest(false);
        }
    }

    /// <summary>
    /// Shows the indicator and sends "raid_find". The reset argument is not sent with the event; it
    /// only decides whether the slots are redrawn and the start animation plays before the shared
    /// update.
    /// </summary>
    public void RaidStartRequest(bool reset)
    {
        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);

        new LogEventRequest()
              .SetEventKey("raid_find")
                      .Send((response) =>
                      {
                          if (!response.HasErrors)
                          {
                              string json = response.ScriptData.JSON;
                              ResponseRaidFind data = JsonUtility.FromJson<ResponseRaidFind>(json);

                              if (reset)
                              {
                                  // Both branches store the returned cash and radarInfo, so a paid
                                  // reset also reflects the deducted balance.
                                  UserDataAccessor.currentUser.cashValue = data.cash;
                                  UserDataAccessor.currentUser.radarInfo = data.radarInfo;
                                  UserDataAccessor.currentUser.radarInfo.LoadTime();
                              }
                              else
                              {
                                  UserDataAccessor.currentUser.cashValue = data.cash;
                                  UserDataAccessor.currentUser.radarInfo = data.radarInfo;
                                  UserDataAccessor.currentUser.radarInfo.LoadTime();

                                  RadarInfo radarInfo = UserDataAccessor.currentUser.radarInfo;
                                  for (int i = 0; i < radarInfo.raidBoss.Length; i++)
                                  {
                                      // The slots are rebuilt here and again by the Initialize
                                      // call below.
                                      this.findList[i].Initialize(radarInfo.raidBoss[i], i, OnRaidBossSelected);
                                  }

                                  this.animRaidStart.gameObject.SetActive(true);
                                  // Plays the "animation" clip on track 0 once, without looping.
                                  this.animRaidStart.state.SetAnimation(0, "animation", false);
                              }

                              // Server time is set before Initialize so the elapsed timers use the
                              // server clock.
                              TimeManager.Instance.SetTime(TimeSupport.ConvertJSTimeToUnity(data.time));
                              Initialize();

                              Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);

                              MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                          }
                          else
                          {
                              Debug.Log("Error Saving Player Data...");
                              Debug.Log(response.Errors.GetString("error"));

                              if (response.Errors.GetString("error") != string.Empty)
                              {
                                  foreach (var item in response.Errors.BaseData)
                                  {
                                      Debug.Log(string.Format("{0} : {1}", item.Key, item.Value));

                                      if (item.Key == "error")
                                      {
                                          MonoSingleton<RequestManager>.Instance.HandleErrorCode(item.Value.ToString());
                                      }
                                      else
                                      {
                                          MonoSingleton<RequestManager>.Instance.HandleErrorCode(item.Value.ToString());
                                      }
                                  }
                              }
                              else
                              {
                                  MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                              }
                          }


                          // Runs after both outcomes, so the indicator is hidden whenever a reply
                          // arrives.
                          MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                      });
    }

}
