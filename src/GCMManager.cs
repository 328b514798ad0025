/*
 * Persistent singleton that stores the registration ID passed to OnRegistered in the static
 * registerID field, where other code can read it.
 */
using GameSparks.Api.Messages;
using GameSparks.Core;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GCMManager : MonoSingleton<GCMManager>
{
    public static string registerID = string.Empty;
    public override void Awake()
    {
        DontDestroyOnLoad(gameObject);
        base.Awake();
    }

    public void OnRegistered(string registerID_)
    {
        Debug.Log("OnRegistered!: " + registerID_);
        registerID = registerID_;
    }

}
