/*
 * Runs the battle loop. Update drives a state machine that waits for an enemy and spawns it from
 * stage or special-mode tables, then ticks characters, taps, buffs and crowd control, and works
 * out damage on both sides. Wave clears, deaths and mode clears are sent to the server as
 * GameSparks log events, and the replies rewrite the shared user data before the state returns to
 * waiting. The three selected*Index fields pick raid, forgotten-dungeon or bif-slave mode, with -1
 * meaning normal stage play. The nested PlayerData and EnemyData hold the HP, defences, buff lists
 * and CC lists that the damage formulas read.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Requests;
using System;
using GameSparks.Core;
using GameSparks.Api.Responses;


/// <summary>
/// A MonoSingleton, so other code reaches it as MonoSingleton&lt;BattleManager&gt;.Instance. This
/// class also uses that route for itself inside server callbacks and inside the nested data
/// classes.
/// </summary>
public class BattleManager : MonoSingleton<BattleManager> {

    /// <summary>
    /// One model per squad slot, indexed like UserDataAccessor.currentUser.squad.
    /// InitializeCharacter writes slot i from squad[i], so the squad array must not be longer than
    /// these 12 entries. A model whose ID is 0 marks an empty, inactive slot, and the combat loop
    /// skips it.
    /// </summary>
    public CharacterModel[] characterList = new CharacterModel[12];
    /// <summary>
    /// The pooled model of the enemy on screen. It is null between waves: Reset returns it to
    /// ObjectPoolManager, NextWave hides it, and GetEnemy draws the next one when the wait ends.
    /// </summary>
    public EnemyModel enemy;
    
    public BattleUI _battleUI;
    
    /// <summary>
    /// Selects the branch of Update's switch. Server calls set Wait while a reply is pending, and
    /// nothing advances until the callback moves the state on. States the switch does not handle,
    /// such as Wait, Story, Tutorial, ServerCheck or RaidEnd, freeze combat until some call sets
    /// another state.
    /// </summary>
    public BattleState state;

    /// <summary>
    /// Seconds UpdateWaitEnemy waits before spawning the next enemy. Different paths set it: 1
    /// after a normal wave, a story or a Reset, 3 after a mode clear, 3.5 after a mode loss, 5
    /// after a death, 6.6 when a new stage starts and 0.5 after mode selection.
    /// </summary>
    private float enemyWaitTime = 1;
    /// <summary>
    /// Seconds counted so far toward enemyWaitTime. It is zeroed when an enemy spawns and by Reset.
    /// </summary>
    private float enemyWait;
    /// <summary>
    /// Seconds left on a skill cast, loaded from the SkillCasting script value. While it is above
    /// zero, Update skips UpdateEnemy and UpdateCharacter, so both sides freeze. When it runs out,
    /// the enemy is set back to Idle.
    /// </summary>
    private float castingTime;
    /// <summary>
    /// Skill table number drawn by EnemyAttack when an enemy skill roll succeeds. EnemySkill reads
    /// this field, not its own argument, to find the skill it casts.
    /// </summary>
    private int enemySkillDBNum;

    /// <summary>
    /// Battle root object. It is hidden just before the title scene starts loading.
    /// </summary>
    public GameObject nodeBattle;
    /// <summary>
    /// Single shared instance that is reused across waves. Initialize and Refresh reset its numbers
    /// in place and never clear the buff or CC lists; entries leave those lists only when Update
    /// finds them expired.
    /// </summary>
    public PlayerData playerData = new PlayerData();
    /// <summary>
    /// Shared like playerData. Each Initialize variant overwrites the stats for the new enemy but
    /// keeps the buff and CC lists, which only Update empties as entries expire.
    /// </summary>
    public EnemyData enemyData = new EnemyData();

    /// <summary>
    /// Scratch value rewritten by every PlayerAttack: the bonus or malus that Attack buffs give the
    /// hitting character, in the same units as its AD or MD.
    /// </summary>
    public double tempBI;

    /// <summary>
    /// Index into the user's raid boss list while a raid runs, -1 otherwise. IsBossRaid tests it,
    /// and Reset, StartRaid and the raid_clear reply write it. ObscuredInt comes from the
    /// anti-cheat library and is compared and cast like an int.
    /// </summary>
    public ObscuredInt selectedRaidIndex = -1;
    /// <summary>
    /// Bif boss index while a bif-slave fight runs, -1 otherwise. It is written by StartBifSlave,
    /// Reset and the bif_slave_clear reply.
    /// </summary>
    public ObscuredInt selectedBifSlaveIndex = -1;
    /// <summary>
    /// Forgotten-dungeon floor while a dungeon fight runs, -1 otherwise. It is sent as clearFloor
    /// when the boss dies and passed to the result UI.
    /// </summary>
    public ObscuredInt selectedForgottenDungeonIndex = -1;

    public Setting setting = new Setting();

    /// <summary>
    /// Frame time stored until it reaches 0.01 s. Update then spends the whole sum as one step.
    /// </summary>
    private float timer;

    /// <summary>
    /// Set by CheckPurchaseBuff while the purchased auto-buff period lasts. While it is true,
    /// UpdateCharacter taps on its own.
    /// </summary>
    public bool autoBuff;
    /// <summary>
    /// Counts down to the next auto-buff tap and is reloaded to 1 / AutoTouch seconds.
    /// </summary>
    public float autoBuffTimer;

    /// <summary>
    /// While true, Update does nothing and GoToTitleCoroutine holds the scene change.
    /// </summary>
    public bool waitServer;

    /// <summary>
    /// Character id credited with a Spirit-skill kill by ApplyCharacterSkill. NextWave sends it as
    /// killcharacterid and sets it back to 0 once the reply's character record has been merged.
    /// </summary>
    private uint killCharacterID;
    

    public class Setting
    {
        public int stageIndex;
        public int currentWave;
    }
    
	/// <summary>
	/// Only starts the coroutine and leaves the real setup to it.
	/// </summary>
	public override void Awake()
	{
        StartCoroutine(InitializeCoroutine());
        
    }

    /// <summary>
    /// yield return null resumes on a later frame, so every scene object has run Awake before
    /// Initialize reaches the other singletons and _battleUI.
    /// </summary>
    IEnumerator InitializeCoroutine()
    {
        yield return null;
        Initialize();
    }

    /// <summary>
    /// Unity calls this with true on pause and false on resume. The squad slot is saved in both
    /// cases.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        Singleton<GameConfigManager>.Instance.SaveCharacterSlot();
    }
	
	
    public void ChangeScene()
    {
        
    }

    public void GoToTitle()
    {
        StartCoroutine(GoToTitleCoroutine());
    }

    /// <summary>
    /// Shows the loading node and then waits frame by frame while the server flag is set and while
    /// a request holds the state at Wait, so the scene does not change while a reply is
    /// outstanding. Only then does it hide the battle node and start loading the title scene
    /// asynchronously.
    /// </summary>
    IEnumerator GoToTitleCoroutine()
    {
        _battleUI._nodeLoading.gameObject.SetActive(true);
        while (waitServer)
        {
            yield return null;
        }

        while (state == BattleState.Wait)
            yield return null;

        nodeBattle.gameObject.SetActive(false);
        SceneManager.LoadSceneAsync("TitleSceneGameSpark");
    }

    /// <summary>
    /// Order matters here. Purchasing and requests are set up first, then user data is loaded,
    /// before the config, the cheat checks and the gold-box math read it. goldBoxTime is reset to
    /// now, so CheckTime counts a fresh interval from this launch. The offline gold boxes are made
    /// once for each instance.
    /// </summary>
    public void Initialize()
    {
        GLink.sharedInstance().setShowWidgetWhenUnloadSDK(false);

        MonoSingleton<PurchaseManager>.Instance.InitializePurchasing();
        MonoSingleton<RequestManager>.Instance.Initialize();
        Resources.UnloadUnusedAssets();

        UserDataAccessor.currentUser.Load();
        Singleton<GameConfigManager>.Instance.Initialize();

        Singleton<GameConfigManager>.Instance.currentScene = EScene.Battle;

        MonoSingleton<ObjectPoolManager>.Instance.RelaseResource();
        // The online gold-box interval restarts from this launch. The offline boxes below are
        // counted from savedTime instead, so this line does not change their number.
        UserDataAccessor.currentUser.goldBoxTime = TimeManager.Instance.GetTimeToLong();

        CheckCheating();

        // makeConnectionGoldBox is set at the end of MakeGoldBoxNoConnectionTime. Offline boxes
        // are therefore granted at most once for each BattleManager instance, even if Initialize
        // runs again.
        if(!makeConnectionGoldBox)
            MakeGoldBoxNoConnectionTime();

        // Story on the very first entry: stage 1, wave 1, and a max stage still below 1. Raising
        // maxStage to 1 right after keeps the story from playing again on the next launch.
        if (UserDataAccessor.currentUser.currentStageValue == 1 && UserDataAccessor.currentUser.maxStageValue < UserDataAccessor.currentUser.currentStageValue && UserDataAccessor.currentUser.currentWave == 1)
        {
            state = BattleState.Story;
            _battleUI.ShowStory((int)UserDataAccessor.currentUser.currentStageValue);
            UserDataAccessor.currentUser.maxStageValue = UserDataAccessor.currentUser.currentStageValue;
            MonoSingleton<RequestManager>.Instance.ScenerioComplete();

            // Sends the new max stage as a leaderboard score through Unity's Social API. The
            // callback ignores the result.
            Social.ReportScore((int)UserDataAccessor.currentUser.maxStageValue, "YOUR_LEADERBOARD_ID", (bool success) => {
            });
        }
        else
        {
            state = BattleState.WaitEnemy;
        }


        // Config values arrive as strings, and float.Parse throws on anything that is not a
        // number. AutoTap is cut to an int because UpdateCharacter compares it with the integer
        // tapCount.
        script_autoTouch = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AutoTouch"));
        script_spRegen = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SpRegen"));
        script_autoTap = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AutoTap"));
        script_autoTime = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AutoTime"));

        script_atkSp = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AtkSp"));

        _battleUI.Initialize();
        InitializeCharacter();
        // playerData.Initialize sets sp to StartSp. The next line replaces that with the SP saved
        // on the user, so SP survives a restart.
        playerData.Initialize();

        playerData.sp = UserDataAccessor.currentUser.sp;

        // The third gauge shows tap progress while auto tapping is off and the auto time left
        // while it is on. With AutoTap 50 and 20 taps the fill is 20 / 50 = 0.4, and the label is
        // 20 * 100 / 50 = 40, shown as 40%. With AutoTime 10 and 2.5 s left, the label is 25%.
        if (playerData.autoTapTimer <= 0f)
        {
            _battleUI.SetPlayerGage(GetPlayerHpRate(), TextSupport.ToCommaString(playerData.currentHP) + "/" + TextSupport.ToCommaString(playerData.maxHP), playerData.sp / playerData.maxSp, playerData.sp + "/" + playerData.maxSp, playerData.tapCount / float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AutoTap")), playerData.tapCount * 100 / (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AutoTap")) + "%", playerData);
        }
        else
        {
            _battleUI.SetPlayerGage(GetPlayerHpRate(), TextSupport.ToCommaString(playerData.currentHP) + "/" + TextSupport.ToCommaString(playerData.maxHP), playerData.sp / playerData.maxSp, playerData.sp + "/" + playerData.maxSp, playerData.autoTapTimer / float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AutoTime")), (int)(playerData.autoTapTimer / float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AutoTime")) * 100f) + "%", playerData);
        }
    }
    bool makeConnectionGoldBox;
    /// <summary>
    /// Grants gold boxes for time spent offline. diff is the elapsed seconds divided by the
    /// GoldBoxTime interval. ToString("0") rounds it to a whole count, which is then capped at
    /// GoldBoxMax. For 2500 s offline and a 600 s interval, diff is about 4.17 and four boxes are
    /// made; for 1.6 intervals, two.
    /// </summary>
    void MakeGoldBoxNoConnectionTime()
    {
        TimeSpan timeSpan = TimeSupport.GetTimeSpan(new System.DateTime(UserDataAccessor.currentUser.savedTime), new System.DateTime(TimeManager.Instance.GetTimeToLong()));
        double diff = timeSpan.TotalSeconds / (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GoldBoxTime"));
        int cnt = int.Parse(diff.ToString("0"));
        int max = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GoldBoxMax"));

        if(cnt >= max)
        {
            cnt = max;
        }
         
        // For a diff of 0.7, rounding gives 1. This check means no box is made before one full
        // interval has passed.
        if(diff >= 1)
        {
            for (int i = 0; i < cnt; i++)
                _battleUI.MakeGoldBox();
        }
        makeConnectionGoldBox = true;
    }

    /// <summary>
    /// Reports suspiciously large balances and progress as events through PlayfabManager and
    /// changes no data. Each else-if chain sends only its highest tier: cash of 120000 sends
    /// ManyCash1 but not ManyCash2, and a dungeon floor of 60 sends Dungeon50 only.
    /// </summary>
    void CheckCheating()
    {
        if (UserDataAccessor.currentUser.cashValue >= 100000)
        {
            MonoSingleton<PlayfabManager>.Instance.SendEvent("ManyCash1", TextSupport.ToCommaString(UserDataAccessor.currentUser.cashValue));
        }
        else if (UserDataAccessor.currentUser.cashValue >= 50000)
        {
            MonoSingleton<PlayfabManager>.Instance.SendEvent("ManyCash2", TextSupport.ToCommaString(UserDataAccessor.currentUser.cashValue));
        }

        if (UserDataAccessor.currentUser.totalAcquireMagi >= 100000000)
        {
            MonoSingleton<PlayfabManager>.Instance.SendEvent("ManyMagi", UserDataAccessor.currentUser.totalAcquireMagi.ToString());
        }
        if (UserDataAccessor.currentUser.forgottenDungeonInfo.maxFloorValue >= 75)
        {
            MonoSingleton<PlayfabManager>.Instance.SendEvent("Dungeon75", UserDataAccessor.currentUser.forgottenDungeonInfo.maxFloorValue.ToString());
        }
        else if (UserDataAccessor.currentUser.forgottenDungeonInfo.maxFloorValue >= 50)
        {
            MonoSingleton<PlayfabManager>.Instance.SendEvent("Dungeon50", UserDataAccessor.currentUser.forgottenDungeonInfo.maxFloorValue.ToString());
        }
        else if (UserDataAccessor.currentUser.forgottenDungeonInfo.maxFloorValue >= 30)
        {
            MonoSingleton<PlayfabManager>.Instance.SendEvent("Dungeon30", UserDataAccessor.currentUser.forgottenDungeonInfo.maxFloorValue.ToString());
        } 

        if (UserDataAccessor.currentUser.relicPointValue >= 100000)
        {
            MonoSingleton<PlayfabManager>.Instance.SendEvent("RelicPoint100000", UserDataAccessor.currentUser.relicPointValue.ToString());
        }
        else if (UserDataAccessor.currentUser.relicPointValue >= 50000)
        {
            MonoSingleton<PlayfabManager>.Instance.SendEvent("RelicPoint50000", UserDataAccessor.currentUser.relicPointValue.ToString());
        }

        if (UserDataAccessor.currentUser.relicPieceValue >= 10000)
        {
            MonoSingleton<PlayfabManager>.Instance.SendEvent("RelicPiece1", UserDataAccessor.currentUser.relicPieceValue.ToString());
        }
        else if(UserDataAccessor.currentUser.relicPieceValue >= 1000)
        {
            MonoSingleton<PlayfabManager>.Instance.SendEvent("RelicPiece2", UserDataAccessor.currentUser.relicPieceValue.ToString());
        }

        // Stops at the first relic of grade 4 or higher, so at most one RelicGrade4 event goes out
        // per call, carrying that relic's grade.
        for (int i = 0; i < UserDataAccessor.currentUser.relicList.Count; i++)
        {
            RELIC_DATA rd = MonoSingleton<DataManager>.Instance.GetRelicData(UserDataAccessor.currentUser.relicList[i].dbNum);
            if(rd.grade >= 4)
            {
                MonoSingleton<PlayfabManager>.Instance.SendEvent("RelicGrade4", rd.grade.ToString());
                break;
            }
        }

        if (UserDataAccessor.currentUser.maxStageValue >= 400)
        {
            MonoSingleton<PlayfabManager>.Instance.SendEvent("MaxStage400", UserDataAccessor.currentUser.maxStageValue.ToString());
        }

        // The social id is sent as both the event name and its value.
        MonoSingleton<PlayfabManager>.Instance.SendEvent(Singleton<GameConfigManager>.Instance.SOCIAL_ID, Singleton<GameConfigManager>.Instance.SOCIAL_ID);
    }


    /// <summary>
    /// Two checks run before the frame throttle. A version mismatch shows the update popup, and
    /// CouponManager's server-check flag shows the server-check popup. Both park the state at
    /// ServerCheck, which the switch does not handle, so combat stops there.
    /// </summary>
    public void Update()
    {
        if (waitServer)
            return;

        if(!Singleton<GameConfigManager>.Instance.IsAvailableVersion())
        {
            _battleUI.popupUpdate.gameObject.SetActive(true);
            MonoSingleton<BattleManager>.Instance.state = BattleState.ServerCheck;   
        }

        // ServerCheck is not entered again once set, and not while a tutorial runs.
        if (MonoSingleton<CouponManager>.Instance.ServerCheck && state != BattleState.ServerCheck && state != BattleState.Tutorial)
        {
            MonoSingleton<BattleManager>.Instance.state = BattleState.ServerCheck;
            MonoSingleton<BattleManager>.Instance._battleUI.popupServerCheck.gameObject.SetActive(true);
        }

        // On Android the back key maps to Escape. GetKey is true on every frame the key is held,
        // so the popup call repeats for as long as it is pressed.
        if (Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape))
        {
            _battleUI.ShowPopupToMain();
        }

        // Frames shorter than 0.01 s are pooled, and the combined time is then used as one dt.
        // Game logic therefore never steps by less than that amount.
        timer += Time.deltaTime;

        if (timer < 0.01f)
            return;

        float dt = timer;
        timer = 0;

        // Purchase and timer checks run on every step whatever the state, so buffs expire and gold
        // boxes appear even while waiting, in a story or at Wait.
        CheckPurchaseBuff();
        CheckTime();

        switch (state)
        {
            case BattleState.WaitEnemy:
                _battleUI._summaryUI.UpdateUI();
                UpdateWaitEnemy(dt);

                // Same SP regen rule as UpdateCharacter: SpRegen, plus the Priest job-skill value
                // once the squad's Priest grades reach level 1, capped at maxSp. Here it applies
                // whenever a whole second is pending on spRegenTimer.
                if (playerData.spRegenTimer >= 1)
                {
                    playerData.spRegenTimer -= 1;
                    int lv = GetJobSkillLevel( EJob.Priest);
                    float spRegen = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SpRegen"));

                    if (lv >= 1)
                    {
                        JOB_SKILL_DATA jd = MonoSingleton<DataManager>.Instance.GetJobSkillData(EJob.Priest, lv);
                        spRegen += jd.value;
                    }

                    playerData.sp = Mathf.Min(playerData.maxSp, playerData.sp + spRegen);
                    UserDataAccessor.currentUser.sp = playerData.sp;
                }

                break;
            // All four combat states share one path. They differ only in which tables GetEnemy and
            // the damage code read.
            case BattleState.Battle:
            case BattleState.BattleRaid:
            case BattleState.BattleForgottenDungeon:
            case BattleState.BattleBifBoss:
                // A character or enemy skill cast freezes both sides. The UI and the HP and SP
                // gauges below still update.
                if (castingTime > 0)
                {
                    castingTime -= dt;
                    if (castingTime <= 0)
                    {
                        enemy.Idle();
                    }
                }
                else
                {
                    UpdateEnemy(dt);
                    UpdateCharacter(dt);  
                }
                
                _battleUI.UpdateUI(dt);

                // Same gauge rule as in Initialize, refreshed on every combat step.
                if (playerData.autoTapTimer <= 0) 
                {
                    _battleUI.SetPlayerGage(GetPlayerHpRate(), TextSupport.ToCommaString(playerData.currentHP) + "/" + TextSupport.ToCommaString(playerData.maxHP), playerData.sp / playerData.maxSp, playerData.sp + "/" + playerData.maxSp, playerData.tapCount / float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AutoTap")), playerData.tapCount * 100 / (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AutoTap")) + "%", playerData);
                }
                else
                {
                    _battleUI.SetPlayerGage(GetPlayerHpRate(), TextSupport.ToCommaString(playerData.currentHP) + "/" + TextSupport.ToCommaString(playerData.maxHP), playerData.sp / playerData.maxSp, playerData.sp + "/" + playerData.maxSp, playerData.autoTapTimer / float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AutoTime")), (int)(playerData.autoTapTimer / float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AutoTime")) * 100f) + "%", playerData);
                }

                // Player death. The 5 s default applies to normal play. In a special mode the run
                // ends at once with a fail screen and a 3.5 s wait; Reset clears that mode's index
                // and leaves the stage and wave alone. In normal play the server is asked where to
                // send the player back.
                if (playerData.currentHP <= 0)
                {
                    enemyWaitTime = 5;

                    if (IsBossRaid() || IsForgottenDungeon() || IsBifSlave())
                    {
                        _battleUI.ShowScreenChangeFail();
                        Reset();
                        enemyWaitTime = 3.5f;
                    }
                    else
                    {
                        RequestDead();
                    }

                    // Closes the raid character list if it was open when the player fell.
                    if (_battleUI.nodeRaidCharacterList.activeSelf)
                        _battleUI.OnBtnCharacter();
                }
                break;
            case BattleState.None:
                break;
        }
    }
    /// <summary>
    /// Blocks duplicate sends for RequestDead and the non-VIP mode_select call. Both share this one
    /// flag, so a request in flight from either blocks the other.
    /// </summary>
    bool request = false;

    /// <summary>
    /// Sets Wait first, so Update stops, then sends the dead event. Only one can be in flight,
    /// because of the request flag. The reply carries the stage and wave to store; the battle is
    /// then Reset and the screen change runs with a 5 s wait before the next enemy.
    /// </summary>
    public void RequestDead()
    {
        state = BattleState.Wait;
        if (request)
            return;
        request = true;

        LogEventRequest requestLogEvent = new LogEventRequest();
        requestLogEvent.SetEventKey("dead");

        requestLogEvent.Send((response) =>
        {
            if (!response.HasErrors)
            {
                request = false;
                string json = response.ScriptData.JSON;
                ResponseDead rd = JsonUtility.FromJson<ResponseDead>(json);
                UserDataAccessor.currentUser.currentStageValue = rd.currentStage;
                UserDataAccessor.currentUser.currentWave = rd.currentWave;

                Reset();
                _battleUI.ShowScreenChange(true);
                enemyWaitTime = 5;
                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
            }
            else
            {
                request = false;
                Debug.Log("Error Saving Player Data...");
                Debug.Log(response.Errors.GetString("error"));

                // Each entry of the error data, whatever its key, is passed to
                // RequestManager.HandleErrorCode. When the error string is empty, the whole error
                // JSON is passed instead. request was cleared just before, so another dead event
                // can be sent.
                if(response.Errors.GetString("error") != string.Empty)
                {
                    foreach (KeyValuePair<string, object> kvPair in response.Errors.BaseData)
                    {
                        Debug.Log(string.Format("{0} : {1}", kvPair.Key, kvPair.Value));

                        if (kvPair.Key == "error")
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
                        }
                        else
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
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

    public void SetEnemyWaitTime(float time)
    {
        enemyWaitTime = time;
    }

    /// <summary>
    /// Puts the battle back to waiting for an enemy. The mode index cleared follows the raid,
    /// dungeon, bif order of the Is* checks, so only the first one set is cleared. bossRaid true is
    /// what StartRaid and the mode-clear replies pass: it keeps the normal-play wave and carries SP
    /// across the PlayerData reset. false restarts the normal wave at 1 and resets SP to StartSp.
    /// </summary>
    public void Reset(bool bossRaid = false)
    {
        Debug.Log("Reset : " + bossRaid);
        enemyWait = 0;

        if (enemy != null)
        {
            // The model goes back to the pool before the reference is dropped, so the pool can
            // hand it out again.
            MonoSingleton<ObjectPoolManager>.Instance.ReturnEnemy(enemy);
            enemy = null;
        }

        if(IsBossRaid())
        {
            Debug.Log("BossraidReset");
            selectedRaidIndex = -1;
        }
        else if (IsForgottenDungeon())
        {
            selectedForgottenDungeonIndex = -1;
        }
        else if (IsBifSlave())
        {
            selectedBifSlaveIndex = -1;
        }
        else
        {
            Debug.Log("currentReset");
            if (!bossRaid)
                UserDataAccessor.currentUser.currentWave = 1;
        }

        _battleUI.Initialize();

        if (bossRaid)
        {
            enemyWaitTime = 1f;
        }
        else
        {
            enemyWaitTime = 1f;
        }
        // From here UpdateWaitEnemy counts enemyWaitTime from zero, since enemyWait was cleared
        // above.
        state = BattleState.WaitEnemy;

        InitializeCharacter();

        if (bossRaid)
        {
            // SP is kept across Initialize, which would otherwise set it to StartSp.
            float sp = playerData.sp;
            playerData.Initialize();
            playerData.sp = sp;
        }
        else
        {
            playerData.Initialize();
        }
    }


    /// <summary>
    /// Counts up to enemyWaitTime, then draws the enemy for the current stage or the selected mode,
    /// passes it to the UI and enters the matching combat state. Special modes call
    /// playerData.Refresh so max HP is recomputed; normal waves are refreshed in NextWave. A
    /// tutorial step that exists for the user's tutorialIndex overrides the combat state with
    /// Tutorial.
    /// </summary>
    public void UpdateWaitEnemy(float dt)
    {
        enemyWait += dt;
        if (enemyWaitTime <= enemyWait)
        {
            enemy = GetEnemy((int)UserDataAccessor.currentUser.currentStageValue);
            _battleUI.SetEnemy(enemy);
            enemyWait = 0;

            if (IsBossRaid())
            {
                state = BattleState.BattleRaid;
                playerData.Refresh();
            }
            else if (IsForgottenDungeon())
            {
                state = BattleState.BattleForgottenDungeon;
                playerData.Refresh();
            }
            else if (IsBifSlave())
            {
                state = BattleState.BattleBifBoss;
                playerData.Refresh();
            }
            else
            {
                state = BattleState.Battle;
            }

            // UpdateUI(0) draws the new enemy once before any time passes.
            _battleUI.UpdateUI(0);

            if (MonoSingleton<DataManager>.Instance.ExistTutorial(UserDataAccessor.currentUser.tutorialIndex))
            {
                state = BattleState.Tutorial;
                _battleUI.StartTutorial();
            }
        }
    }

    /// <summary>
    /// Handles two timers. A gold box appears when GoldBoxTime seconds have passed since
    /// goldBoxTime and the app has run at least that long since startup; goldBoxTime then moves to
    /// now and the slot is saved. The bif reset is requested when the stored reset time falls on a
    /// different calendar date from now, but not during a bif fight or while a reset request is
    /// pending.
    /// </summary>
    public void CheckTime()
    {
        // 0 means the value was never set, so counting starts from now.
        if (UserDataAccessor.currentUser.goldBoxTime == 0)
        {
            UserDataAccessor.currentUser.goldBoxTime = TimeManager.Instance.GetTimeToLong();
        }


        // DateTime(long) reads the stored value as ticks.
        DateTime dt = new DateTime(UserDataAccessor.currentUser.goldBoxTime);
        dt = dt.AddSeconds((int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GoldBoxTime")));

        // GetTimeSpan(now, deadline) is zero or negative once the deadline has passed. The second
        // test also requires the app to have run one full interval since it started.
        if (TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), dt).TotalSeconds <= 0 && Time.realtimeSinceStartup >= (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GoldBoxTime")))
        {
            UserDataAccessor.currentUser.goldBoxTime = TimeManager.Instance.GetTimeToLong();
            MonoSingleton<PlayfabManager>.Instance.SendEvent("MakeGoldBox", "Stage :" + UserDataAccessor.currentUser.currentStageValue + ":" + UserDataAccessor.currentUser.currentWave);
            Singleton<GameConfigManager>.Instance.SaveCharacterSlot();
            _battleUI.MakeGoldBox();
        }

        // An unset reset time of 0 is set to now, and the comparison starts on a later step.
        if (UserDataAccessor.currentUser.bifInfo.resetTimeValue == 0)
        {
            UserDataAccessor.currentUser.bifInfo.resetTimeValue = TimeManager.Instance.GetTimeToLong();
        }
        else
        {
            dt = new DateTime(UserDataAccessor.currentUser.bifInfo.resetTimeValue);
            if(dt.Date != TimeManager.Instance.GetTime().Date && !IsBifSlave() && !requestBifSlaveReset)
            {
                // The flag is set before sending and cleared first thing in the callback, whatever
                // the outcome, so a failed reset is tried again on a later step.
                requestBifSlaveReset = true;

                LogEventRequest requestLogEvent = new LogEventRequest();
                requestLogEvent.SetEventKey("bif_slave_reset");

                requestLogEvent.Send((response) =>
                {
                    requestBifSlaveReset = false;
                    if (!response.HasErrors)
                    {
                        string json = response.ScriptData.JSON;
                        ResponseBifSlaveReset rd = JsonUtility.FromJson<ResponseBifSlaveReset>(json);

                        // The reply's bif info replaces the user's, and Load and LoadTime run on
                        // it before the bif UI is rebuilt from it.
                        UserDataAccessor.currentUser.bifInfo = rd.bifInfo;
                        UserDataAccessor.currentUser.bifInfo.Load();
                        UserDataAccessor.currentUser.bifInfo.LoadTime();
                        _battleUI.bifAriaUI.Initialize();

                        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                    }
                    else
                    {
                        Debug.Log("Error Saving Player Data...");
                        Debug.Log(response.Errors.GetString("error"));

                        if (response.Errors.GetString("error") != string.Empty)
                        {
                            foreach (KeyValuePair<string, object> kvPair in response.Errors.BaseData)
                            {
                                Debug.Log(string.Format("{0} : {1}", kvPair.Key, kvPair.Value));

                                if (kvPair.Key == "error")
                                {
                                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
                                }
                                else
                                {
                                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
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

    /// <summary>
    /// While true, CheckPurchaseBuff returns at once and RequestUpdatePurchaseInfo sends nothing.
    /// </summary>
    bool requestUpdatePurchaseInfo;
    /// <summary>
    /// While true, CheckTime sends no further bif_slave_reset.
    /// </summary>
    bool requestBifSlaveReset;

    /// <summary>
    /// Decides on each step whether a timed purchase has run out. A purchase has expired when its
    /// buy time plus the shop item's coolTime is no longer in the future. While the 2_Buff purchase
    /// lasts in the battle scene, Time.timeScale is 2; at its expiry it goes back to 1. Any expiry
    /// makes RequestUpdatePurchaseInfo ask the server for the current state.
    /// </summary>
    public void CheckPurchaseBuff()
    {
        if (requestUpdatePurchaseInfo)
            return;

        bool requestReset = false;

        SHOP_DATA autoShopdata = MonoSingleton<DataManager>.Instance.GetShopData("2_Buff");
        SHOP_DATA goldShopdata = MonoSingleton<DataManager>.Instance.GetShopData("Premium");
        for (int i = 0; i < UserDataAccessor.currentUser.shopPurchaseInfo.Count; i++)
        {
            ShopPurchaseInfo spi = UserDataAccessor.currentUser.shopPurchaseInfo[i];

            if (spi.dbnumValue == autoShopdata.num)
            {
                DateTime dt = new DateTime(spi.recentBuyTimeValue);
                dt = dt.AddSeconds(autoShopdata.coolTime);

                if (TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), dt).TotalSeconds <= 0)
                {
                    Time.timeScale = 1;
                    requestReset = true;
                    Debug.Log("=======================================================");
                    // Stops at the first expiry found, since one request refreshes every purchase.
                    break;
                }
                else if (Singleton<GameConfigManager>.Instance.currentScene == EScene.Battle)
                    Time.timeScale = 2;
            }
            else if (spi.dbnumValue == goldShopdata.num)
            {
                DateTime dt = new DateTime(spi.recentBuyTimeValue);
                dt = dt.AddSeconds(goldShopdata.coolTime);

                if (TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), dt).TotalSeconds <= 0)
                {
                    requestReset = true;
                    Debug.Log("=======================================================");
                    break;
                }
            }
        }

        // autoBuff follows the stored start time plus the total seconds. A start time of 0 means
        // no auto-buff window and leaves autoBuff unchanged.
        if (UserDataAccessor.currentUser.autoBufStartTimeValue != 0L)
        {
            DateTime dt = new DateTime(UserDataAccessor.currentUser.autoBufStartTimeValue);
            dt = dt.AddSeconds((double)UserDataAccessor.currentUser.autoBuftotalTimeValue);

            if (TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), dt).TotalSeconds <= 0)
            {
                autoBuff = false;
                requestReset = true;
                Debug.Log("=======================================================" + UserDataAccessor.currentUser.autoBufStartTimeValue);
            }
            else
            {
                autoBuff = true;
            }
        }

        // An expired gold buff only triggers the refresh. DropItem adds the G_Buff rate for as
        // long as goldBufStartTimeValue is not 0.
        if (UserDataAccessor.currentUser.goldBufStartTimeValue != 0L)
        {
            DateTime dt = new DateTime(UserDataAccessor.currentUser.goldBufStartTimeValue);
            dt = dt.AddSeconds((double)UserDataAccessor.currentUser.goldBufTotalTimeValue);

            if (TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), dt).TotalSeconds <= 0)
            {
                Debug.Log("=======================================================" + UserDataAccessor.currentUser.goldBufStartTimeValue);
                requestReset = true;
            }
            else
            {
            }
        }

        if (requestReset)
        {
            RequestUpdatePurchaseInfo();
        }
    }

    /// <summary>
    /// Sends update_purchase_info, one request at a time, and copies the reply into the user: the
    /// purchase list, cash and both buff windows. Start times of 0 stay 0, meaning no buff; the
    /// others go through TimeSupport.ConvertJSTimeToUnity so the DateTime math above can read them.
    /// Afterwards the slot is saved and maxSp recomputed, because the SpUp purchase may have
    /// expired.
    /// </summary>
    public void RequestUpdatePurchaseInfo()
    {
        Debug.Log("RequestUpdatePurchaseInfo");
        if (requestUpdatePurchaseInfo)
            return;
        requestUpdatePurchaseInfo = true;

        LogEventRequest requestLogEvent = new LogEventRequest();
        requestLogEvent.SetEventKey("update_purchase_info");

        requestLogEvent.Send((response) =>
        {
            if (!response.HasErrors)
            {
                requestUpdatePurchaseInfo = false;
                string json = response.ScriptData.JSON;
                ResponseShopBuy rd = JsonUtility.FromJson<ResponseShopBuy>(json);

                UserDataAccessor.currentUser.shopPurchaseInfo = rd.shopPurchaseInfo;
                UserDataAccessor.currentUser.LoadShopPurchaseTime();
                UserDataAccessor.currentUser.cashValue = rd.cash;

                if (rd.autoBufStartTime != 0L)
                {
                    UserDataAccessor.currentUser.autoBufStartTimeValue = TimeSupport.ConvertJSTimeToUnity(rd.autoBufStartTime);
                }
                else
                {
                    UserDataAccessor.currentUser.autoBufStartTimeValue = rd.autoBufStartTime;
                }

                UserDataAccessor.currentUser.autoBuftotalTimeValue = rd.autoBuftotalTime;

                if (rd.goldBufStartTime != 0L)
                {
                    UserDataAccessor.currentUser.goldBufStartTimeValue = TimeSupport.ConvertJSTimeToUnity(rd.goldBufStartTime);
                }
                else
                {
                    UserDataAccessor.currentUser.goldBufStartTimeValue = rd.goldBufStartTime;
                }

                UserDataAccessor.currentUser.goldBufTotalTimeValue = rd.goldBufTotalTime;

                Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);

                MonoSingleton<BattleManager>.Instance.playerData.maxSp = (int)(float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("Sp"))) + MonoSingleton<BattleManager>.Instance.GetPurchaseBuffValue("SpUp");

                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
            }
            else
            {
                requestUpdatePurchaseInfo = false;
                Debug.Log("Error Saving Player Data...");
                Debug.Log(response.Errors.GetString("error"));

                if (response.Errors.GetString("error") != string.Empty)
                {
                    foreach (KeyValuePair<string, object> kvPair in response.Errors.BaseData)
                    {
                        Debug.Log(string.Format("{0} : {1}", kvPair.Key, kvPair.Value));

                        if (kvPair.Key == "error")
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
                        }
                        else
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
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

    /// <summary>
    /// An enemy that is missing or dead ends the wave through NextWave; otherwise the model and its
    /// data tick. Every NextWave branch sets Wait at once, so this is reached only once per kill.
    /// </summary>
    public void UpdateEnemy(float time)
    {
        if (enemy == null || enemy.IsDead())
        {
            NextWave();
        }
        else if (enemy != null && !enemy.IsDead())
        {
            enemy.UpdateBattle(time);
            enemyData.Update(time);
        }
    }

    /// <summary>
    /// Reports the cleared enemy to the server with one event per mode: raid_clear,
    /// forgotten_dungeon_clear, bif_slave_clear or next_wave. Each branch sets Wait first, so
    /// combat stops until the reply. A mode reply applies drops, clears the mode index, calls
    /// Reset(true) and goes to RaidEnd with a 3 s wait. The normal reply advances stage and wave,
    /// merges a kill update, and may start a story, a rebirth or the next enemy.
    /// </summary>
    public void NextWave()
    {
        if (enemy != null)
        {
            enemy.Hide();
            enemy = null;
        }

        bool existStory = false;

        if(IsBossRaid())
        {
            state = BattleState.Wait;
            MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);

            LogEventRequest requestLogEvent = new LogEventRequest();
            requestLogEvent.SetEventKey("raid_clear");
            requestLogEvent.SetEventAttribute("raidIndex", (int)selectedRaidIndex);

            requestLogEvent.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    string json = response.ScriptData.JSON;
                    ResponseRaidClear rd = JsonUtility.FromJson<ResponseRaidClear>(json);
                    UserDataAccessor.currentUser.radarInfo = rd.radarInfo;
                    UserDataAccessor.currentUser.radarInfo.LoadTime();

                    // Each drop plays through its own coroutine on this object, so the drops
                    // animate in parallel.
                    for (int i = 0; i < rd.dropList.Count; i++)
                    {
                        StartCoroutine(_battleUI.DropItem(rd.dropList[i].num, rd.dropList[i].count));
                    }

                    selectedRaidIndex = -1;
                    Reset(true);

                    state = BattleState.RaidEnd;
                    enemyWaitTime = 3;

                    // The raid result screen gets the stone info from the reply.
                    _battleUI.ShowRaidResultUI(rd.stoneInfo);
                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                }
                else
                {
                    Debug.Log("Error Saving Player Data...");
                    Debug.Log(response.Errors.GetString("error"));

                    if (response.Errors.GetString("error") != string.Empty)
                    {
                        foreach (KeyValuePair<string, object> kvPair in response.Errors.BaseData)
                        {
                            Debug.Log(string.Format("{0} : {1}", kvPair.Key, kvPair.Value));

                            if (kvPair.Key == "error")
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
                            }
                            else
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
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
        else if (IsForgottenDungeon())
        {
            state = BattleState.Wait;
            MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);

            Debug.Log("currentFloot : " + selectedForgottenDungeonIndex);

            LogEventRequest requestLogEvent = new LogEventRequest();
            requestLogEvent.SetEventKey("forgotten_dungeon_clear");
            requestLogEvent.SetEventAttribute("clearFloor", (int)selectedForgottenDungeonIndex);

            requestLogEvent.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    string json = response.ScriptData.JSON;
                    ResponseForgottenDungeonClear rd = JsonUtility.FromJson<ResponseForgottenDungeonClear>(json);

                    UserDataAccessor.currentUser.forgottenDungeonInfo = rd.dungeonInfo;

                    UserDataAccessor.currentUser.relicPointValue = rd.relicPoint;
                    UserDataAccessor.currentUser.relicPieceValue = rd.relicPiece;

                    UserDataAccessor.currentUser.forgottenDungeonInfo.Load();
                    UserDataAccessor.currentUser.forgottenDungeonInfo.LoadTime();

                    for (int i = 0; i < rd.dropList.Count; i++)
                    {
                        StartCoroutine(_battleUI.DropItem(rd.dropList[i].num, rd.dropList[i].count));
                    }

                    // The result screen gets the floor and the relic points and pieces gained
                    // before the floor index is cleared below.
                    _battleUI.ShowForgottenDungeonResultUI((int)selectedForgottenDungeonIndex, rd.acquireRelicPoint, rd.acquireRelicPiece);

                    selectedForgottenDungeonIndex = -1;
                    _battleUI.OnBtnCharacter();
                    Reset(true);

                    state = BattleState.RaidEnd;
                    enemyWaitTime = 3;

                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                }
                else
                {
                    Debug.Log("Error Saving Player Data...");
                    Debug.Log(response.Errors.GetString("error"));

                    if (response.Errors.GetString("error") != string.Empty)
                    {
                        foreach (KeyValuePair<string, object> kvPair in response.Errors.BaseData)
                        {
                            Debug.Log(string.Format("{0} : {1}", kvPair.Key, kvPair.Value));

                            if (kvPair.Key == "error")
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
                            }
                            else
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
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

        else if (IsBifSlave())
        {
            state = BattleState.Wait;
            MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);

            Debug.Log("currentFloot : " + selectedForgottenDungeonIndex);

            LogEventRequest requestLogEvent = new LogEventRequest();
            requestLogEvent.SetEventKey("bif_slave_clear");
            requestLogEvent.SetEventAttribute("slave_index", (int)selectedBifSlaveIndex);

            requestLogEvent.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    string json = response.ScriptData.JSON;
                    ResponseBifSlaveClear rd = JsonUtility.FromJson<ResponseBifSlaveClear>(json);

                    UserDataAccessor.currentUser.bifInfo = rd.bifInfo;
                    UserDataAccessor.currentUser.bifInfo.Load();
                    UserDataAccessor.currentUser.bifInfo.LoadTime();

                    for (int i = 0; i < rd.dropList.Count; i++)
                    {
                        StartCoroutine(_battleUI.DropItem(rd.dropList[i].num, rd.dropList[i].count));
                    }

                    for (int i = 0; i < rd.equipList.Count; i++)
                    {
                        StartCoroutine(_battleUI.DropEquipment(rd.equipList[i].num, rd.equipList[i].id));
                    }

                    // The result screen is shown with the slave index before that index is cleared
                    // below.
                    _battleUI.ShowBifResultUI((int)selectedBifSlaveIndex);

                    selectedBifSlaveIndex = -1;
                    _battleUI.OnBtnCharacter();
                    Reset(true);

                    state = BattleState.RaidEnd;
                    enemyWaitTime = 3;

                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                }
                else
                {
                    Debug.Log("Error Saving Player Data...");
                    Debug.Log(response.Errors.GetString("error"));

                    if (response.Errors.GetString("error") != string.Empty)
                    {
                        foreach (KeyValuePair<string, object> kvPair in response.Errors.BaseData)
                        {
                            Debug.Log(string.Format("{0} : {1}", kvPair.Key, kvPair.Value));

                            if (kvPair.Key == "error")
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
                            }
                            else
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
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

        else
        {
            state = BattleState.Wait;
            // Kept to detect a new record after the reply. A story plays and a leaderboard score
            // goes out only when the stage passes this value.
            int prevMaxStage = (int)UserDataAccessor.currentUser.maxStageValue;

            LogEventRequest requestLogEvent = new LogEventRequest();
            requestLogEvent.SetEventKey("next_wave");
            // Sends the current GoldDrop buff sum as a long, the stage, the wave and the
            // Spirit-kill character id, which is 0 when there was none.
            requestLogEvent.SetEventAttribute("goldRate", (long)MonoSingleton<BattleManager>.Instance.playerData.GetGoldRate());
            requestLogEvent.SetEventAttribute("currentStage", (int)UserDataAccessor.currentUser.currentStageValue);
            requestLogEvent.SetEventAttribute("currentWave", UserDataAccessor.currentUser.currentWave);
            requestLogEvent.SetEventAttribute("killcharacterid", (long)killCharacterID);

            requestLogEvent.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    string json = response.ScriptData.JSON;
                    ResponseNextWave rd = JsonUtility.FromJson<ResponseNextWave>(json);
                    UserDataAccessor.currentUser.maxStageValue = rd.maxStage;
                    UserDataAccessor.currentUser.currentStageValue = rd.currentStage;
                    UserDataAccessor.currentUser.currentWave = rd.currentWave;
                    UserDataAccessor.currentUser.modeLevel = rd.modeLevel;
                    UserDataAccessor.currentUser.modeStage = rd.modeStage;
                    UserDataAccessor.currentUser.totalAcquireFeatherValue = rd.totalAcquireFeather;

                    // The reply's record for the killing character replaces the local one, but the
                    // local level is kept over the level in the reply.
                    if (killCharacterID != 0)
                    {
                        for (int i = 0; i < UserDataAccessor.currentUser.characterList.Count; i++)
                        {
                            if (UserDataAccessor.currentUser.characterList[i].id == killCharacterID)
                            {
                                int lv = (int)UserDataAccessor.currentUser.characterList[i].levelValue;
                                UserDataAccessor.currentUser.characterList[i] = rd.killCharacterInfo;
                                UserDataAccessor.currentUser.characterList[i].Load();
                                UserDataAccessor.currentUser.characterList[i].levelValue = lv;
                                break;
                            }
                        }
                        killCharacterID = 0;
                    }


                    // -1 means no bif slave was found this wave. Otherwise the new bif info is
                    // applied and the find popup opens for that index.
                    if (rd.findBifSlaveIndex != -1)
                    {
                        UserDataAccessor.currentUser.bifInfo = rd.bifInfo;
                        UserDataAccessor.currentUser.bifInfo.Load();
                        UserDataAccessor.currentUser.bifInfo.LoadTime();

                        _battleUI.bifFindPopup.SetPopup(rd.findBifSlaveIndex);
                        _battleUI.bifAriaUI.Initialize();
                    }

                    _battleUI.CheckAchievement();
                    _battleUI.UpdatePlayModeUI();

                    // Wave 1 in the reply means a new stage began, so the next enemy waits 6.6 s
                    // for the stage change. A story plays only on a stage beyond the previous max
                    // that has story entries. Without a story, the screen change shows on stages
                    // up to 500.
                    enemyWaitTime = 1f;
                    if (rd.currentWave == 1)
                    {
                        if (UserDataAccessor.currentUser.currentStageValue > prevMaxStage && MonoSingleton<DataManager>.Instance.GetStoryData((int)UserDataAccessor.currentUser.currentStageValue).Count > 0)
                        {
                            existStory = true;
                        }
                        enemyWaitTime = 6.6f;
                        if(!existStory && UserDataAccessor.currentUser.currentStageValue <= 500)
                            _battleUI.ShowScreenChange(false);
                    }

                    if (prevMaxStage < UserDataAccessor.currentUser.maxStageValue)
                    {
                        Social.ReportScore((int)UserDataAccessor.currentUser.maxStageValue, "YOUR_LEADERBOARD_ID", (bool success) => {
                        });
                    }

                    // WaitEnemy is the default; the rebirth and story branches below may change
                    // it.
                    state = BattleState.WaitEnemy;

                    // A rebirth reply with auto-rebirth off opens the rebirth UI, shows a toast,
                    // saves, and parks the state at Wait. With auto-rebirth on, this block does
                    // nothing and the characters are not rebuilt.
                    if (rd.rebirth)
                    {
                        if (!UserDataAccessor.currentUser.autoRebirthInfo.enable)
                        {
                            _battleUI.OnBtnRebirth();
                            ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_214"), 2f);
                            state = BattleState.Wait;
                            Singleton<GameConfigManager>.Instance.SaveCharacterSlot();
                        }

                    }
                    else
                    {
                        // Characters and player HP are rebuilt for the new wave. Refresh raises
                        // current HP when max HP has grown.
                        InitializeCharacter();
                        playerData.Refresh();
                        _battleUI.NextWave();

                        if (existStory)
                        {
                            state = BattleState.Story;
                            _battleUI.ShowStory((int)UserDataAccessor.currentUser.currentStageValue);
                            enemyWaitTime = 1f;
                        }

                        Singleton<GameConfigManager>.Instance.SaveCharacterSlot();
                    }

                    // acquireMagi and gainGold arrive as strings, and double.Parse throws if they
                    // hold anything but a number. Magi is shown only when at least 1 was gained.
                    if (double.Parse(rd.acquireMagi) >= 1)
                        _battleUI.AcquireFeather(double.Parse(rd.acquireMagi));
                    StartCoroutine(_battleUI.DropItem(0, double.Parse(rd.gainGold)));
                    _battleUI.SetGold(double.Parse(rd.gainGold));

                    for (int i = 0; i < rd.dropList.Count; i++)
                    {
                        StartCoroutine(_battleUI.DropItem(rd.dropList[i].num, rd.dropList[i].count));
                    }
                    FIELD_DATA fd = MonoSingleton<DataManager>.Instance.GetFieldData(DataCalculator.Common.GetFieldNum((int)UserDataAccessor.currentUser.currentStageValue));

                    // Auto rebirth starts once the stage reaches the chosen rebirthStage, but
                    // never on wave 1.
                    if (UserDataAccessor.currentUser.currentWave != 1 && UserDataAccessor.currentUser.autoRebirthInfo.enable && UserDataAccessor.currentUser.autoRebirthInfo.rebirthStage <= UserDataAccessor.currentUser.currentStageValue)
                    {
                        _battleUI.rebirthUI.gameObject.SetActive(true);
                        _battleUI.rebirthUI.Initialize();
                        _battleUI.rebirthUI.OnBtnRebirth();
                    }
                }
                else
                {
                    Debug.Log("Error Saving Player Data...");
                    Debug.Log(response.Errors.GetString("error"));

                    if (response.Errors.GetString("error") != string.Empty)
                    {
                        foreach (KeyValuePair<string, object> kvPair in response.Errors.BaseData)
                        {
                            Debug.Log(string.Format("{0} : {1}", kvPair.Key, kvPair.Value));

                            if (kvPair.Key == "error")
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
                            }
                            else
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
                            }
                        }
                    }
                    else
                    {
                        MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Per-step work for the player's side: auto-buff taps, SP regen, the auto-tap window, each
    /// squad member's attack update, and then the buff and CC timers in playerData.Update. time is
    /// the pooled step from Update.
    /// </summary>
    public void UpdateCharacter(float time)
    {
        playerData.spRegenTimer += time;

        if(autoBuff)
        {
            autoBuffTimer -= time;

            if(autoBuffTimer <= 0)
            {
                // AutoTouch is taps per second: with AutoTouch 5 a tap fires every 0.2 s. Rate 100
                // leaves tap damage unscaled.
                autoBuffTimer = 1 / script_autoTouch;
                PlayerTap(true, 100f);
            }
        }

        // One regen per whole second: SpRegen, plus the Priest job-skill value when the Priest
        // level is at least 1, capped at maxSp. The result is copied to the user so it is saved.
        if (playerData.spRegenTimer >= 1)
        {
            playerData.spRegenTimer -= 1;
            int lv = GetJobSkillLevel( EJob.Priest);
            float spRegen = script_spRegen;

            if (lv >= 1)
            {
                JOB_SKILL_DATA jd = MonoSingleton<DataManager>.Instance.GetJobSkillData(EJob.Priest, lv);
                spRegen += jd.value;
            }

            playerData.sp = Mathf.Min(playerData.maxSp, playerData.sp + spRegen);
            UserDataAccessor.currentUser.sp = playerData.sp;
        }

        // During the auto-tap window, taps fire every 1 / AutoTouch seconds. The window ends when
        // autoTapTimer reaches 0, and it is clamped there.
        if (playerData.autoTapTimer > 0)
        {
            playerData.autoTapTimer -= time;

            if (playerData.autoTapTimer <= 0)
            {
                playerData.autoTapTimer = 0;
            }

            playerData.autoTouchTimer -= time;

            if (playerData.autoTouchTimer <= 0)
            {
                playerData.autoTouchTimer = 1 / script_autoTouch;
                PlayerTap(true, 100f);
            }
        }

        // Filling the gauge: once manual taps reach AutoTap, the counter resets and an
        // AutoTime-second window of auto taps opens. With AutoTap 50 and AutoTime 10, the fiftieth
        // tap grants ten seconds of auto taps.
        if (playerData.tapCount >= script_autoTap)
        {
            playerData.tapCount = 0;
            playerData.autoTapTimer = script_autoTime;
            playerData.autoTouchTimer = 1 / script_autoTouch;
        }

        // A stunned player skips every character update, so no squad member acts during a stun.
        // Empty slots, whose ID is 0, are skipped too.
        if (!playerData.IsStun())
        {
            for (int i = 0; i < characterList.Length; i++)
            {
                if (characterList[i].ID != 0)
                {
                    float realTime = time;

                    if (playerData.IsIce())
                    {
                        realTime *= playerData.AddedAttackSpeed();
                    }
                    // Ice halves attack speed through AddedAttackSpeed, once for each character;
                    // the frame time itself stays whole for the player's buffs and CC below.
                    characterList[i].UpdateBattle(realTime);
                }
            }
        }

        playerData.Update(time);
    }

    /// <summary>
    /// Picks and activates the next enemy. A selected mode index wins, checked in the order raid,
    /// dungeon, bif: the whole pool is returned, enemyData is prepared for the boss, and a pooled
    /// model is popped for it. Otherwise a field-table monster for the stage is used.
    /// </summary>
    public EnemyModel GetEnemy(int stage)
    {
        if(selectedRaidIndex != -1)
        {
            RadarInfo ri = UserDataAccessor.currentUser.radarInfo;
            MonoSingleton<ObjectPoolManager>.Instance.ReturnAllEnemy();

            // The raid index selects an entry of the user's raidBoss list, and that entry is the
            // raid boss table number.
            RAID_BOSS_DATA rd = MonoSingleton<DataManager>.Instance.GetRaidBossData(ri.raidBoss[(int)selectedRaidIndex]);

            const bool bossEnemy = true;
            enemyData.InitializeRaidBoss(rd.num);
            EnemyModel em = MonoSingleton<ObjectPoolManager>.Instance.PopRaidBoss(rd.num, enemyData);
            em.SetState(EnemyState.Activate);
            em.Init();
            enemyData.isBoss = bossEnemy;
            return em;
        }
        else if (selectedForgottenDungeonIndex != -1)
        {
            MonoSingleton<ObjectPoolManager>.Instance.ReturnAllEnemy();

            FORGOTTEN_DUNGEON_DATA dungeonData = MonoSingleton<DataManager>.Instance.GetForgottenDungeonData((int)selectedForgottenDungeonIndex);
            FORGOTTEN_DUNGEON_BOSS_DATA bossData = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(dungeonData.bossDBNum);

            const bool bossEnemy = true;
            enemyData.InitializeForgottenDungeonBoss(bossData.num);
            EnemyModel em = MonoSingleton<ObjectPoolManager>.Instance.PopForgottenDungeonBoss(bossData.num, enemyData);
            em.SetState(EnemyState.Activate);
            em.Init();
            enemyData.isBoss = bossEnemy;
            return em;
        }
        else if (selectedBifSlaveIndex != -1)
        {
            MonoSingleton<ObjectPoolManager>.Instance.ReturnAllEnemy();

            BIF_BOSS_DATA bossData = MonoSingleton<DataManager>.Instance.GetBifBossData((int)selectedBifSlaveIndex);

            const bool bossEnemy = true;
            enemyData.InitializeBifBoss(bossData.num);
            EnemyModel em = MonoSingleton<ObjectPoolManager>.Instance.PopBifBoss(bossData.num, enemyData);
            em.SetState(EnemyState.Activate);
            em.Init();
            enemyData.isBoss = bossEnemy;
            return em;
        }



        MonoSingleton<ObjectPoolManager>.Instance.ReturnAllEnemy();

        // Normal play: the stage's field table lists its monsters in mon.
        FIELD_DATA fd = MonoSingleton<DataManager>.Instance.GetFieldData(DataCalculator.Common.GetFieldNum(stage));

        int cnt = 0;
        for (int i = 0; i < fd.mon.Length; i++)
        {
            if (fd.mon[i] == 0)
                break;
            cnt++;
        }

        MONSTER_DATA md;
        // Stages ending in 6 to 9 draw from mon[3..5], the others from mon[0..2]; Random.Range
        // with ints excludes its upper bound. Stage 27 gives 7 > 5, so one of slots 3, 4 and 5 is
        // used.
        if (UserDataAccessor.currentUser.currentStageValue % 10 > 5)
            md = MonoSingleton<DataManager>.Instance.GetMonsterData(fd.mon[UnityEngine.Random.Range(3, 6)]);
        else
            md = MonoSingleton<DataManager>.Instance.GetMonsterData(fd.mon[UnityEngine.Random.Range(0, 3)]);

        bool isHalfBoss = false;
        bool isBoss = false;

        // The last wave of a field spawns a boss. On stages ending in 0 it is the field's boss; on
        // other stages it is the drawn monster flagged as a half boss, whose HP
        // EnemyData.Initialize multiplies.
        if (UserDataAccessor.currentUser.currentWave == fd.waveCount)
        {
            if (stage % 10 == 0)
            {
                Debug.Log(string.Format("Stage {0}", UserDataAccessor.currentUser.currentStageValue));
                Debug.Log(string.Format("Boss {0} : Field {1}", fd.bossDBNum, fd.num));
                md = MonoSingleton<DataManager>.Instance.GetMonsterData(fd.bossDBNum);
                isBoss = true;
            }
            else
            {
                isHalfBoss = true;
            }
        }

        // isBoss is set after Initialize because Initialize sets only isHalfBoss.
        enemyData.Initialize(md.num, isHalfBoss);
        EnemyModel en = MonoSingleton<ObjectPoolManager>.Instance.PopEnemy(md.num, enemyData);
        en.SetState(EnemyState.Activate);
        en.Init();
        enemyData.isBoss = isBoss;
        return en;
    }

    /// <summary>
    /// Brings the 12 slot models in line with the user's squad. Occupied slots are activated and
    /// refilled from the character's data; empty ones are deactivated with ID 0. The attack timer
    /// survives FillData, and a slot that now holds a different character gets 0.3 s added to it.
    /// </summary>
    public void InitializeCharacter()
    {
        for (int i = 0; i < UserDataAccessor.currentUser.squad.Length; i++)
        {
            uint id = UserDataAccessor.currentUser.squad[i];
            CharacterModel cm = characterList[i];            

            if (id != 0)
            {
                CharacterInfo c = UserDataAccessor.currentUser.GetCharacterInfo(id);

                float addTime = 0;

                if (characterList[i].ID != id)
                {
                    addTime = 0.3f;
                }

                cm.gameObject.SetActive(true);
                cm.SetCharacter(c.dbNum, i);
                cm.ID = c.id;
                float old = cm.Data.attackTimer;
                cm.FillData();
                cm.Data.attackTimer = old + addTime;
                cm.Init();
            }
            else
            {
                cm.ID = 0;
                cm.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Works out one enemy hit on the player, or starts an enemy skill cast instead. rate is a
    /// percentage: (int)(rate * 100) / 10000 keeps two decimal places, so 100 leaves damage whole
    /// and 150 multiplies it by 1.5.
    /// </summary>
    public void EnemyAttack(int dbnum, float rate = 100)
    {
        SkillStat skillStat = playerData.totalSkillStat;

        int skillRate = 0;
        int[] skillList = new int[3];
        EAttackType attackTypeEnemy = EAttackType.None;
        double attackPowerEnemy = 0;
        double addedReceiveRate = 0;

        // Debuffs with target Enemy and stat Attack that sit on the enemy lower its damage by
        // their percentage.
        for (int i = 0; i < enemyData.buffList.Count; i++)
        {
            SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(enemyData.buffList[i].skillDBnum);
            if (sd.target == ESkillTarget.Enemy && sd.skillStat == ESkillStat.Attack)
            {
                addedReceiveRate += sd.value;
            }
        }
        // Stats come from the table for the current mode. Raid bosses leave skillRate at 0. Bif
        // bosses get a one-slot list holding 0, so the slot check below always cancels their
        // skill.
        if (IsBossRaid())
        {
            RAID_BOSS_DATA rd = MonoSingleton<DataManager>.Instance.GetRaidBossData(dbnum);
            skillList = rd.activeSkill;
            attackTypeEnemy = rd.attackType;
            attackPowerEnemy = rd.attack;
        }
        else if (IsForgottenDungeon())
        {
            FORGOTTEN_DUNGEON_BOSS_DATA fd = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(dbnum);
            skillRate = fd.skillChance;
            skillList = fd.activeSkill;
            attackTypeEnemy = fd.attackType;
            attackPowerEnemy = fd.attack;
        }
        else if (IsBifSlave())
        {
            BIF_BOSS_DATA bd = MonoSingleton<DataManager>.Instance.GetBifBossData(dbnum);
            skillRate = 0;
            skillList = new int[1];
            attackTypeEnemy = bd.attackType;
            attackPowerEnemy = bd.attack;
        }
        else
        {
            MONSTER_DATA md = MonoSingleton<DataManager>.Instance.GetMonsterData(dbnum);
            skillRate = md.skillChance;
            skillList = md.activeSkill;
            attackTypeEnemy = md.attackType;
            attackPowerEnemy = md.attack;
        }

        // The chance roll runs first. The slot is then drawn from the whole activeSkill array, so
        // an empty slot (0, or -1 for an empty cell) counts as a draw like any other and casts
        // nothing. The drawn skill is kept for EnemySkill, which casts it after the casting time.
        bool isSkill = DataCalculator.Common.GetRandomSuccess(skillRate);
        int skillstack = UnityEngine.Random.Range(0, skillList.Length);

        if(skillList[skillstack] <= 0)
        {
            isSkill = false;
        }
        // On a cast, the enemy pauses and castingTime freezes both sides. No damage is dealt on
        // this call.
        if (isSkill)
        {
            castingTime = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SkillCasting"));
            enemySkillDBNum = skillList[skillstack];
            enemy.Pause();
        }
        else
        {
            // Defence holes come from CC on the player: AcHole cuts AC, MrHole cuts MR and
            // DefenceHole both, each by its value as a percent. The totals are capped at 99% of
            // the defence, so at least 1% of it remains.
            double hole = 0;
            double holeMr = 0;

            for (int i = 0; i < playerData.ccList.Count; i++)
            {
                CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(playerData.ccList[i].ccDBNum);

                if (ccData.skillStat == ESkillStat.AcHole)
                {
                    hole += playerData.ac * ccData.value / 100.0;
                }
                else if (ccData.skillStat == ESkillStat.DefenceHole)
                {
                    hole += playerData.ac * ccData.value / 100.0;
                    holeMr += playerData.mr * ccData.value / 100.0;
                }
                else if (ccData.skillStat == ESkillStat.MrHole)
                {
                    holeMr += playerData.mr * ccData.value / 100.0;
                }
            }

            double addedDefence = 0;

            if (hole > playerData.ac * 99 / 100)
            {
                hole = playerData.ac * 99 / 100;
            }

            if (holeMr > playerData.mr * 99 / 100)
            {
                holeMr = playerData.mr * 99 / 100;
            }

            double realReceiveDamage = 0;

            double defenceRate = 0;
        
            // Damage is the attack less the receive-rate percent, less the remaining defence of
            // the matching kind. defenceRate, from ADRes or MDRes, the Tanker job skill and the
            // Damage stat and capped at 99, is then taken off as a percent, and rate scales the
            // result. Attack 1000, receive rate 20, AC 300 with no hole: 1000 - 200 - 300 = 500;
            // defenceRate 10 gives 450; rate 100 keeps 450.
            if (attackTypeEnemy == EAttackType.AD)
            {
                addedReceiveRate += skillStat.GetValue(ESkillTarget.EnemyAD, ESkillStat.Attack);
                if (addedReceiveRate > 99)
                    addedReceiveRate = 99;
                realReceiveDamage = attackPowerEnemy - attackPowerEnemy * addedReceiveRate / 100 - (playerData.ac - (hole));
                defenceRate = skillStat.GetValue(ESkillTarget.Self, ESkillStat.ADRes);
            }
            else
            {
                addedReceiveRate += skillStat.GetValue(ESkillTarget.EnemyMD, ESkillStat.Attack);
                if (addedReceiveRate > 99)
                    addedReceiveRate = 99;
                realReceiveDamage = attackPowerEnemy - attackPowerEnemy * addedReceiveRate / 100 - (playerData.mr - (holeMr));
                defenceRate = skillStat.GetValue(ESkillTarget.Self, ESkillStat.MDRes);
            }

            int lv = GetJobSkillLevel( EJob.Tanker);

            if (lv >= 1)
            {
                JOB_SKILL_DATA jd = MonoSingleton<DataManager>.Instance.GetJobSkillData(EJob.Tanker, lv);
                defenceRate += jd.value;
            }

            defenceRate += skillStat.GetValue(ESkillTarget.Self, ESkillStat.Damage);

            if (defenceRate > 99)
                defenceRate = 99;

            realReceiveDamage = realReceiveDamage - realReceiveDamage * defenceRate / 100;
            realReceiveDamage = realReceiveDamage * ((int)(rate * 100)) / 10000.0;

            // Every hit deals at least 1, even when the defence exceeds the attack.
            if (realReceiveDamage < 1)
            {
                realReceiveDamage = 1;
            }

            playerData.currentHP -= realReceiveDamage;

            // HP stops at 0; Update sees it and ends the run or asks the server.
            if (playerData.currentHP <= 0)
            {
                playerData.currentHP = 0;
            }

            _battleUI.SetCharacterDamage(realReceiveDamage, attackTypeEnemy);
        }
        
        MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Damage);
    }

    /// <summary>
    /// Casts the skill that EnemyAttack stored in enemySkillDBNum; dbnum is used only for the enemy
    /// attack that scales the self-heal. The cast happens only when playerData.sp is at least the
    /// skill's sp. Instant Enemy-target skills hit the player, timed Enemy-target ones become
    /// player debuffs, other timed skills buff the enemy, and other instant Attack skills heal it.
    /// </summary>
    public void EnemySkill(int dbnum)
    {
        SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(enemySkillDBNum);

        if (playerData.sp >= sd.sp)
        {
            if (sd.target == ESkillTarget.Enemy && sd.skillDuration == 0)
            {
                
                // ccNum -1 means the skill carries no CC. Otherwise a CC lasting the table
                // duration is put on the player, where AddCC may resist it.
                if(sd.ccNum != -1)
                {
                    CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(sd.ccNum);
                    BattleManager.CCData cc = new BattleManager.CCData();
                    cc.ccDBNum = sd.ccNum;
                    cc.remainTime = ccData.duration;
                    playerData.AddCC(cc);
                }

                double damage = 0;

                switch (sd.skillStat)
                {
                    case ESkillStat.Ac:
                        damage = enemyData.ac * (int)(sd.value * 100) / 10000.0;
                        break;
                    case ESkillStat.Mr:
                        damage = enemyData.mr * (int)(sd.value * 100) / 10000.0;
                        break;
                    case ESkillStat.Hp:
                        break;
                    case ESkillStat.Sp:
                        break;
                    // Attack skills hit manyAtk times, each as an ordinary EnemyAttack at sd.value
                    // percent.
                    case ESkillStat.Attack:
                        for (int i = 0; i < sd.manyAtk; i++)
                        {
                            EnemyAttack(enemy.DBNum, sd.value);
                        }
                        break;
                    case ESkillStat.Attack_Type:
                        break;
                    case ESkillStat.Attack_Speed:
                        break;
                    case ESkillStat.Tap:
                        break;
                    case ESkillStat.Defence:
                        break;
                    case ESkillStat.GoldDrop:
                        break;
                    case ESkillStat.Damage:
                        break;
                    case ESkillStat.Boss_Attack:
                        break;
                    case ESkillStat.Purity:
                        break;
                    case ESkillStat.TapDefenceHole:
                        break;
                    case ESkillStat.TapCritical:
                        break;
                    case ESkillStat.Critical:
                        break;
                    case ESkillStat.CriticalDamage:
                        break;
                    case ESkillStat.Fire:
                        break;
                    case ESkillStat.Ice:
                        break;
                    case ESkillStat.StunRes:
                        break;
                    case ESkillStat.ADRes:
                        break;
                    case ESkillStat.MDRes:
                        break;
                    case ESkillStat.Magi:
                        break;
                    case ESkillStat.DefenceHole:
                        break;
                    case ESkillStat.AcHole:
                        break;
                    case ESkillStat.MrHole:
                        break;
                    case ESkillStat.None:
                        break;
                    default:
                        break;
                }
                if (damage > 0)
                {
                    for (int i = 0; i < sd.manyAtk; i++)
                    {
                        EnemyAttack(enemy.DBNum, sd.value);
                    }
                }
            }
            else if (sd.target == ESkillTarget.Enemy)
            {
                BuffData b = new BuffData();
                b.useCharacter = 0;
                b.remainTime = sd.skillDuration;
                b.skillDBnum = sd.num;
                playerData.AddBuf(b);
            }
            else if (sd.skillDuration > 0)
            {
                BuffData b = new BuffData();
                b.useCharacter = 0;
                b.remainTime = sd.skillDuration;
                b.skillDBnum = sd.num;
                enemyData.AddBuf(b);
            }
            else if (sd.skillDuration == 0)
            {
                if (sd.skillStat == ESkillStat.Attack)
                {
                    // The heal is sd.value percent of the enemy's attack, capped at max HP: value
                    // 50 with attack 400 heals 200.
                    enemyData.currentHP += (int)(sd.value * 100) * DataCalculator.Enemy.GetAttack(dbnum) / 10000.0;
                    if (enemyData.currentHP > enemyData.maxHP)
                        enemyData.currentHP = enemyData.maxHP;
                }
            }
            else
            {
                Debug.LogError("Not ApplySkill Check!!!!!!!!!!!!!!");
            }
        }
        // Both sides' stats are recomputed, so a new buff or CC shows in defences and damage at
        // once.
        enemyData.UpdateStat();
        playerData.UpdateStat();
        MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Skill);
    }

    public void UpdatePlayerData()
    {
        playerData.Refresh();
    }

    /// <summary>
    /// Works out one hit by squad member id. Base AC and MR come from the enemy's table, while the
    /// holes are worked out on enemyData's current values. Damage is the character's attack plus
    /// its buff bonus, scaled by rate, less the remaining defence, and then raised by the boss,
    /// CC-state and critical bonuses. Each hit also gives AtkSp SP.
    /// </summary>
    public void PlayerAttack(uint id, bool shufflPosition, int skillIndex, float rate = 100)
    {
        if (enemy == null || enemy.IsDead())
            return;

        CharacterInfo c = UserDataAccessor.currentUser.GetCharacterInfo(id);
        CHARACTER_DATA cd = MonoSingleton<DataManager>.Instance.GetCharacterData(c.dbNum);

        int enemyAC = 0;
        int enemyMR = 0;
        EMonsterType monsterType = EMonsterType.None;

        if (IsBossRaid())
        {
            RAID_BOSS_DATA rd = MonoSingleton<DataManager>.Instance.GetRaidBossData(enemy.DBNum);
            enemyAC = rd.ac;
            enemyMR = rd.mr;
            monsterType = rd.type;
        }
        else if (IsForgottenDungeon())
        {
            FORGOTTEN_DUNGEON_BOSS_DATA fd = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(enemy.DBNum);
            enemyAC = fd.ac;
            enemyMR = fd.mr;
            monsterType = fd.type;
        }
        else if (IsBifSlave())
        {
            BIF_BOSS_DATA bd = MonoSingleton<DataManager>.Instance.GetBifBossData(enemy.DBNum);
            enemyAC = bd.ac;
            enemyMR = bd.mr;
            monsterType = bd.type;
        }
        else
        {
            MONSTER_DATA md = MonoSingleton<DataManager>.Instance.GetMonsterData(enemy.DBNum);
            enemyAC = md.ac;
            enemyMR = md.mr;
            monsterType = md.type;
        }

        SkillStat skillStat = DataCalculator.Character.skillStat;
        skillStat.Init(c.id);
        SkillStat totalStat = playerData.totalSkillStat;
        SkillStat relicStat = DataCalculator.Common.GetTotalRelicSkillStat();

        double realInflictDamage = 0.0;
        double holeAC = 0;
        double holeMR = 0;

        // holeAC builds in two steps: the Enemy-target Ac percent of current AC, then the
        // character's DefenceHole plus the squad AcHole percent of what is left. With AC 400, 10%
        // and then 25%: 40, then 0.25 × 360 = 90, 130 in all. CC holes add on top before the 99%
        // cap.
        holeAC += enemyData.ac * totalStat.GetValue(ESkillTarget.Enemy, ESkillStat.Ac) / 100.0;
        holeAC += (enemyData.ac - holeAC) * (skillStat.GetValue(ESkillTarget.Self, ESkillStat.DefenceHole) + totalStat.GetValue(ESkillTarget.Squad, ESkillStat.AcHole)) / 100.0;

        holeMR += enemyData.mr * totalStat.GetValue(ESkillTarget.Enemy, ESkillStat.Mr) / 100.0;
        holeMR += (enemyData.mr - holeMR) * (skillStat.GetValue(ESkillTarget.Self, ESkillStat.DefenceHole) + totalStat.GetValue(ESkillTarget.Squad, ESkillStat.MrHole)) / 100.0;

        for (int i = 0; i < enemyData.ccList.Count; i++)
        {
            CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(enemyData.ccList[i].ccDBNum);

            if (ccData.skillStat == ESkillStat.AcHole)
            {
                holeAC += enemyData.ac * ccData.value / 100.0;
            }
            else if (ccData.skillStat == ESkillStat.DefenceHole)
            {
                holeAC += enemyData.ac * ccData.value / 100.0;
                holeMR += enemyData.mr * ccData.value / 100.0;
            }
            else if (ccData.skillStat == ESkillStat.MrHole)
            {
                holeMR += enemyData.mr * ccData.value / 100.0;
            }
        }

        if (holeAC > enemyData.ac * 99 / 100)
        {
            holeAC = enemyData.ac * 99 / 100;
        }

        if (holeMR > enemyData.mr * 99 / 100)
        {
            holeMR = enemyData.mr * 99 / 100;
        }

        // tempBI gathers Attack buffs. Self buffs count only for their caster, Enemy-target buffs
        // subtract, and Squad and job-specific buffs add their share of this character's attack.
        tempBI = 0;
        for (int i = 0; i < playerData.buffList.Count; i++)
        {
            SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(playerData.buffList[i].skillDBnum);

            if (sd.skillStat == ESkillStat.Attack)
            {
                switch (sd.target)
                {
                    case ESkillTarget.Self:
                        if (playerData.buffList[i].useCharacter == id)
                        {
                            tempBI += DataCalculator.Character.GetAttack(c.id, totalStat, relicStat) * (int)(sd.value * 100) / 10000.0;
                        }
                        break;
                    case ESkillTarget.Enemy:
                        tempBI -= DataCalculator.Character.GetAttack(c.id, totalStat, relicStat) * (int)(sd.value * 100) / 10000.0;
                        break;
                    case ESkillTarget.Squad:
                        tempBI += DataCalculator.Character.GetAttack(id, totalStat, relicStat) * (int)(sd.value * 100) / 10000.0;
                        break;
                    case ESkillTarget.AllyTanker:
                        if (cd.job == EJob.Tanker)
                        {
                            tempBI += DataCalculator.Character.GetAttack(id, totalStat, relicStat) * (int)(sd.value * 100) / 10000.0;
                        }
                        break;
                    case ESkillTarget.AllyWarrior:
                        if (cd.job == EJob.Warrior)
                        {
                            tempBI += DataCalculator.Character.GetAttack(id, totalStat, relicStat) * (int)(sd.value * 100) / 10000.0;
                        }
                        break;
                    case ESkillTarget.AllyMage:
                        if (cd.job == EJob.Mage)
                        {
                            tempBI += DataCalculator.Character.GetAttack(id, totalStat, relicStat) * (int)(sd.value * 100) / 10000.0;
                        }
                        break;
                    case ESkillTarget.AllyRanger:
                        if (cd.job == EJob.Ranger)
                        {
                            tempBI += DataCalculator.Character.GetAttack(id, totalStat, relicStat) * (int)(sd.value * 100) / 10000.0;
                        }
                        break;
                    case ESkillTarget.AllyPriest:
                        if (cd.job == EJob.Priest)
                        {
                            tempBI += DataCalculator.Character.GetAttack(id, totalStat, relicStat) * (int)(sd.value * 100) / 10000.0;
                        }
                        break;
                    case ESkillTarget.AllyAD:
                        break;
                    case ESkillTarget.AllyMD:
                        break;
                    case ESkillTarget.EnemyAD:
                        break;
                    case ESkillTarget.EnemyMD:
                        break;
                    case ESkillTarget.None:
                        break;
                    default:
                        break;
                }
            }
        }

        bool isCrit = false;
        int rangerLevel = GetJobSkillLevel( EJob.Ranger);
        JOB_SKILL_DATA jd = MonoSingleton<DataManager>.Instance.GetJobSkillData(EJob.Ranger, rangerLevel);

        // An Attack_Type buff for AllyAD or AllyMD swaps which defence this character's damage
        // meets: an AD character then hits MR, an MD one AC, and the UI is given the swapped type.
        bool attackTypeSwapped = false;
        for (int i = 0; i < playerData.buffList.Count; i++)
        {
            SKILL_DATA sData = MonoSingleton<DataManager>.Instance.GetSkillData(playerData.buffList[i].skillDBnum);
            if ((sData.target == ESkillTarget.AllyAD && cd.attackType == EAttackType.AD && sData.skillStat == ESkillStat.Attack_Type) || (sData.target == ESkillTarget.AllyMD && cd.attackType == EAttackType.MD && sData.skillStat == ESkillStat.Attack_Type))
            {
                attackTypeSwapped = true;
            }
        }

        // AD 1000, tempBI 0, rate 150: 1500. Enemy AC 400 with a hole of 100 leaves 300, so 1200
        // before bonuses.
        if (cd.attackType == EAttackType.AD)
        {
            if (attackTypeSwapped)
            {
                realInflictDamage = (DataCalculator.Character.GetAD(id, totalStat, relicStat) + tempBI) * (int)(rate * 100) / 10000.0 - (enemyMR - holeMR);
            }
            else
            {
                realInflictDamage = (DataCalculator.Character.GetAD(id, totalStat, relicStat) + tempBI) * (int)(rate * 100) / 10000.0 - (enemyAC - holeAC);
            }
        }
        else
        {
            if (attackTypeSwapped)
            {
                realInflictDamage = (DataCalculator.Character.GetMD(id, totalStat, relicStat) + tempBI) * (int)(rate * 100) / 10000.0 - (enemyAC - holeAC);
            }
            else
            {
                realInflictDamage = (DataCalculator.Character.GetMD(id, totalStat, relicStat) + tempBI) * (int)(rate * 100) / 10000.0 - (enemyMR - holeMR);
            }
        }

        if ((tempBI) < -realInflictDamage * 99 / 100)
        {
            tempBI = -realInflictDamage * 99 / 100;
        }

        // Crit chance in percent, summed from character, squad and relic stats plus the Ranger
        // job-skill value when one exists, capped at 99.
        int critValue = skillStat.GetValue(ESkillTarget.Self, ESkillStat.Critical) + totalStat.GetValue(ESkillTarget.Squad, ESkillStat.Critical) + relicStat.GetValue(ESkillTarget.Squad, ESkillStat.Critical);

        if (jd != null)
        {
            critValue += jd.value;
        }


        if (critValue > 99)
            critValue = 99;

        isCrit = DataCalculator.Common.GetRandomSuccess(critValue);
        // Bonuses multiply in order: boss or half boss, then stun, ice and fire, then critical. A
        // 1200 hit with a 20% boss bonus becomes 1440, and with 50% crit damage 2160.
        if (monsterType == EMonsterType.Boss || enemyData.isHalfBoss)
        {
            realInflictDamage += realInflictDamage * (skillStat.GetValue(ESkillTarget.Self, ESkillStat.Boss_Attack) + totalStat.GetValue(ESkillTarget.Squad, ESkillStat.Boss_Attack) + relicStat.GetValue(ESkillTarget.Squad, ESkillStat.Boss_Attack)) / 100.0;
        }

        if (enemyData.IsStun())
        {
            realInflictDamage += realInflictDamage * skillStat.GetValue(ESkillTarget.Self, ESkillStat.StunDamage) / 100.0;
        }
        if (enemyData.IsIce())
        {
            realInflictDamage += realInflictDamage * skillStat.GetValue(ESkillTarget.Self, ESkillStat.IceDamage) / 100.0;
        }
        if (enemyData.IsFire())
        {
            realInflictDamage += realInflictDamage * skillStat.GetValue(ESkillTarget.Self, ESkillStat.FireDamage) / 100.0;
        }

        if (isCrit)
        {
            // Crit bonus percent: the character's own criticalDamage, squad, self and relic stats,
            // the relic bonus for its job, and the Ranger job-skill value when the Ranger level is
            // at least 1.
            int addedCri = cd.criticalDamage + totalStat.GetValue(ESkillTarget.Squad, ESkillStat.CriticalDamage) + skillStat.GetValue(ESkillTarget.Self, ESkillStat.CriticalDamage) + relicStat.GetValue(ESkillTarget.Squad, ESkillStat.CriticalDamage);
            switch (cd.job)
            {
                case EJob.Tanker:
                    addedCri += relicStat.GetValue(ESkillTarget.AllyTanker, ESkillStat.CriticalDamage);
                    break;
                case EJob.Warrior:
                    addedCri += relicStat.GetValue(ESkillTarget.AllyWarrior, ESkillStat.CriticalDamage);
                    break;
                case EJob.Mage:
                    addedCri += relicStat.GetValue(ESkillTarget.AllyMage, ESkillStat.CriticalDamage);
                    break;
                case EJob.Ranger:
                    addedCri += relicStat.GetValue(ESkillTarget.AllyRanger, ESkillStat.CriticalDamage);
                    break;
                case EJob.Priest:
                    addedCri += relicStat.GetValue(ESkillTarget.AllyPriest, ESkillStat.CriticalDamage);
                    break;
                case EJob.None:
                    break;
                default:
                    break;
            }

            if (rangerLevel >= 1)
            {
                JOB_SKILL_DATA rangerSkillData = MonoSingleton<DataManager>.Instance.GetJobSkillData(EJob.Ranger, rangerLevel);
                addedCri += rangerSkillData.value;
            }

            realInflictDamage += realInflictDamage * addedCri / 100.0;
        }

        if (realInflictDamage < 0)
        {
            realInflictDamage = 1;
        }

        if (attackTypeSwapped)
        {
            if (cd.attackType == EAttackType.AD)
            {
                _battleUI.EnemyReceiveDamage(realInflictDamage, EAttackType.MD, isCrit, shufflPosition, skillIndex, id);
            }
            else
            {
                _battleUI.EnemyReceiveDamage(realInflictDamage, EAttackType.AD, isCrit, shufflPosition, skillIndex, id);
            }
          
        }
        else
        {
            _battleUI.EnemyReceiveDamage(realInflictDamage, cd.attackType, isCrit, shufflPosition, skillIndex, id);
        }
        // Every hit, including each hit of a multi-hit skill, adds AtkSp to SP, capped at maxSp
        // and copied to the user.
        float atkSp = script_atkSp;
        playerData.sp = Mathf.Min(playerData.maxSp, playerData.sp + atkSp);
        UserDataAccessor.currentUser.sp = playerData.sp;
    }

    /// <summary>
    /// Script values cached by Initialize, so per-step code does not parse strings on every frame.
    /// </summary>
    private float script_autoTouch;
    private float script_spRegen;
    private int script_autoTap;
    private float script_autoTime;
    private ObscuredFloat script_atkSp = 0f;

    /// <summary>
    /// Works out one tap. Manual taps count toward the auto-tap gauge only while no auto window
    /// runs. Tap damage meets the average of the enemy's base AC and MR, lowered by stab power, and
    /// a tap crit adds a fixed 150%.
    /// </summary>
    public void PlayerTap(bool autoTap = false, float rate = 100)
    {
        if (enemy == null || enemy.IsDead())
            return;

        SkillStat totalStat = playerData.totalSkillStat;
        SkillStat relicStat = DataCalculator.Common.GetTotalRelicSkillStat();

        if (autoTap == false && playerData.autoTapTimer <= 0)
        {
            playerData.tapCount++;
        }

        double realInflictDamage = 0.0;
        
        double originEnemyAC = 0.0;
        double originEnemyMR = 0.0;

        if (IsBossRaid())
        {
            RAID_BOSS_DATA rd = MonoSingleton<DataManager>.Instance.GetRaidBossData(enemy.DBNum);
            originEnemyAC = rd.ac;
            originEnemyMR = rd.mr;
        }
        else if (IsForgottenDungeon())
        {
            FORGOTTEN_DUNGEON_BOSS_DATA fd = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(enemy.DBNum);
            originEnemyAC = fd.ac;
            originEnemyMR = fd.mr;
        }
        else if (IsBifSlave())
        {
            BIF_BOSS_DATA bd = MonoSingleton<DataManager>.Instance.GetBifBossData(enemy.DBNum);
            originEnemyAC = bd.ac;
            originEnemyMR = bd.mr;
        }
        else
        {
            MONSTER_DATA md = MonoSingleton<DataManager>.Instance.GetMonsterData(enemy.DBNum);
            originEnemyAC = md.ac;
            originEnemyMR = md.mr;
        }

        // With AC 200 and MR 100 the defence is 150. Stab power of 40 on AC and 20 on MR lowers it
        // by 30 to 120, so a tap of 500 deals 380.
        double originEnemyDefence = (originEnemyAC + originEnemyMR) / 2;
        double stabPowerAC = enemyData.ac * totalStat.GetValue(ESkillTarget.Self, ESkillStat.TapDefenceHole) / 100.0;
        double stabPowerMR = enemyData.mr * totalStat.GetValue(ESkillTarget.Self, ESkillStat.TapDefenceHole) / 100.0;

        for (int i = 0; i < enemyData.ccList.Count; i++)
        {
            CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(enemyData.ccList[i].ccDBNum);

            if (ccData.skillStat == ESkillStat.AcHole)
            {
                stabPowerAC += enemyData.ac * ccData.value / 100.0;
            }
            else if (ccData.skillStat == ESkillStat.DefenceHole)
            {
                stabPowerAC += enemyData.ac * ccData.value / 100.0;
                stabPowerMR += enemyData.mr * ccData.value / 100.0;
            }
            else if (ccData.skillStat == ESkillStat.MrHole)
            {
                stabPowerMR += enemyData.mr * ccData.value / 100.0;
            }
        }

        // Enemy-target Mr and Defence debuffs on the enemy add to stab power, with their value cut
        // to an int percent.
        for (int i = 0; i < enemyData.buffList.Count; i++)
        {
            SKILL_DATA sData = MonoSingleton<DataManager>.Instance.GetSkillData(enemyData.buffList[i].skillDBnum);
            if (sData.target == ESkillTarget.Enemy && sData.skillStat == ESkillStat.Mr)
            {
                stabPowerMR += enemyData.mr * (int)sData.value / 100.0;
            }
            if (sData.target == ESkillTarget.Enemy && sData.skillStat == ESkillStat.Defence)
            {
                stabPowerAC += enemyData.ac * (int)sData.value / 100.0;
            }
        }

        // Stab power on each side is capped at 99% of the base value from the table.
        if (stabPowerAC > originEnemyAC * 99 / 100)
            stabPowerAC = originEnemyAC * 99 / 100;

        if (stabPowerMR > originEnemyMR * 99 / 100)
            stabPowerMR = originEnemyMR * 99 / 100;

        originEnemyDefence -= (stabPowerAC + stabPowerMR) / 2;
        // The defence never goes below 0, so stab power cannot add damage beyond the full tap
        // value.
        if (originEnemyDefence <= 0)
        {
            originEnemyDefence = 0;
        }

        realInflictDamage = playerData.tap - originEnemyDefence;


        int tapCriValue = totalStat.GetValue(ESkillTarget.Self, ESkillStat.TapCritical);
        tapCriValue += relicStat.GetValue(ESkillTarget.Squad, ESkillStat.TapCritical);

        if (tapCriValue > 99)
            tapCriValue = 99;

        bool isCrit = DataCalculator.Common.GetRandomSuccess(tapCriValue);
        if (isCrit)
        {
            // A tap crit adds 150%, so 380 becomes 950. The crit flag is not passed to the UI
            // below.
            realInflictDamage += realInflictDamage * 150 / 100.0;
        }

        realInflictDamage = realInflictDamage * ((int)(rate * 100)) / 10000.0;

        // Every tap deals at least 1.
        if (realInflictDamage <= 0)
        {
            realInflictDamage = 1;
        }
        _battleUI.EnemyReceiveDamage(realInflictDamage, EAttackType.Tap, false, false, -1, 0);
    }

    /// <summary>
    /// Heal capped at max HP.
    /// </summary>
    public void PlayerHeal(double heal)
    {
        playerData.currentHP = playerData.currentHP + heal;

        if (playerData.currentHP > playerData.maxHP)
            playerData.currentHP = playerData.maxHP;
    }

    /// <summary>
    /// Ratio of current to max HP, from 0 to 1 while HP stays within its bounds.
    /// </summary>
    public float GetPlayerHpRate()
    {
        return (float)(playerData.currentHP / playerData.maxHP);
    }

    /// <summary>
    /// GodWingMaxLv1, plus GodWingMaxRatio for each wing level above 1; both are cut to an int
    /// first. With 10 and 5 at wing level 3: 10 + 5 × 2 = 20.
    /// </summary>
    public int GetMaxFeather()
    {
        return (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingMaxLv1")) + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingMaxRatio")) * (UserDataAccessor.currentUser.wingLevel - 1);
    }

    /// <summary>
    /// Rolls each entry of the boss drop table on its own, so several items or none may drop. Each
    /// success plays a drop coroutine, then the reward coroutine runs and the drop list updates.
    /// </summary>
    public void DropItemRaidBoss(int bossDBNum)
    {
        SkillStat totalStat = playerData.totalSkillStat;
        SkillStat relicStat = DataCalculator.Common.GetTotalRelicSkillStat();

        RAID_BOSS_DATA rd = MonoSingleton<DataManager>.Instance.GetRaidBossData(bossDBNum);

        EquipmentOption eo = DataCalculator.Common.GetTotalEquipmentOption();

        PLAY_MODE_SKILL_DATA pmd = MonoSingleton<DataManager>.Instance.GetPlayModeSkillData(UserDataAccessor.currentUser.modeIndex);

        for (int i = 0; i < rd.dropChance.Length; i++)
        {
            if (DataCalculator.Common.GetRandomSuccess(rd.dropChance[i]))
            {
                int num = rd.dropDBNum[i];
                int value = rd.dropValue[i];

                ITEM_DATA id = MonoSingleton<DataManager>.Instance.GetItemData(rd.dropDBNum[i]);

                StartCoroutine(_battleUI.DropItem(num, value));
            }
        }

        StartCoroutine(_battleUI.AcquireRewardCoroutine());

        _battleUI.UpdateDropList();
    }

    /// <summary>
    /// Same independent rolls as the raid boss, over the floor's table, but RelicChip items are
    /// skipped.
    /// </summary>
    public void DropItemForgottenDungeon(int dungeonIndex)
    {
        SkillStat totalStat = playerData.totalSkillStat;
        SkillStat relicStat = DataCalculator.Common.GetTotalRelicSkillStat();

        FORGOTTEN_DUNGEON_DATA fd = MonoSingleton<DataManager>.Instance.GetForgottenDungeonData(dungeonIndex);
        EquipmentOption eo = DataCalculator.Common.GetTotalEquipmentOption();

        PLAY_MODE_SKILL_DATA pmd = MonoSingleton<DataManager>.Instance.GetPlayModeSkillData(UserDataAccessor.currentUser.modeIndex);

        for (int i = 0; i < fd.dropChance.Length; i++)
        {
            if (DataCalculator.Common.GetRandomSuccess((int)fd.dropChance[i]))
            {
                int num = (int)fd.dropDBNum[i];
                int value = (int)fd.dropValue[i];

                ITEM_DATA id = MonoSingleton<DataManager>.Instance.GetItemData((int)fd.dropDBNum[i]);

                if (id.index == "RelicChip")
                    continue;
                    
                StartCoroutine(_battleUI.DropItem(num, value));
            }
        }

        StartCoroutine(_battleUI.AcquireRewardCoroutine());

        _battleUI.UpdateDropList();
    }

    /// <summary>
    /// Items are rolled as for the dungeon, then a second table of equipment rolls follows. An
    /// equipment number of 0 is an empty entry and gives nothing.
    /// </summary>
    public void DropItemBifSlave(int slaveIndex)
    {
        SkillStat totalStat = playerData.totalSkillStat;
        SkillStat relicStat = DataCalculator.Common.GetTotalRelicSkillStat();

        BIF_BOSS_DATA bd = MonoSingleton<DataManager>.Instance.GetBifBossData(slaveIndex);
        EquipmentOption eo = DataCalculator.Common.GetTotalEquipmentOption();

        PLAY_MODE_SKILL_DATA pmd = MonoSingleton<DataManager>.Instance.GetPlayModeSkillData(UserDataAccessor.currentUser.modeIndex);

        for (int i = 0; i < bd.dropChance.Length; i++)
        {
            if (DataCalculator.Common.GetRandomSuccess(bd.dropChance[i]))
            {
                int num = bd.dropDBNum[i];
                int value = bd.dropValue[i];

                ITEM_DATA id = MonoSingleton<DataManager>.Instance.GetItemData(bd.dropDBNum[i]);

                if (id.index == "RelicChip")
                    continue;

                StartCoroutine(_battleUI.DropItem(num, value));
            }
        }

        for (int i = 0; i < bd.dropEquipChance.Length; i++)
        {
            if (DataCalculator.Common.GetRandomSuccess(bd.dropEquipChance[i]))
            {
                int num = bd.dropEquipDBNum[i];

                if(num != 0)
                    StartCoroutine(_battleUI.DropEquipment(num, 0));
            }
        }

        StartCoroutine(_battleUI.AcquireRewardCoroutine());

        _battleUI.UpdateDropList();
    }

    /// <summary>
    /// Client-side reward for a normal-play kill: magi on the field's last wave, gold on every
    /// wave, and item rolls from the boss, half-boss or regular table.
    /// </summary>
    public void DropItem()
    {
        SkillStat totalStat = playerData.totalSkillStat;
        SkillStat relicStat = DataCalculator.Common.GetTotalRelicSkillStat();

        FIELD_DATA fd = MonoSingleton<DataManager>.Instance.GetFieldData(DataCalculator.Common.GetFieldNum((int)UserDataAccessor.currentUser.currentStageValue));
        EquipmentOption eo = DataCalculator.Common.GetTotalEquipmentOption();

        PLAY_MODE_SKILL_DATA pmd = MonoSingleton<DataManager>.Instance.GetPlayModeSkillData(UserDataAccessor.currentUser.modeIndex);

        if (UserDataAccessor.currentUser.currentWave == fd.waveCount)
        {
            int baseMagi = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StageMagi"));
            float ratio = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StageMagiRatio"));
            int addedMagi = MonoSingleton<BattleManager>.Instance.GetPurchaseBuffValue("SoulUp");

            if (DataCalculator.Common.GetFeatherLevel() > 0)
            {
                GOD_WING_PSKILL_DATA gd = MonoSingleton<DataManager>.Instance.GetGodWingPSkillData(DataCalculator.Common.GetFeatherLevel());
                addedMagi += gd.value;
            }

            // Base 10, ratio 0.1, stage 21: 10 + (int)(10 × 20 × 0.1) = 30. A 50% bonus adds
            // (int)(30 × 50 / 100) = 15, so 45 in all.
            int currentMagi = baseMagi + (int)(baseMagi * ((int)UserDataAccessor.currentUser.currentStageValue - 1) * ratio);

            // The bonus percent adds the SoulUp purchase, the god-wing passive for the feather
            // level, the self and relic Magi stats, and the Magi play mode scaled by mode level.
            float percent = addedMagi + totalStat.GetValue(ESkillTarget.Self, ESkillStat.Magi) + relicStat.GetValue(ESkillTarget.Squad, ESkillStat.Magi);

            if (pmd.type == ESkillStat.Magi)
            {
                percent += pmd.value + (pmd.ratio * (UserDataAccessor.currentUser.modeLevel - 1));
            }

            currentMagi += (int)(currentMagi * percent / 100);
            _battleUI.AcquireFeather(currentMagi);
        }
        else
        {

        }

        double gold = 0;

        // Gold source: boss gold on the last wave, gold2 on stages ending in 6 to 9, gold1
        // otherwise. Each is raised by the equipment GainGold option as a percent: 100 gold with
        // option 20 gives 120.
        if (UserDataAccessor.currentUser.currentWave == fd.waveCount)
            gold = fd.bossGoldValue + fd.bossGoldValue * DataCalculator.Common.GetTotalEquipmentOption().option[(int)EItemOptionType.GainGold] * 100 / 10000.0;
        else if (UserDataAccessor.currentUser.currentStageValue % 10 > 5)
            gold = fd.gold2Value + fd.gold2Value * DataCalculator.Common.GetTotalEquipmentOption().option[(int)EItemOptionType.GainGold] * 100 / 10000.0;
        else
            gold = fd.gold1Value + fd.gold1Value * DataCalculator.Common.GetTotalEquipmentOption().option[(int)EItemOptionType.GainGold] * 100 / 10000.0;

        // goldRate adds the GoldUp purchase, squad and self GoldDrop stats, active GoldDrop buffs,
        // relic GoldDrop, the G_Buff count while a gold buff runs, and the GoldDrop play mode.
        // Fractional buff sums are cut to an int. 120 gold at rate 50 gives 180.
        int goldRate = (int)(MonoSingleton<BattleManager>.Instance.GetPurchaseBuffValue ("GoldUp") + totalStat.GetValue(ESkillTarget.Squad, ESkillStat.GoldDrop) + MonoSingleton<BattleManager>.Instance.playerData.GetGoldRate()) + relicStat.GetValue(ESkillTarget.Squad, ESkillStat.GoldDrop);

        goldRate += totalStat.GetValue(ESkillTarget.Self, ESkillStat.GoldDrop);

        if(UserDataAccessor.currentUser.goldBufStartTimeValue != 0)
        {
            goldRate += (int)MonoSingleton<DataManager>.Instance.GetShopData("G_Buff").count;
        }

        if (pmd.type == ESkillStat.GoldDrop)
        {
            goldRate += (int)(pmd.value + (pmd.ratio * (UserDataAccessor.currentUser.modeLevel - 1)));
        }

        gold += gold * goldRate / 100;

        StartCoroutine(_battleUI.DropItem(0, gold));
        _battleUI.SetGold(gold);

        // The last wave on a stage ending in 0 rolls the boss table, other last waves the
        // half-boss table, and earlier waves the regular table. This matches how GetEnemy chose
        // the enemy.
        if (UserDataAccessor.currentUser.currentWave == fd.waveCount)
        {
            if (UserDataAccessor.currentUser.currentStageValue % 10 == 0)
            {
                for (int i = 0; i < fd.bossDropChance.Length; i++)
                {
                    if (DataCalculator.Common.GetRandomSuccess((int)fd.bossDropChance[i]))
                    {
                        int num = (int)fd.bossDropDBNum[i];
                        int value = (int)fd.bossDropValue[i];

                        StartCoroutine(_battleUI.DropItem(num, value));
                    }
                }
            }
            else
            {
                for (int i = 0; i < fd.halfBossDropChance.Length; i++)
                {
                    if (DataCalculator.Common.GetRandomSuccess((int)fd.halfBossDropChance[i]))
                    {
                        int num = (int)fd.halfBossDropDBNum[i];
                        int value = (int)fd.halfBossDropValue[i];

                        StartCoroutine(_battleUI.DropItem(num, value));
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < fd.dropChance.Length; i++)
            {
                if (DataCalculator.Common.GetRandomSuccess((int)fd.dropChance[i]))
                {
                    int num = (int)fd.dropDBNum[i];
                    int value = (int)fd.dropValue[i];

                    StartCoroutine(_battleUI.DropItem(num, value));
                }
            }
        }

        StartCoroutine(_battleUI.AcquireRewardCoroutine());
        _battleUI.UpdateDropList();
    }

    /// <summary>
    /// Parks the battle in WaitSelectPlayMode and shows mode selection. VIP users choose in the UI.
    /// Others get a random mode index from 1 to 4 (Random.Range(0, 4) excludes 4, then +1), sent as
    /// mode_select; the reply's index replaces it before the UI shows it. WaitSelectPlayModeEnd
    /// resumes the wait for the next enemy.
    /// </summary>
    public void WaitSelectPlayMode()
    {
        if (UserDataAccessor.currentUser.vip)
        {
            state = BattleState.WaitSelectPlayMode;
            _battleUI.playModeUI.gameObject.SetActive(true);
            _battleUI.playModeUI.SetWaitSelect();
            _battleUI._nodeLoading.gameObject.SetActive(false);
        }
        else
        {
            if (request)
                return;
            request = true;
            state = BattleState.WaitSelectPlayMode;
            _battleUI._nodeLoading.gameObject.SetActive(true);
            UserDataAccessor.currentUser.modeIndex = UnityEngine.Random.Range(0, 4) + 1;

            LogEventRequest requestLogEvent = new LogEventRequest();
            requestLogEvent.SetEventKey("mode_select");
            requestLogEvent.SetEventAttribute("modeIndex", UserDataAccessor.currentUser.modeIndex);

            requestLogEvent.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    request = false;
                    string json = response.ScriptData.JSON;
                    ResponseModeSelect rd = JsonUtility.FromJson<ResponseModeSelect>(json);
                    UserDataAccessor.currentUser.modeIndex = rd.modeIndex;
                    _battleUI.playModeUI.gameObject.SetActive(true);
                    _battleUI.playModeUI.SetNoVip();
                    _battleUI._nodeLoading.gameObject.SetActive(false);
                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                }
                else
                {
                    Debug.Log("Error Saving Player Data...");
                    Debug.Log(response.Errors.GetString("error"));
                    request = false;
                    if (response.Errors.GetString("error") != string.Empty)
                    {
                        foreach (KeyValuePair<string, object> kvPair in response.Errors.BaseData)
                        {
                            Debug.Log(string.Format("{0} : {1}", kvPair.Key, kvPair.Value));

                            if (kvPair.Key == "error")
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
                            }
                            else
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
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

    public void WaitSelectPlayModeEnd()
    {
        // Next enemy after 0.5 s.
        state = BattleState.WaitEnemy;
        SetEnemyWaitTime(0.5f);
    }

    /// <summary>
    /// Returns to WaitEnemy. When the max stage equals the RaidStage script value exactly, a toast
    /// is shown, then the stage UI for the current stage.
    /// </summary>
    public void StoryEnd()
    {
        state = BattleState.WaitEnemy;
        Debug.Log("storyEnd " + UserDataAccessor.currentUser.maxStageValue + "==" + (int)(float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RaidStage")))
            );
        if (UserDataAccessor.currentUser.maxStageValue == (int)(float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RaidStage"))))
        {
            ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_158"), 2f);
        }
        _battleUI.ShowStageSceneUI((int)UserDataAccessor.currentUser.currentStageValue);
    }
    public void UpdateCharacterList()
    {
        _battleUI.InitializeCharacterList();
    }

    public void ShowSelectCharacter(int slotIndex)
    {
        _battleUI.ShowSelectCharacter(slotIndex);
    }

    public void ShowSelectCharacterEnter(uint id)
    {
        _battleUI.ShowSelectCharacterEnter(id);
    }

    public void OnSquadAdd(uint id)
    {
        _battleUI.OnSquadAdd(id);
    }

    public void OnSquadInsert(int index)
    {
        _battleUI.OnSquadInsert(index);
        _battleUI.OnBtnCharacter();

        SquadChange();
    }

    /// <summary>
    /// After the squad changes, the slot models and player stats are rebuilt, the slot is saved and
    /// the squad array is sent as JSON in a SquadChange event.
    /// </summary>
    public void SquadChange()
    {
        _battleUI.SquadChange();
        InitializeCharacter();
        playerData.Refresh();

        Singleton<GameConfigManager>.Instance.SaveCharacterSlot();

        MonoSingleton<PlayfabManager>.Instance.SendEvent("SquadChange", JsonUtility.ToJson(UserDataAccessor.currentUser.squad));
    }

    /// <summary>
    /// Starts a character skill. It checks SP, starts the cast timer that freezes combat, pauses
    /// the enemy, spends the SP and shows the skill description. It returns false with a toast when
    /// SP is short, and false at once for an unknown character. ApplyCharacterSkill, a separate
    /// call, applies the effect and neither checks nor spends SP.
    /// </summary>
    public bool UseCharacterSkill(uint id)
    {
        CharacterInfo c = UserDataAccessor.currentUser.GetCharacterInfo(id);

        if (c == null)
            return false;

        SKILL_DATA skillData = MonoSingleton<DataManager>.Instance.GetSkillData(c.activeSkill);

        if (playerData.sp >= skillData.sp)
        {
            castingTime = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SkillCasting"));

            if (enemy != null)
            {
                enemy.Pause();
            }
            playerData.sp -= skillData.sp;
            UserDataAccessor.currentUser.sp = playerData.sp;
            _battleUI.ShowSkillDescription(c.activeSkill, c.dbNum, c);
            return true;
        }
        else
        {
           _battleUI.ShowToast("SP " + skillData.sp + MonoSingleton<TextManager>.Instance.GetText("Ares_86"), 2f);
            return false;
        }
    }

    /// <summary>
    /// True only in a combat state and with enough SP. It does not look at the cooldown in
    /// activeSkillTime or at the cast timer.
    /// </summary>
    public bool IsCharacterSkillAvailable(uint id)
    {
        if (state != BattleState.Battle && state != BattleState.BattleRaid && state != BattleState.BattleForgottenDungeon && state != BattleState.BattleBifBoss)
        {
            return false;
        }

        CharacterInfo c = UserDataAccessor.currentUser.GetCharacterInfo(id);
        SKILL_DATA skillData = MonoSingleton<DataManager>.Instance.GetSkillData(c.activeSkill);
        return playerData.sp >= skillData.sp;
    }

    /// <summary>
    /// Applies a character's active skill and starts its cooldown in activeSkillTime. The first
    /// matching branch wins: GoldDrop skills always become a player buff; instant Enemy-target
    /// skills act on the enemy at once; timed Enemy-target ones debuff it; Squad Sp restores SP;
    /// other timed skills buff the player; other instant Attack skills heal the player.
    /// </summary>
    public void ApplyCharacterSkill(uint id)
    {
        CharacterInfo c = UserDataAccessor.currentUser.GetCharacterInfo(id);
        SKILL_DATA skillData = MonoSingleton<DataManager>.Instance.GetSkillData(c.activeSkill);
        c.activeSkillTime = skillData.coolTime;

        if (skillData.skillStat == ESkillStat.GoldDrop)
        {
            BuffData b = new BuffData();
            b.useCharacter = id;
            b.remainTime = skillData.skillDuration;
            b.skillDBnum = skillData.num;
            playerData.AddBuf(b);
        }
        else if (skillData.target == ESkillTarget.Enemy && skillData.skillDuration == 0)
        {
            // ccNum -1 means no CC. Otherwise the enemy gets a CC of the table duration, which
            // EnemyData.AddCC may resist.
            if (skillData.ccNum != -1)
            {
                CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(skillData.ccNum);
                CCData cc = new CCData();
                cc.ccDBNum = skillData.ccNum;
                cc.remainTime = ccData.duration;
                enemyData.AddCC(cc);
            }

            // Each hit of an instant skill gives AtkSp SP up front: AtkSp 2 with three hits adds
            // 6. Attack skills gain AtkSp once more per hit inside PlayerAttack.
            float atkSp = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AtkSp"));
            playerData.sp = Mathf.Min(playerData.maxSp, playerData.sp + atkSp * skillData.manyAtk);
            UserDataAccessor.currentUser.sp = playerData.sp;

            double damage = 0;

            switch (skillData.skillStat)
            {
                // Ac, Mr and Defence skills deal fixed damage, value percent of the caster's own
                // AC and/or MR, and skip enemy defence. AC 200 plus MR 100 at value 150 gives 450
                // on each of manyAtk hits.
                case ESkillStat.Ac:
                    damage = DataCalculator.Character.GetAC(c.id) * (int)(skillData.value * 100) / 10000.0;
                    break;
                case ESkillStat.Mr:
                    damage = DataCalculator.Character.GetMR(c.id) * (int)(skillData.value * 100) / 10000.0;
                    break;
                case ESkillStat.Hp:
                    break;
                case ESkillStat.Sp:
                    break;
                // Attack and Tap skills hit manyAtk times through PlayerAttack or PlayerTap at
                // value percent, so all their modifiers apply.
                case ESkillStat.Attack:
                    for (int i = 0; i < skillData.manyAtk; i++)
                    {
                        PlayerAttack(c.id, true, skillData.skillID, skillData.value);
                    }
                    break;
                case ESkillStat.Attack_Type:
                    break;
                case ESkillStat.Attack_Speed:
                    break;
                case ESkillStat.Tap:
                    for (int i = 0; i < skillData.manyAtk; i++)
                    {
                        PlayerTap(true, skillData.value);
                    }
                    break;
                case ESkillStat.Defence:
                    damage = (DataCalculator.Character.GetAC(c.id) + DataCalculator.Character.GetMR(c.id)) * (int)(skillData.value * 100) / 10000.0;
                    break;
                case ESkillStat.GoldDrop:
                    break;
                case ESkillStat.Damage:
                    break;
                case ESkillStat.Boss_Attack:
                    break;
                case ESkillStat.Purity:
                    break;
                case ESkillStat.TapDefenceHole:
                    break;
                case ESkillStat.TapCritical:
                    break;
                case ESkillStat.Critical:
                    break;
                case ESkillStat.CriticalDamage:
                    break;
                case ESkillStat.Fire:

                    break;
                case ESkillStat.Ice:

                    break;
                case ESkillStat.StunRes:

                    break;
                case ESkillStat.ADRes:

                    break;
                case ESkillStat.MDRes:

                    break;
                case ESkillStat.Magi:

                    break;
                case ESkillStat.DefenceHole:

                    break;
                case ESkillStat.AcHole:

                    break;
                case ESkillStat.MrHole:

                    break;
                case ESkillStat.None:

                    break;
                default:
                    break;
            }

            CHARACTER_DATA cd = MonoSingleton<DataManager>.Instance.GetCharacterData(c.dbNum);

            if (damage > 0)
            {
                for (int i = 0; i < skillData.manyAtk; i++)
                {
                    _battleUI.EnemyReceiveDamage(damage, cd.attackType, false, true, skillData.skillID, id);
                }
            }
        }
        else if (skillData.target == ESkillTarget.Enemy)
        {
            BuffData b = new BuffData();
            b.useCharacter = id;
            b.remainTime = skillData.skillDuration;
            b.skillDBnum = skillData.num;
            enemyData.AddBuf(b);
        }
        else if (skillData.skillStat == ESkillStat.Sp && skillData.target == ESkillTarget.Squad)
        {
            // Squad Sp skills restore a flat amount of SP, cut to an int and capped at maxSp.
            playerData.sp = Mathf.Min(playerData.maxSp, playerData.sp + (int)skillData.value);
            UserDataAccessor.currentUser.sp = playerData.sp;
        }
        else if (skillData.skillDuration > 0)
        {
            BuffData b = new BuffData();
            b.useCharacter = id;
            b.remainTime = skillData.skillDuration;
            b.skillDBnum = skillData.num;
            playerData.AddBuf(b);
        }
        else if (skillData.skillDuration == 0)
        {
            if (skillData.skillStat == ESkillStat.Attack)
            {
                // The heal is value percent of the caster's attack: value 30 with attack 1000
                // heals 300, capped at max HP.
                playerData.currentHP += (int)(skillData.value * 100) * DataCalculator.Character.GetAttack(id) / 10000.0;
                if (playerData.currentHP > playerData.maxHP)
                    playerData.currentHP = playerData.maxHP;
            }
        }
        else
        {
            Debug.LogError("Not ApplySkill Check!!!!!!!!!!!!!!");
        }

        // A kill with the Spirit skill adds to the caster's kill count. Its id is then sent with the next
        // next_wave request.
        if (enemy != null && enemy.IsDead())
        {
            if (skillData.skillID == (int)ESkillID.Spirit)
            {
                c.killCountValue = c.killCountValue + 1;
                killCharacterID = c.id;
            }
        }

        // Stats are recomputed on both sides, so new buffs and debuffs take effect this step.
        playerData.UpdateStat();
        enemyData.UpdateStat();

        MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Skill);

        // animSkill is indexed by skillID - 1, so skill IDs start at 1 and must fit the array.
        MonoSingleton<BattleManager>.Instance._battleUI.animSkill[skillData.skillID - 1].gameObject.SetActive(true);

        // Multi-hit skills play the level animation named l plus skillLevel. Single-hit ones pick
        // a named animation by skill ID, or the default animation.
        if (skillData.manyAtk > 1)
        {
            Spine.TrackEntry entry = MonoSingleton<BattleManager>.Instance._battleUI.animSkill[skillData.skillID - 1].state.SetAnimation(0, "l" + skillData.skillLevel, false);
        }
        else
        {
            switch (skillData.skillID)
            {
                case 10:
                    MonoSingleton<BattleManager>.Instance._battleUI.animSkill[skillData.skillID - 1].state.SetAnimation(0, "attack speed up", false);
                    break;
                case 13:
                    MonoSingleton<BattleManager>.Instance._battleUI.animSkill[skillData.skillID - 1].state.SetAnimation(0, "attack down", false);
                    break;
                case 21:
                    MonoSingleton<BattleManager>.Instance._battleUI.animSkill[skillData.skillID - 1].state.SetAnimation(0, "attack up", false);
                    break;
                case 22:
                    MonoSingleton<BattleManager>.Instance._battleUI.animSkill[skillData.skillID - 1].state.SetAnimation(0, "defence down", false);
                    break;
                case 23:
                    MonoSingleton<BattleManager>.Instance._battleUI.animSkill[skillData.skillID - 1].state.SetAnimation(0, "hp down", false);
                    break;
                case 24:
                    MonoSingleton<BattleManager>.Instance._battleUI.animSkill[skillData.skillID - 1].state.SetAnimation(0, "defence down", false);
                    break;
                case 26:
                    MonoSingleton<BattleManager>.Instance._battleUI.animSkill[skillData.skillID - 1].state.SetAnimation(0, "sp up", false);
                    break;
                case 27:
                    MonoSingleton<BattleManager>.Instance._battleUI.animSkill[skillData.skillID - 1].state.SetAnimation(0, "attack down", false);
                    break;
                default:
                    MonoSingleton<BattleManager>.Instance._battleUI.animSkill[skillData.skillID - 1].state.SetAnimation(0, "animation", false);
                    break;
            }
        }

    }

    /// <summary>
    /// Maps the summed grades of the squad members of one job to a job-skill level: 6 → 1, 9 → 2,
    /// 12 → 3, 15 → 4, 18 or more → 5, and below 6 → 0. Two Priests of grade 4 and 3 sum to 7,
    /// which is level 1.
    /// </summary>
    public int GetJobSkillLevel(EJob job)
    {
        int jobGrade = GetTotalJobGrade(job);

        if (jobGrade >= 18)
            return 5;

        if (jobGrade >= 15)
            return 4;

        if (jobGrade >= 12)
            return 3;

        if (jobGrade >= 9)
            return 2;

        if (jobGrade >= 6)
            return 1;

        return 0;
    }

    /// <summary>
    /// Sums grade over the occupied squad slots whose character has this job.
    /// </summary>
    public int GetTotalJobGrade(EJob job)
    {
        int grade = 0;
        for (int i = 0; i < UserDataAccessor.currentUser.squad.Length; i++)
        {
            uint id = UserDataAccessor.currentUser.squad[i];

            if (id != 0)
            {
                CharacterInfo c = UserDataAccessor.currentUser.GetCharacterInfo(id);
                CHARACTER_DATA cd = MonoSingleton<DataManager>.Instance.GetCharacterData(c.dbNum);

                if (cd.job == job)
                {
                    grade += c.grade;
                }
            }
        }

        return grade;
    }


    public void OnSelectCharacterIcon(uint id)
    {
        _battleUI.OnSelectCharacterIcon(id);
    }

    public void ShowToast(string text, float time = 2f)
    {
        _battleUI.ShowToast(text, time);
    }

    public void RefreshCharacterList()
    {
        _battleUI.InitializeCharacterList();
        _battleUI.RefreshCharacterList();
        _battleUI._suqadUI.Initialize();
    }

    /// <summary>
    /// Reset(true) runs before the index is set, because Reset clears whichever mode index is
    /// already set. This order keeps the new index.
    /// </summary>
    public void StartRaid(int raidIndex)
    {
        Reset(true);
        selectedRaidIndex = raidIndex;
        _battleUI.StartRaid();
    }

    /// <summary>
    /// Same order as StartRaid: reset first, then select the slave.
    /// </summary>
    public void StartBifSlave(int slaveIndex)
    {
        Reset(true);
        selectedBifSlaveIndex = slaveIndex;
        _battleUI.StartBifSlave();
    }

    /// <summary>
    /// Same order as StartRaid: reset first, then select the floor.
    /// </summary>
    public void StartForgottenDungeon(int floor)
    {
        Reset(true);
        selectedForgottenDungeonIndex = floor;
        _battleUI.StartForgottenDungeon();
    }

    /// <summary>
    /// -1 means no raid; any other value counts as a raid.
    /// </summary>
    public bool IsBossRaid()
    {
        if (selectedRaidIndex != -1)
        {
            return true;
        }
        return false;
    }
    public bool IsForgottenDungeon()
    {
        if (selectedForgottenDungeonIndex != -1)
        {
            return true;
        }
        return false;
    }

    public bool IsBifSlave()
    {
        if (selectedBifSlaveIndex != -1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Bonus from a purchased shop item, looked up by its shop index. It walks the purchase list
    /// from the end, so Remove leaves the unvisited entries in place, and it returns at the first
    /// match. Timed items give count while their cooldown window lasts and are removed once it has
    /// passed. Items with coolTime 0 or less give count times the number bought: 5 × 3 = 15.
    /// </summary>
    public int GetPurchaseBuffValue(string index)
    {
        SHOP_DATA sd = MonoSingleton<DataManager>.Instance.GetShopData(index);

        for (int i = UserDataAccessor.currentUser.shopPurchaseInfo.Count - 1; i >= 0; i--)
        {
            ShopPurchaseInfo spi = UserDataAccessor.currentUser.shopPurchaseInfo[i];
            if (spi.dbnumValue == sd.num)
            {
                DateTime dt = new DateTime(spi.recentBuyTimeValue);
                dt = dt.AddSeconds(sd.coolTime);

                System.TimeSpan timeSpan = TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), dt);

                if (sd.coolTime > 0)
                {
                    if (timeSpan.TotalSeconds > 0)
                    {
                        return (int)sd.count;
                    }
                    else
                    {
                        UserDataAccessor.currentUser.shopPurchaseInfo.Remove(spi);
                    }
                }
                else
                {
                    return (int)sd.count * (int)spi.buyCountValue;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// A running buff or debuff. useCharacter is the caster id, 0 when an enemy cast it, and
    /// skillDBnum points to the skill data. additionalTimer counts toward the next whole-second HP
    /// tick.
    /// </summary>
    public class BuffData
    {
        public uint useCharacter;
        public int skillDBnum;
        public float remainTime;

        public float additionalTimer;
    }

    /// <summary>
    /// A crowd-control effect by CC table number. count records how many damage ticks a burn has
    /// dealt so far.
    /// </summary>
    public class CCData
    {
        public int ccDBNum;
        public float remainTime;
        public int count;
    }

    /// <summary>
    /// The squad's shared combat state: one HP pool, defences, tap damage, SP, the tap gauge, and
    /// lists of buffs and CC. Its stats are derived values that UpdateStat and Refresh recompute
    /// through DataCalculator.
    /// </summary>
    public class PlayerData
    {
        public List<BattleManager.BuffData> buffList = new List<BattleManager.BuffData>();
        public List<CCData> ccList = new List<CCData>();


        /// <summary>
        /// orgMaxHP is max HP before HP debuffs; Update derives maxHP from it on each step.
        /// </summary>
        public double orgMaxHP;
        public double maxHP;
        public double currentHP;

        public double ac;
        public double mr;
        public double tap;

        /// <summary>
        /// Scratch value: Refresh keeps the old max HP here, and Update the last squad heal.
        /// </summary>
        public double tempBI;
        public float sp;
        public float maxSp;
        /// <summary>
        /// Seconds toward the next SP regen; whole seconds are spent by UpdateCharacter.
        /// </summary>
        public float spRegenTimer;

        /// <summary>
        /// Manual taps toward the AutoTap goal; it is not raised while the auto window runs.
        /// </summary>
        public int tapCount;
        public float autoTapTimer;
        public float autoTouchTimer;

        public SkillStat totalSkillStat;

        public PlayerData()
        {
            tapCount = 0;
        }

        /// <summary>
        /// Full reset at battle start or on Reset: HP to full, defences and tap from base values,
        /// SP to StartSp, maxSp to Sp plus the SpUp purchase, and the auto-tap window closed. The
        /// buff and CC lists are left as they are.
        /// </summary>
        public void Initialize()
        {
            if (totalSkillStat == null)
            {
                totalSkillStat = new SkillStat();
            }

            tempBI = 0;

            maxHP = DataCalculator.Common.GetHP(EJob.None);
            orgMaxHP = maxHP;
            currentHP = maxHP;
            ac = DataCalculator.Common.GetAC(EJob.None);
            mr = DataCalculator.Common.GetMR(EJob.None);
            tap = DataCalculator.Common.GetTapDamage(EJob.None);

            autoTapTimer = 0;
            maxSp = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("Sp")) + MonoSingleton<BattleManager>.Instance.GetPurchaseBuffValue("SpUp");
            spRegenTimer = 0;
            sp = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartSp"));

            totalSkillStat = DataCalculator.Common.GetTotalPassiveSkillStat();
        }

        /// <summary>
        /// Recomputes max HP and keeps the gap to current HP the same when it grows: max 1000 →
        /// 1200 with 800 current gives 1000. When max shrinks, current is only clamped.
        /// </summary>
        public void Refresh()
        {
            tempBI = maxHP;
            maxHP = DataCalculator.Common.GetHP(EJob.None);
            orgMaxHP = maxHP;

            if (tempBI < maxHP)
            {
                currentHP += maxHP - tempBI;
            }

            if (currentHP > maxHP)
                currentHP = maxHP;
            UpdateStat();
        }

        /// <summary>
        /// Buffs and CC are walked from the end so that RemoveAt is safe inside the loop. Squad HP buffs
        /// heal their value as a percentage of max HP once per whole second.
        /// </summary>
        public void Update(float dt)
        {
            if (currentHP > maxHP)
                currentHP = maxHP;

            float add = 0;
            for (int i = buffList.Count - 1; i >= 0; i--)
            {
                buffList[i].remainTime -= dt;
                buffList[i].additionalTimer += dt;
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                if (sd.target == ESkillTarget.Squad && sd.skillStat == ESkillStat.Hp && buffList[i].additionalTimer >= 1)
                {
                    buffList[i].additionalTimer -= 1;
                    add += sd.value;
                }
                if (buffList[i].remainTime <= 0)
                {
                    buffList.RemoveAt(i);
                    Refresh();
                }
            }

            for (int i = ccList.Count - 1; i >= 0; i--)
            {
                CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(ccList[i].ccDBNum);

                // Burn (CC number 3) deals value percent of max HP once each time the whole
                // seconds left drop. A 3-second burn starts with 3 + 0 = 3 and no tick; at 2.9 s,
                // 2 + 0 ≠ 3 ticks and count becomes 1; at 1.9 s, 1 + 1 ≠ 3 ticks again. That makes
                // three ticks in all.
                if (ccData.num == 3)
                {
                    CCData cd = ccList[i];
                    if ((int)cd.remainTime + cd.count != ccData.duration)
                    {
                        cd.count++;
                        currentHP -= maxHP * ccData.value / 100.0;
                    }
                }

                ccList[i].remainTime -= dt;
                if (ccList[i].remainTime <= 0)
                {
                    ccList.RemoveAt(i);
                }
            }

            if (add > 0)
            {
                tempBI = maxHP * (int)(add * 100) / 10000.0;
                currentHP += tempBI;
                MonoSingleton<BattleManager>.Instance._battleUI.SetHeal(tempBI);
                if (currentHP > maxHP)
                {
                    currentHP = maxHP;
                }
            }

            float hp = 0;
            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                if (sd.skillStat == ESkillStat.Hp && sd.target == ESkillTarget.Enemy)
                {
                    hp += sd.value;
                }
            }

            // Enemy-cast Hp debuffs shrink max HP by their total percent: 20 turns 1000 into 800,
            // and current HP is clamped to it.
            maxHP = orgMaxHP - orgMaxHP * (int)(hp * 100) / 10000.0;

            if (currentHP > maxHP)
                currentHP = maxHP;
        }

        /// <summary>
        /// Recomputes passive stats and AC, MR and tap from buffs, refills each occupied squad
        /// model's data while keeping its attack timer, and refreshes the list UI for every slot,
        /// empty ones included.
        /// </summary>
        public void UpdateStat()
        {
            totalSkillStat = DataCalculator.Common.GetTotalPassiveSkillStat();
            SkillStat relicStat = DataCalculator.Common.GetTotalRelicSkillStat();
            ac = GetAC();
            mr = GetMR();
            tap = GetTap();
            for (int i = 0; i < UserDataAccessor.currentUser.squad.Length; i++)
            {
                uint id = UserDataAccessor.currentUser.squad[i];
                if (id != 0)
                {
                    CharacterModel cm = MonoSingleton<BattleManager>.Instance.characterList[i];
                    float old = cm.Data.attackTimer;
                    cm.FillData();
                    cm.Data.attackTimer = old;
                }
                MonoSingleton<BattleManager>.Instance._battleUI.RefreshCharacterList(UserDataAccessor.currentUser.squad[i], totalSkillStat, relicStat);
            }
        }

        /// <summary>
        /// CC table number 1 counts as stun here, 2 as ice and 3 as fire, matching the resistance
        /// checks in AddCC.
        /// </summary>
        public bool IsStun()
        {
            for (int i = 0; i < ccList.Count; i++)
            {
                CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(ccList[i].ccDBNum);

                if (ccData.num == 1)
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsIce()
        {
            for (int i = 0; i < ccList.Count; i++)
            {
                CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(ccList[i].ccDBNum);

                if (ccData.num == 2)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsFire()
        {
            for (int i = 0; i < ccList.Count; i++)
            {
                CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(ccList[i].ccDBNum);

                if (ccData.num == 3)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sum of active GoldDrop buff values, in percent.
        /// </summary>
        public float GetGoldRate()
        {
            float gold = 0;

            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);

                if (sd.skillStat == ESkillStat.GoldDrop)
                {
                    gold += sd.value;
                }
            }
            return gold;
        }

        double addedAD;
        double addedMD;

        double addedAC;
        double addedMR;
        double addedTap;

        /// <summary>
        /// Base attack damage plus Attack buffs as percentages: Self buffs take the caster's own
        /// AD, Squad and job buffs the matching base. Buffs whose caster lookup returns null are
        /// skipped. A base of 1000 with a 10% Squad buff gives 1100.
        /// </summary>
        public double GetAD()
        {
            addedAD = 0;
            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                CharacterInfo c = UserDataAccessor.currentUser.GetCharacterInfo(buffList[i].useCharacter);
                if (c == null)
                    continue;
                if (sd.skillStat == ESkillStat.Attack)
                {
                    switch (sd.target)
                    {
                        case ESkillTarget.Self:
                            addedAD += DataCalculator.Character.GetAD(c.id) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.Enemy:
                            break;
                        case ESkillTarget.Squad:
                            addedAD += DataCalculator.Common.GetAttackDamage(EJob.None) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyTanker:
                            addedAD += DataCalculator.Common.GetAttackDamage(EJob.Tanker) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyWarrior:
                            addedAD += DataCalculator.Common.GetAttackDamage(EJob.Warrior) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyMage:
                            addedAD += DataCalculator.Common.GetAttackDamage(EJob.Mage) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyRanger:
                            addedAD += DataCalculator.Common.GetAttackDamage(EJob.Ranger) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyPriest:
                            addedAD += DataCalculator.Common.GetAttackDamage(EJob.Priest) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyAD:
                            break;
                        case ESkillTarget.AllyMD:
                            break;
                        case ESkillTarget.EnemyAD:
                            break;
                        case ESkillTarget.EnemyMD:
                            break;
                        case ESkillTarget.None:
                            break;
                        default:
                            break;
                    }
                }
            }

            return DataCalculator.Common.GetAttackDamage(EJob.None) + addedAD;
        }
        /// <summary>
        /// Same rule as GetAD, for magic damage.
        /// </summary>
        public double GetMD()
        {
            addedMD = 0;
            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                CharacterInfo c = UserDataAccessor.currentUser.GetCharacterInfo(buffList[i].useCharacter);
                if (c == null)
                    continue;
                if (sd.skillStat == ESkillStat.Attack)
                {
                    switch (sd.target)
                    {
                        case ESkillTarget.Self:
                            addedMD += DataCalculator.Character.GetMD(c.id) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.Enemy:
                            break;
                        case ESkillTarget.Squad:
                            addedMD += DataCalculator.Common.GetMagicDamage(EJob.None) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyTanker:
                            addedMD += DataCalculator.Common.GetMagicDamage(EJob.Tanker) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyWarrior:
                            addedMD += DataCalculator.Common.GetMagicDamage(EJob.Warrior) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyMage:
                            addedMD += DataCalculator.Common.GetMagicDamage(EJob.Mage) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyRanger:
                            addedMD += DataCalculator.Common.GetMagicDamage(EJob.Ranger) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyPriest:
                            addedMD += DataCalculator.Common.GetMagicDamage(EJob.Priest) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyAD:
                            break;
                        case ESkillTarget.AllyMD:
                            break;
                        case ESkillTarget.EnemyAD:
                            break;
                        case ESkillTarget.EnemyMD:
                            break;
                        case ESkillTarget.None:
                            break;
                        default:
                            break;
                    }
                }
            }
            return DataCalculator.Common.GetMagicDamage(EJob.None) + addedMD;
        }

        /// <summary>
        /// Base AC plus Ac buffs as percentages, by the same rule as GetAD. totalStat and relicStat
        /// are computed here when not given, and only Self buffs use them.
        /// </summary>
        public double GetAC(SkillStat totalStat_ = null, SkillStat relicStat_ = null)
        {
            addedAC = 0;
            SkillStat totalStat;

            if (totalStat_ == null)
            {
                totalStat = DataCalculator.Common.GetTotalPassiveSkillStat();
            }
            else
            {
                totalStat = totalStat_;
            }

            SkillStat relicStat;

            if (relicStat_ == null)
            {
                relicStat = DataCalculator.Common.GetTotalRelicSkillStat();
            }
            else
            {
                relicStat = relicStat_;
            }

            for (int i = 0; i < buffList.Count; i++)
            {
                if (buffList[i] == null)
                    continue;
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                CharacterInfo c = UserDataAccessor.currentUser.GetCharacterInfo(buffList[i].useCharacter);
                if (c == null)
                    continue;

                if (sd.skillStat == ESkillStat.Ac)
                {
                    switch (sd.target)
                    {
                        case ESkillTarget.Self:
                            addedAC += DataCalculator.Character.GetAC(c.id, totalStat, relicStat) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.Enemy:
                            break;
                        case ESkillTarget.Squad:
                            addedAC += DataCalculator.Common.GetAC(EJob.None) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyTanker:
                            addedAC += DataCalculator.Common.GetAC(EJob.Tanker) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyWarrior:
                            addedAC += DataCalculator.Common.GetAC(EJob.Warrior) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyMage:
                            addedAC += DataCalculator.Common.GetAC(EJob.Mage) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyRanger:
                            addedAC += DataCalculator.Common.GetAC(EJob.Ranger) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyPriest:
                            addedAC += DataCalculator.Common.GetAC(EJob.Priest) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyAD:
                            break;
                        case ESkillTarget.AllyMD:
                            break;
                        case ESkillTarget.EnemyAD:
                            break;
                        case ESkillTarget.EnemyMD:
                            break;
                        case ESkillTarget.None:
                            break;
                        default:
                            break;
                    }
                }
            }
            return DataCalculator.Common.GetAC(EJob.None) + addedAC;
        }

        /// <summary>
        /// Same rule as GetAC, for MR.
        /// </summary>
        public double GetMR(SkillStat totalStat_ = null, SkillStat relicStat_ = null)
        {
            addedMR = 0;

            SkillStat totalStat;

            if (totalStat_ == null)
            {
                totalStat = DataCalculator.Common.GetTotalPassiveSkillStat();
            }
            else
            {
                totalStat = totalStat_;
            }

            SkillStat relicStat;

            if (relicStat_ == null)
            {
                relicStat = DataCalculator.Common.GetTotalRelicSkillStat();
            }
            else
            {
                relicStat = relicStat_;
            }


            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                CharacterInfo c = UserDataAccessor.currentUser.GetCharacterInfo(buffList[i].useCharacter);
                if (c == null)
                    continue;
                if (sd.skillStat == ESkillStat.Mr)
                {
                    switch (sd.target)
                    {
                        case ESkillTarget.Self:
                            addedMR += DataCalculator.Character.GetMR(c.id, totalStat, relicStat) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.Enemy:
                            break;
                        case ESkillTarget.Squad:
                            addedMR += DataCalculator.Common.GetMR(EJob.None) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyTanker:
                            addedMR += DataCalculator.Common.GetMR(EJob.Tanker) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyWarrior:
                            addedMR += DataCalculator.Common.GetMR(EJob.Warrior) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyMage:
                            addedMR += DataCalculator.Common.GetMR(EJob.Mage) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyRanger:
                            addedMR += DataCalculator.Common.GetMR(EJob.Ranger) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyPriest:
                            addedMR += DataCalculator.Common.GetMR(EJob.Priest) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyAD:
                            break;
                        case ESkillTarget.AllyMD:
                            break;
                        case ESkillTarget.EnemyAD:
                            break;
                        case ESkillTarget.EnemyMD:
                            break;
                        case ESkillTarget.None:
                            break;
                        default:
                            break;
                    }
                }
            }
            return DataCalculator.Common.GetMR(EJob.None) + addedMR;
        }
        /// <summary>
        /// Same rule as GetAC, for tap damage with Tap buffs.
        /// </summary>
        public double GetTap(SkillStat totalStat_ = null, SkillStat relicStat_ = null)
        {
            addedTap = 0;

            SkillStat totalStat;

            if (totalStat_ == null)
            {
                totalStat = DataCalculator.Common.GetTotalPassiveSkillStat();
            }
            else
            {
                totalStat = totalStat_;
            }

            SkillStat relicStat;

            if (relicStat_ == null)
            {
                relicStat = DataCalculator.Common.GetTotalRelicSkillStat();
            }
            else
            {
                relicStat = relicStat_;
            }

            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                CharacterInfo c = UserDataAccessor.currentUser.GetCharacterInfo(buffList[i].useCharacter);
                if (c == null)
                    continue;
                if (sd.skillStat == ESkillStat.Tap)
                {
                    switch (sd.target)
                    {
                        case ESkillTarget.Self:
                            addedTap += DataCalculator.Character.GetTap(c.id, totalStat, relicStat) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.Enemy:
                            break;
                        case ESkillTarget.Squad:
                            addedTap += DataCalculator.Common.GetTapDamage(EJob.None) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyTanker:
                            addedTap += DataCalculator.Common.GetTapDamage(EJob.Tanker) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyWarrior:
                            addedTap += DataCalculator.Common.GetTapDamage(EJob.Warrior) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyMage:
                            addedTap += DataCalculator.Common.GetTapDamage(EJob.Mage) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyRanger:
                            addedTap += DataCalculator.Common.GetTapDamage(EJob.Ranger) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyPriest:
                            addedTap += DataCalculator.Common.GetTapDamage(EJob.Priest) * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.AllyAD:
                            break;
                        case ESkillTarget.AllyMD:
                            break;
                        case ESkillTarget.EnemyAD:
                            break;
                        case ESkillTarget.EnemyMD:
                            break;
                        case ESkillTarget.None:
                            break;
                        default:
                            break;
                    }
                }
            }
            return DataCalculator.Common.GetTapDamage(EJob.None) + addedTap;
        }

        /// <summary>
        /// Rolls the matching resistance for CC 1, 2 or 3 and drops the CC when the roll succeeds.
        /// Otherwise an existing entry of the same number is replaced, which restarts its duration,
        /// or the CC is added.
        /// </summary>
        public void AddCC(CCData cc)
        {
            SkillStat skillStat = totalSkillStat;

            if (cc.ccDBNum == 1)
            {
                int r = skillStat.GetValue(ESkillTarget.Self, ESkillStat.StunRes);
                if (DataCalculator.Common.GetRandomSuccess(r))
                {
                    return;
                }
            }
            else if (cc.ccDBNum == 2)
            {
                int r = skillStat.GetValue(ESkillTarget.Self, ESkillStat.IceRes);
                if (DataCalculator.Common.GetRandomSuccess(r))
                {
                    return;
                }
            }
            else if (cc.ccDBNum == 3)
            {
                int r = skillStat.GetValue(ESkillTarget.Self, ESkillStat.FireRes);
                if (DataCalculator.Common.GetRandomSuccess(r))
                {
                    return;
                }
            }

            bool duplicate = false;
            for (int i = 0; i < ccList.Count; i++)
            {
                if (ccList[i].ccDBNum == cc.ccDBNum)
                {
                    ccList[i] = cc;
                    duplicate = true;
                }
            }

            if (!duplicate)
            {
                ccList.Add(cc);
            }
        }

        /// <summary>
        /// 0.5 while any ice CC is on, otherwise 1. Several ice entries still halve only once.
        /// </summary>
        public float AddedAttackSpeed()
        {
            float result = 1;

            for (int i = 0; i < ccList.Count; i++)
            {
                CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(ccList[i].ccDBNum);

                if (ccData.num == 2)
                {
                    result *= 0.5f;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Every entry with the same caster or the same skill ID is overwritten with the new buff;
        /// only when none matches is it appended. Refresh then recomputes max HP, and the summary
        /// UI shows the buff.
        /// </summary>
        public void AddBuf(BuffData data)
        {
            bool duplicate = false;
            SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(data.skillDBnum);
            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd2 = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);

                if (data.useCharacter == buffList[i].useCharacter || sd.skillID == sd2.skillID)
                {
                    buffList[i] = data;
                    duplicate = true;
                }
            }

            if (!duplicate)
            {
                buffList.Add(data);
            }
            Refresh();
            MonoSingleton<BattleManager>.Instance._battleUI._summaryUI.AddedBuf(data);

        }
    }
    /// <summary>
    /// Combat state of the current enemy. dbnum and the three mode flags choose which table GetAD,
    /// GetAC and the others read; the Initialize methods set them.
    /// </summary>
    public class EnemyData
    {
        public double orgMaxHP;
        public double maxHP;
        public double currentHP;

        public List<BuffData> buffList = new List<BuffData>();
        public List<CCData> ccList = new List<CCData>();

        public double ad;
        public double md;
        public double ac;
        public double mr;

        public bool isBoss;
        public bool isHalfBoss;

        int dbnum;
        bool isRaidBoss;
        bool isForgottenBoss;
        bool isBifBoss;

        public SkillStat skillStat;

        double addedAD;
        double addedMD;

        double addedAC;
        double addedMR;

        public EnemyData()
        {
            
        }

        /// <summary>
        /// Sets up a field monster. Half bosses get HalfBossHpMult, cut to two decimals: hp 1000 at
        /// 1.5 gives 1500. The cut from Hp debuffs and the passive Enemy Hp stat, less the
        /// monster's HPRes passives and clamped to 0–99, comes off current HP only. A cut of 30
        /// less 10 takes 20% of 1500, so the enemy starts at 1200.
        /// </summary>
        public void Initialize(int dbnum_, bool halfBoss)
        {
            isRaidBoss = false;
            isForgottenBoss = false;
            isBifBoss = false;

            if (skillStat == null)
            {
                skillStat = new SkillStat();
            }

            dbnum = dbnum_;
            MONSTER_DATA md = MonoSingleton<DataManager>.Instance.GetMonsterData(dbnum);
            maxHP = md.hp;

            isHalfBoss = halfBoss;

            if (halfBoss)
            {
                maxHP = maxHP * (int)(float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("HalfBossHpMult")) * 100) / 100.0;
            }

            SkillStat totalStat = DataCalculator.Common.GetTotalPassiveSkillStat();
            
            currentHP = maxHP;
            orgMaxHP = maxHP;

            float addedHp = 0;
            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                if (sd.skillStat == ESkillStat.Hp && sd.target == ESkillTarget.Enemy)
                {
                    addedHp += sd.value;
                }
            }
            skillStat = DataCalculator.Common.GetTotalPassiveSkillStat();
            addedHp += skillStat.GetValue(ESkillTarget.Enemy, ESkillStat.Hp);

            float ignoreHp = 0;

            for (int i = 0; i < md.passiveSkill.Length; i++)
            {
                if ( md.passiveSkill[i] != 0 &&  md.passiveSkill[i] != -1)
                {
                    PASSIVE_DATA pd = MonoSingleton<DataManager>.Instance.GetPassiveData( md.passiveSkill[i]);

                    if (pd.target == ESkillTarget.Squad && pd.skillStat == ESkillStat.HPRes)
                    {
                        ignoreHp += pd.value;
                    }
                }
            }

            addedHp -= ignoreHp;

            if (addedHp <= 0)
                addedHp = 0;

            if (addedHp >= 99)
                addedHp = 99;

            currentHP = currentHP - orgMaxHP * (int)(addedHp * 100) / 10000.0;


            // Only the attack value for the monster's attack type is computed.
            if (md.attackType == EAttackType.AD)
            {
                ad = GetAD();
            }
            else
            {
                this.md = GetMD();
            }
            ac = md.ac;
            mr = md.mr;
        }

        /// <summary>
        /// Same setup as Initialize from the raid boss table, with no half-boss multiplier.
        /// </summary>
        public void InitializeRaidBoss(int dbnum_)
        {
            isRaidBoss = true;
            isForgottenBoss = false;
            isBifBoss = false;
            dbnum = dbnum_;
            RAID_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetRaidBossData(dbnum);
            maxHP = md.hp;

            if (skillStat == null)
            {
                skillStat = new SkillStat();
            }

            skillStat = DataCalculator.Common.GetTotalPassiveSkillStat();
            currentHP = maxHP;
            orgMaxHP = maxHP;

            float addedHp = 0;
            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                if (sd.skillStat == ESkillStat.Hp && sd.target == ESkillTarget.Enemy)
                {
                    addedHp += sd.value;
                }
            }
            addedHp += skillStat.GetValue(ESkillTarget.Enemy, ESkillStat.Hp);

            float ignoreHp = 0;

            for (int i = 0; i < md.passiveSkill.Length; i++)
            {
                if (md.passiveSkill[i] != 0 && md.passiveSkill[i] != -1)
                {
                    PASSIVE_DATA pd = MonoSingleton<DataManager>.Instance.GetPassiveData(md.passiveSkill[i]);

                    if (pd.target == ESkillTarget.Squad && pd.skillStat == ESkillStat.HPRes)
                    {
                        ignoreHp += pd.value;
                    }
                }
            }

            addedHp -= ignoreHp;

            if (addedHp <= 0)
                addedHp = 0;

            if (addedHp >= 99)
                addedHp = 99;

            currentHP -= orgMaxHP * (int)(addedHp * 100) / 10000.0;

            if (md.attackType == EAttackType.AD)
            {
                ad = GetAD();
            }
            else
            {
                this.md = GetMD();
            }

            ac = md.ac;
            mr = md.mr;
        }

        /// <summary>
        /// Same setup as InitializeRaidBoss from the forgotten-dungeon boss table.
        /// </summary>
        public void InitializeForgottenDungeonBoss(int dbnum_)
        {
            isRaidBoss = false;
            isForgottenBoss = true;
            isBifBoss = false;
            dbnum = dbnum_;
            FORGOTTEN_DUNGEON_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(dbnum);
            maxHP = md.hp;

            if (skillStat == null)
            {
                skillStat = new SkillStat();
            }

            skillStat = DataCalculator.Common.GetTotalPassiveSkillStat();
            currentHP = maxHP;
            orgMaxHP = maxHP;

            float addedHp = 0;
            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                if (sd.skillStat == ESkillStat.Hp && sd.target == ESkillTarget.Enemy)
                {
                    addedHp += sd.value;
                }
            }
            addedHp += skillStat.GetValue(ESkillTarget.Enemy, ESkillStat.Hp);

            float ignoreHp = 0;

            for (int i = 0; i < md.passiveSkill.Length; i++)
            {
                if (md.passiveSkill[i] != 0 && md.passiveSkill[i] != -1)
                {
                    PASSIVE_DATA pd = MonoSingleton<DataManager>.Instance.GetPassiveData(md.passiveSkill[i]);

                    if (pd.target == ESkillTarget.Squad && pd.skillStat == ESkillStat.HPRes)
                    {
                        ignoreHp += pd.value;
                    }
                }
            }

            addedHp -= ignoreHp;

            if (addedHp <= 0)
                addedHp = 0;

            if (addedHp >= 99)
                addedHp = 99;

            currentHP -= orgMaxHP * (int)(addedHp * 100) / 10000.0;

            if (md.attackType == EAttackType.AD)
            {
                ad = GetAD();
            }
            else
            {
                this.md = GetMD();
            }

            ac = md.ac;
            mr = md.mr;
        }

        /// <summary>
        /// Same setup as InitializeRaidBoss from the bif boss table.
        /// </summary>
        public void InitializeBifBoss(int dbnum_)
        {
            isRaidBoss = false;
            isForgottenBoss = false;
            isBifBoss = true;
            dbnum = dbnum_;
            BIF_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetBifBossData(dbnum);
            maxHP = md.hp;

            if (skillStat == null)
            {
                skillStat = new SkillStat();
            }

            skillStat = DataCalculator.Common.GetTotalPassiveSkillStat();
            currentHP = maxHP;
            orgMaxHP = maxHP;

            float addedHp = 0;
            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                if (sd.skillStat == ESkillStat.Hp && sd.target == ESkillTarget.Enemy)
                {
                    addedHp += sd.value;
                }
            }
            addedHp += skillStat.GetValue(ESkillTarget.Enemy, ESkillStat.Hp);

            float ignoreHp = 0;

            for (int i = 0; i < md.passiveSkill.Length; i++)
            {
                if (md.passiveSkill[i] != 0 && md.passiveSkill[i] != -1)
                {
                    PASSIVE_DATA pd = MonoSingleton<DataManager>.Instance.GetPassiveData(md.passiveSkill[i]);

                    if (pd.target == ESkillTarget.Squad && pd.skillStat == ESkillStat.HPRes)
                    {
                        ignoreHp += pd.value;
                    }
                }
            }

            addedHp -= ignoreHp;

            if (addedHp <= 0)
                addedHp = 0;

            if (addedHp >= 99)
                addedHp = 99;

            currentHP -= orgMaxHP * (int)(addedHp * 100) / 10000.0;

            if (md.attackType == EAttackType.AD)
            {
                ad = GetAD();
            }
            else
            {
                this.md = GetMD();
            }

            ac = md.ac;
            mr = md.mr;
        }




        /// <summary>
        /// InitEnemy loads this enemy's resistances first. A resisted CC shows a resist text and is
        /// dropped, and a stun that lands stops the enemy's running skill. After that the same
        /// replace-or-add rule as PlayerData.AddCC applies.
        /// </summary>
        public void AddCC(CCData cc)
        {
            skillStat.InitEnemy(dbnum);

            if ( cc.ccDBNum == 1)
            {
                int r = skillStat.GetValue(ESkillTarget.Self, ESkillStat.StunRes);
                Debug.Log("Rate : " + r);
                if (DataCalculator.Common.GetRandomSuccess(r))
                {
                    Debug.Log("Resist");
                    MonoSingleton<BattleManager>.Instance._battleUI.SetCCResist(MonoSingleton<TextManager>.Instance.GetText("Ares_180"));
                    return;
                }
                else
                {
                    if (MonoSingleton<BattleManager>.Instance.enemy != null)
                    {
                        MonoSingleton<BattleManager>.Instance.enemy.StopSkill();
                    }
                }
            }
            else if(cc.ccDBNum == 2)
            {
                int r = skillStat.GetValue(ESkillTarget.Self, ESkillStat.IceRes);
                if (DataCalculator.Common.GetRandomSuccess(r))
                {
                    MonoSingleton<BattleManager>.Instance._battleUI.SetCCResist(MonoSingleton<TextManager>.Instance.GetText("Ares_181"));
                    return;
                }
            }
            else if (cc.ccDBNum == 3)
            {
                int r = skillStat.GetValue(ESkillTarget.Self, ESkillStat.FireRes);
                if (DataCalculator.Common.GetRandomSuccess(r))
                {
                    MonoSingleton<BattleManager>.Instance._battleUI.SetCCResist(MonoSingleton<TextManager>.Instance.GetText("Ares_182"));
                    return;
                }
            }

            bool duplicate = false;
            for (int i = 0; i < ccList.Count; i++)
            {
                if (ccList[i].ccDBNum == cc.ccDBNum)
                {
                    ccList[i] = cc;
                    duplicate = true;
                }
            }

            if (!duplicate)
            {
                ccList.Add(cc);
            }

        }

        /// <summary>
        /// Same buff, heal and burn ticks as PlayerData.Update, without the heal text. maxHP goes
        /// back to orgMaxHP on each step.
        /// </summary>
        public void Update(float time)
        {
            float add = 0;
            for (int i = buffList.Count - 1; i >= 0; i--)
            {                
                buffList[i].remainTime -= time;
                buffList[i].additionalTimer += time;
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                if (sd.target == ESkillTarget.Squad && sd.skillStat == ESkillStat.Hp && buffList[i].additionalTimer >= 1)
                {
                    buffList[i].additionalTimer -= 1;
                    add += sd.value;
                }
                if (buffList[i].remainTime <= 0)
                {
                    buffList.RemoveAt(i);
                    UpdateStat();
                }
            }

            for (int i = ccList.Count - 1; i >= 0; i--)
            {
                CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(ccList[i].ccDBNum);

                if (ccData.num == 3)
                {
                    CCData cd = ccList[i];
                    if ((int)cd.remainTime + cd.count != ccData.duration)
                    {
                        cd.count++;
                        currentHP -= maxHP * ccData.value / 100.0;
                    }
                }

                ccList[i].remainTime -= time;
                if (ccList[i].remainTime <= 0)
                {
                    ccList.RemoveAt(i);
                }
            }

            if (add > 0)
            {
                currentHP += maxHP * (int)(add * 100) / 10000.0;
                if (currentHP > maxHP)
                {
                    currentHP = maxHP;
                }
            }


            float hp = 0;

            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                if (sd.skillStat == ESkillStat.Hp && sd.target == ESkillTarget.Enemy)
                {
                    hp += sd.value;
                }
            }

            maxHP = orgMaxHP;

            if (currentHP > maxHP)
                currentHP = maxHP;
        }

        /// <summary>
        /// Recomputes the attack value for the enemy's attack type, and its AC and MR, from the
        /// table chosen by the mode flags.
        /// </summary>
        public void UpdateStat()
        {
            if (isRaidBoss)
            {
                RAID_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetRaidBossData(dbnum);
                if (md.attackType == EAttackType.AD)
                {
                    ad = GetAD();
                }
                else
                {
                    this.md = GetMD();
                }
            }
            else if (isForgottenBoss)
            {
                FORGOTTEN_DUNGEON_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(dbnum);
                if (md.attackType == EAttackType.AD)
                {
                    ad = GetAD();
                }
                else
                {
                    this.md = GetMD();
                }
            }
            else if (isBifBoss)
            {
                BIF_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetBifBossData(dbnum);
                if (md.attackType == EAttackType.AD)
                {
                    ad = GetAD();
                }
                else
                {
                    this.md = GetMD();
                }
            }
            else
            {
                MONSTER_DATA md = MonoSingleton<DataManager>.Instance.GetMonsterData(dbnum);
                if (md.attackType == EAttackType.AD)
                {
                    ad = GetAD();
                }
                else
                {
                    this.md = GetMD();
                }
            }

            ac = GetAC();
            mr = GetMR();
        }

        public bool IsStun()
        {
            for (int i = 0; i < ccList.Count; i++)
            {
                CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(ccList[i].ccDBNum);

                if (ccData.num == 1)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsIce()
        {
            for (int i = 0; i < ccList.Count; i++)
            {
                CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(ccList[i].ccDBNum);

                if (ccData.num == 2)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsFire()
        {
            for (int i = 0; i < ccList.Count; i++)
            {
                CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(ccList[i].ccDBNum);

                if (ccData.num == 3)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Base attack less Enemy-target Attack debuffs, capped at 99% and cut to two decimals,
        /// plus Self and Squad Attack buffs as percentages of base. The result is at least 1.
        /// Attack 500 with a 20% debuff gives 400.
        /// </summary>
        public double GetAD()
        {
            double orign = 0;

            if (isRaidBoss)
            {
                RAID_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetRaidBossData(dbnum);
                orign = md.attack;
            }
            else if (isForgottenBoss)
            {
                FORGOTTEN_DUNGEON_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(dbnum);
                orign = md.attack;
            }
            else if (isBifBoss)
            {
                BIF_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetBifBossData(dbnum);
                orign = md.attack;
            }
            else
            {
                MONSTER_DATA md = MonoSingleton<DataManager>.Instance.GetMonsterData(dbnum);
                orign = md.attack;
            }



            float addedReceiveRate = 0;

            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                if (sd.target == ESkillTarget.Enemy && sd.skillStat == ESkillStat.Attack)
                {
                    addedReceiveRate += sd.value;
                }
            }
            if (addedReceiveRate >= 99)
                addedReceiveRate = 99;

            double realReceiveDamage = orign - orign * (int)(addedReceiveRate * 100) / 10000.0;

            addedAD = 0;
            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                CharacterInfo c = UserDataAccessor.currentUser.GetCharacterInfo(buffList[i].useCharacter);
                if (c == null)
                    continue;
                if (sd.skillStat == ESkillStat.Attack)
                {
                    switch (sd.target)
                    {
                        case ESkillTarget.Self:
                            addedAD += orign * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.Enemy:
                            break;
                        case ESkillTarget.Squad:
                            addedAD += orign * (int)(sd.value * 100) / 10000.0;
                            break;
                        default:
                            break;
                    }
                }
            }

            realReceiveDamage += addedAD;

            if (realReceiveDamage <= 0)
            {
                realReceiveDamage = 1;
            }

            return realReceiveDamage;
        }

        /// <summary>
        /// Same rule as GetAD, for magic attack.
        /// </summary>
        public double GetMD()
        {
            double orign = 0;

            if (isRaidBoss)
            {
                RAID_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetRaidBossData(dbnum);
                orign = md.attack;
            }
            else if (isForgottenBoss)
            {
                FORGOTTEN_DUNGEON_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(dbnum);
                orign = md.attack;
            }
            else if (isBifBoss)
            {
                BIF_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetBifBossData(dbnum);
                orign = md.attack;
            }
            else
            {
                MONSTER_DATA md = MonoSingleton<DataManager>.Instance.GetMonsterData(dbnum);
                orign = md.attack;
            }

            float addedReceiveRate = 0;

            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                if (sd.target == ESkillTarget.Enemy && sd.skillStat == ESkillStat.Attack)
                {
                    addedReceiveRate += sd.value;
                }
            }

            if (addedReceiveRate >= 99)
                addedReceiveRate = 99;

            double realReceiveDamage = orign - orign * (int)(addedReceiveRate * 100) / 10000.0;

            addedMD = 0;
            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                CharacterInfo c = UserDataAccessor.currentUser.GetCharacterInfo(buffList[i].useCharacter);
                if (c == null)
                    continue;
                if (sd.skillStat == ESkillStat.Attack)
                {
                    switch (sd.target)
                    {
                        case ESkillTarget.Self:
                            addedMD += orign * (int)(sd.value * 100) / 10000.0;
                            break;
                        case ESkillTarget.Enemy:
                            break;
                        case ESkillTarget.Squad:
                            addedMD += orign * (int)(sd.value * 100) / 10000.0;
                            break;
                        default:
                            break;
                    }
                }
            }

            realReceiveDamage += addedMD;

            if (realReceiveDamage <= 0)
            {
                realReceiveDamage = 1;
            }

            return realReceiveDamage;
        }

        /// <summary>
        /// Base AC less Enemy-target Ac and Defence debuffs, capped at 99%, plus Self and Squad Ac
        /// buffs. orign is an int, so the math truncates: AC 33 with a 10% debuff loses 33 × 1000 /
        /// 10000 = 3, leaving 30.
        /// </summary>
        public double GetAC()
        {
            int orign = 0;

            if (isRaidBoss)
            {
                RAID_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetRaidBossData(dbnum);
                orign = md.ac;
            }
            else if (isForgottenBoss)
            {
                FORGOTTEN_DUNGEON_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(dbnum);
                orign = md.ac;
            }
            else if (isBifBoss)
            {
                BIF_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetBifBossData(dbnum);
                orign = md.ac;
            }
            else
            {
                MONSTER_DATA md = MonoSingleton<DataManager>.Instance.GetMonsterData(dbnum);
                orign = md.ac;
            }

            float addedReceiveRate = 0;
            addedAC = 0;

            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                if (sd.target == ESkillTarget.Enemy && sd.skillStat == ESkillStat.Ac)
                {
                    addedReceiveRate += sd.value;
                }
                if (sd.target == ESkillTarget.Enemy && sd.skillStat == ESkillStat.Defence)
                {
                    addedReceiveRate += sd.value;
                }

                if (sd.target != ESkillTarget.Enemy && sd.target != ESkillTarget.EnemyMD && sd.target != ESkillTarget.EnemyAD && sd.skillStat == ESkillStat.Ac)
                {
                    switch (sd.target)
                    {
                        case ESkillTarget.Self:
                            addedAC += orign * (int)(sd.value * 100) / 10000;
                            break;
                        case ESkillTarget.Enemy:
                            break;
                        case ESkillTarget.Squad:
                            addedAC += orign * (int)(sd.value * 100) / 10000;
                            break;
                        default:
                            break;
                    }
                }
            }

            if (addedReceiveRate >= 99)
                addedReceiveRate = 99;

            return orign - orign * (int)(addedReceiveRate * 100) / 10000 + addedAC;
        }

        /// <summary>
        /// Same rule as GetAC, with Mr and Defence debuffs.
        /// </summary>
        public double GetMR()
        {
            int orign = 0;

            if (isRaidBoss)
            {
                RAID_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetRaidBossData(dbnum);
                orign = md.mr;
            }
            else if (isForgottenBoss)
            {
                FORGOTTEN_DUNGEON_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(dbnum);
                orign = md.mr;
            }
            else if (isBifBoss)
            {
                BIF_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetBifBossData(dbnum);
                orign = md.mr;
            }
            else
            {
                MONSTER_DATA md = MonoSingleton<DataManager>.Instance.GetMonsterData(dbnum);
                orign = md.mr;
            }

            float addedReceiveRate = 0;
            addedMR = 0;

            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                if (sd.target == ESkillTarget.Enemy && sd.skillStat == ESkillStat.Mr)
                {
                    addedReceiveRate += sd.value;
                }
                if (sd.target == ESkillTarget.Enemy && sd.skillStat == ESkillStat.Defence)
                {
                    addedReceiveRate += sd.value;
                }

                if (sd.target != ESkillTarget.Enemy && sd.target != ESkillTarget.EnemyMD && sd.target != ESkillTarget.EnemyAD && sd.skillStat == ESkillStat.Mr)
                {
                    switch (sd.target)
                    {
                        case ESkillTarget.Self:
                            addedMR += orign * (int)(sd.value * 100) / 10000;
                            break;
                        case ESkillTarget.Enemy:
                            break;
                        case ESkillTarget.Squad:
                            addedMR += orign * (int)(sd.value * 100) / 10000;
                            break;
                        default:
                            break;
                    }
                }
            }

            if (addedReceiveRate >= 99)
                addedReceiveRate = 99;

            return orign - orign * (int)(addedReceiveRate * 100) / 10000 + addedMR;
        }

        /// <summary>
        /// Replace-or-add as in PlayerData.AddBuf. Then the stats are recomputed and the HP cut
        /// from Hp debuffs is worked out, less the HPRes passives of this enemy's table and clamped
        /// to 0–99.
        /// </summary>
        public void AddBuf(BuffData data)
        {
            SKILL_DATA sd = MonoSingleton<DataManager>.Instance.GetSkillData(data.skillDBnum);

            bool duplicate = false;
            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd2 = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                
                if (data.useCharacter == buffList[i].useCharacter || sd.skillID == sd2.skillID)
                {
                    buffList[i] = data;
                    duplicate = true;
                }
            }

            if (!duplicate)
            {
                buffList.Add(data);
            }

            UpdateStat();

            float addedHp = 0;
            for (int i = 0; i < buffList.Count; i++)
            {
                SKILL_DATA sd2 = MonoSingleton<DataManager>.Instance.GetSkillData(buffList[i].skillDBnum);
                if (sd2.skillStat == ESkillStat.Hp && sd2.target == ESkillTarget.Enemy)
                {
                    addedHp += sd2.value;
                }
            }

            float ignoreHp = 0;

            if (isRaidBoss)
            {
                RAID_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetRaidBossData(dbnum);
                for (int i = 0; i < md.passiveSkill.Length; i++)
                {
                    if (md.passiveSkill[i] != 0 && md.passiveSkill[i] != -1)
                    {
                        PASSIVE_DATA pd = MonoSingleton<DataManager>.Instance.GetPassiveData(md.passiveSkill[i]);

                        if (pd.target == ESkillTarget.Squad && pd.skillStat == ESkillStat.HPRes)
                        {
                            ignoreHp += pd.value;
                        }
                    }
                }
            }
            else if (isForgottenBoss)
            {
                FORGOTTEN_DUNGEON_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(dbnum);
                for (int i = 0; i < md.passiveSkill.Length; i++)
                {
                    if (md.passiveSkill[i] != 0 && md.passiveSkill[i] != -1)
                    {
                        PASSIVE_DATA pd = MonoSingleton<DataManager>.Instance.GetPassiveData(md.passiveSkill[i]);

                        if (pd.target == ESkillTarget.Squad && pd.skillStat == ESkillStat.HPRes)
                        {
                            ignoreHp += pd.value;
                        }
                    }
                }
            }
            else if (isBifBoss)
            {
                BIF_BOSS_DATA md = MonoSingleton<DataManager>.Instance.GetBifBossData(dbnum);
                for (int i = 0; i < md.passiveSkill.Length; i++)
                {
                    if (md.passiveSkill[i] != 0 && md.passiveSkill[i] != -1)
                    {
                        PASSIVE_DATA pd = MonoSingleton<DataManager>.Instance.GetPassiveData(md.passiveSkill[i]);

                        if (pd.target == ESkillTarget.Squad && pd.skillStat == ESkillStat.HPRes)
                        {
                            ignoreHp += pd.value;
                        }
                    }
                }
            }
            else
            {
                MONSTER_DATA md = MonoSingleton<DataManager>.Instance.GetMonsterData(dbnum);

                for (int i = 0; i < md.passiveSkill.Length; i++)
                {
                    if (md.passiveSkill[i] != 0 && md.passiveSkill[i] != -1)
                    {
                        PASSIVE_DATA pd = MonoSingleton<DataManager>.Instance.GetPassiveData(md.passiveSkill[i]);

                        if (pd.target == ESkillTarget.Squad && pd.skillStat == ESkillStat.HPRes)
                        {
                            ignoreHp += pd.value;
                        }
                    }
                }
            }



            addedHp -= ignoreHp;

            if (addedHp <= 0)
                addedHp = 0;

            if (addedHp >= 99)
                addedHp = 99;

            // The HP cut, less the resistance and capped, applies only when the buff is new.
            // Refreshing an existing buff does not cut HP again.
            if (!duplicate)
            {
                maxHP = orgMaxHP;
                currentHP = currentHP - orgMaxHP * (int)(addedHp * 100) / 10000.0;
            }

            MonoSingleton<BattleManager>.Instance._battleUI._monsterUI.AddedBuf(data);
        }
    }
}
