/*
 * Keeps coupon entries and in-game notice fields in a scene-persistent singleton; Initialize runs
 * the messaging setup once, and resuming the app after initialization clears the shared static
 * lastKey.
 */
using GameSparks.Api.Messages;
using GameSparks.Core;
using System.Collections.Generic;
using UnityEngine;
public class CouponDataItem
{
    public string coupon;
    public string couponID;
}
public class CouponManager : MonoSingleton<CouponManager>
{
    public List<CouponDataItem> couponList = new List<CouponDataItem>();
    public bool ServerCheck;
    public string ingameNoticeStr = string.Empty;
    public string reservedText = string.Empty;
    public string reservedLastText = string.Empty;
    public bool ingameNotice;

    private bool init;

    private static string lastKey = string.Empty;

    private bool useFirebase;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {

    }
    
    public void Initialize()
    {
        Debug.Log("CouponStart");
        // Only the first call reaches InitCloudMessaging; init becomes true after it, so later
        // calls just log.
        if (!init)
        {
            InitCloudMessaging();
            
        }
        init = true;
    }

    void VersionCallback()
    {
        
    }

    /// <summary>
    /// Unity passes true on pause and false on resume; only the resume branch acts, and only once
    /// Initialize has run.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
        }
        else
        {
            if (init)
            {
                lastKey = string.Empty;
            }
        }
    }

    void InitCloudMessaging()
    {
    }
}
