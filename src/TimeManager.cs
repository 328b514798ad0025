/*
 * Keeps a game clock for the battle scene. _time is set by a server reply, by SetTime, or by the
 * PlayFab and NIST helpers, and once timeLoad is true Update advances it by unscaled frame time.
 * In BattleScene, on each frame after the first second since the last sync, Update compares the
 * clock's calendar day with the user's raid reset day. It keeps at most one raid_update_list
 * request pending through the request flag, and the same frame time is added to the user's
 * playedTime. Resuming from pause in BattleScene fetches the time again, and exceptions in Update
 * are reported as an event.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// 시간을 관리하는 기능을 가지고 있음.
/// </summary>
public class TimeManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only by the Instance getter, which finds an existing TimeManager in the scene or
    /// creates a GameObject holding one.
    /// </summary>
    static TimeManager instance = null;
    private float pauseTime;
    private bool timeLoad = false;
    /// <summary>
    /// True while a raid_update_list request is outstanding, so Update sends no second one.
    /// </summary>
    bool request;
    DateTime _time;
    public static TimeManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(TimeManager)) as TimeManager;
            }
            if (instance == null)
            {
                GameObject container = new GameObject("TimeManager");
                instance = container.AddComponent(typeof(TimeManager)) as TimeManager;
            }
            return instance;
        }
    }

    public void Awake()
    {
        // The object survives scene loads. If an instance is already recorded, this copy destroys
        // itself; Awake itself does not assign instance.
        DontDestroyOnLoad(gameObject);

        if (instance != null)
        {
            Destroy(gameObject);
        }
    }

    public void SetTime(long time)
    {
        // The argument is a tick count, not seconds, and timeLoad is left unchanged.
        _time = new DateTime(time);
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        // The clock is fetched again only on resume and only in BattleScene. Until that reply
        // arrives, the old value keeps advancing if timeLoad was already set.
        if (!pauseStatus)
        {
            if (SceneManager.GetActiveScene().name == "BattleScene")
            {
                InitializeTime();
            }
        }
    }
    public void Start()
    {
        timeLoad = false;
    }

    /// <summary>
    /// Unscaled seconds since the last InitializeTime or InitializeTimeCoroutine; the raid check
    /// waits until this reaches one.
    /// </summary>
    float _elapsedTime;
    public void InitializeTime()
    {
        _elapsedTime = 0.0f;

        new LogEventRequest().SetEventKey("getTime").Send((response) =>
        {

            if (!response.HasErrors)
            {
                string jsonData = response.ScriptData.JSON;
                ResponseTime data = JsonUtility.FromJson<ResponseTime>(jsonData);
                _time = new DateTime(TimeSupport.ConvertJSTimeToUnity(data.time)); //현재 시간
                Debug.Log(_time);
                timeLoad = true;
            }
            else
            {
                Debug.Log("Error Saving Player Data...");
                Debug.Log(response.Errors.GetString("error"));
                if (response.Errors.GetString("error") != string.Empty)
                {

                }
            }

        });
    }

    /// <summary>
    /// Starts a new server request and meanwhile falls back to the device clock. If that request
    /// succeeds, its callback later overwrites this value.
    /// </summary>
    private void error(PlayFabError obj)
    {
        InitializeTime();
        _time = DateTime.Now;
        Debug.Log("Time3:" + _time);
    }

    private void result(GetTimeResult obj)
    {
        _time = obj.Time.ToLocalTime();
        timeLoad = true;
        Debug.Log("Time2:" + _time);
    }

    IEnumerator InitializeTimeCoroutine()
    {
        yield return null;

        _time = TimeSupport.GetNISTDate(true); //인터넷에서 현재 시간을 가져오는 메서드(UTC상태라서 로컬로 변경)
        _elapsedTime = 0.0f;

        Debug.Log("Time4:" + _time);
    }

    public void Update()
    {
        try
        {
            if (SceneManager.GetActiveScene().name == "BattleScene")
            {
                // The unscaled frame time leaves out battle speed-ups and keeps counting while
                // the game is paused with a timeScale of 0.
                _elapsedTime += Time.unscaledDeltaTime;

                if (timeLoad)
                {
                    // For example, a 0.016 s frame adds 16 ms to _time and, further down, to
                    // playedTime.
                    double unscaledDeltaMillSeconds = Time.unscaledDeltaTime * 1000;
                    _time = _time.AddMilliseconds(unscaledDeltaMillSeconds); //_time에 Time.deltaTime을 더해줌

                    if (UserDataAccessor.currentUser != null)
                    {
                        if (_elapsedTime >= 1)
                        {
                            // raidCountResetTime holds ticks. Only the date part is compared, so
                            // any time of day on a different calendar day triggers the request.
                            DateTime currentTime = new DateTime(UserDataAccessor.currentUser.radarInfo.raidCountResetTime);
                            if (_time.Date != currentTime.Date && !request)
                            {
                                // Set before sending, so later frames skip this block while the
                                // reply is pending.
                                request = true;
                                new LogEventRequest().SetEventKey("raid_update_list").Send((response) =>
                                {
                                    // If the scene has changed, the reply is dropped; request
                                    // is cleared, so the battle scene asks again on its return.
                                    if (SceneManager.GetActiveScene().name != "BattleScene") { request = false; return; }
                                    if (!response.HasErrors)
                                    {
                                        request = false;
                                        string jsonData = response.ScriptData.JSON;
                                        ResponseRaidUpdate data = JsonUtility.FromJson<ResponseRaidUpdate>(jsonData);
                                        UserDataAccessor.currentUser.radarInfo = data.radarInfo;
                                        UserDataAccessor.currentUser.radarInfo.LoadTime();
                                        MonoSingleton<BattleManager>.Instance._battleUI._raidUI.Initialize();
                                        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                                    }
                                    else
                                    {
                                        Debug.Log("Error Saving Player Data...");
                                        Debug.Log(response.Errors.GetString("error"));
                                        // Cleared on failure too, so while the dates still differ,
                                        // the next frame past the one-second mark sends the
                                        // request again.
                                        request = false;
                                        if (response.Errors.GetString("error") != string.Empty)
                                        {
                                            // Each entry in the error data goes to HandleErrorCode
                                            // by its value; the key does not change the call.
                                            foreach (KeyValuePair<string, object> pair in response.Errors.BaseData)
                                            {
                                                Debug.Log(String.Format("{0} : {1}", pair.Key, pair.Value));
                                                if (pair.Key == "error")
                                                {
                                                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(pair.Value.ToString());
                                                }
                                                else
                                                {
                                                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(pair.Value.ToString());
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

                        // 최초 생성 시간이 없다면(서버에서 유저 정보 값을 받아서 갱신을 해주기에 0이라면 최초 생성)
                        if (UserDataAccessor.currentUser.createdTime == 0)
                        {
                            // The first clock value becomes both the creation time and the
                            // starting play time, in ticks.
                            UserDataAccessor.currentUser.createdTime = instance.GetTimeToLong();
                            UserDataAccessor.currentUser.playedTime = UserDataAccessor.currentUser.createdTime;
                        }
                        else
                        {
                            // playedTime is a tick count advanced by the same milliseconds as
                            // _time. It grows only while this block runs: BattleScene active,
                            // clock loaded and a current user present.
                            DateTime currentUserTime = new DateTime(UserDataAccessor.currentUser.playedTime);
                            currentUserTime = currentUserTime.AddMilliseconds(unscaledDeltaMillSeconds);
                            UserDataAccessor.currentUser.playedTime = currentUserTime.Ticks;
                        }
                    }
                }
            }
        }
        catch(Exception e)
        {
            // The stack trace passes through GameConfigManager.Compression before being sent, and
            // Update carries on next frame.
            MonoSingleton<PlayfabManager>.Instance.SendEvent("TimeManagerException", GameConfigManager.Compression(e.StackTrace));
        }
    }

    public DateTime GetTime()
    {
        return _time;
    }

    public long GetTimeToLong()
    {
        // Ticks of _time; before any source has set it, this is 0, the ticks of the default
        // DateTime value.
        return _time.Ticks;
    }
}
