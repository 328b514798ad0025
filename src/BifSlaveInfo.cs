/*
 * Keeps a dbnum and two counts, each as a serialized plain int and a non-serialized ObscuredInt
 * used at runtime. PrepareSave copies the obscured values out before saving, and Load copies them
 * back after loading.
 */
using UnityEngine;

[System.Serializable]
public class BifSlaveInfo
{
    [SerializeField]
    int dbnum;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt dbnumValue;
    [SerializeField]
    int slaveFindCount;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt slaveFindCountValue;
    [SerializeField]
    int slaveClearCount;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt slaveClearCountValue;

    public void PrepareSave()
    {
        dbnum = dbnumValue;
        slaveFindCount = slaveFindCountValue;
        slaveClearCount = slaveClearCountValue;
    }

    public void Load()
    {
        dbnumValue = dbnum;
        slaveFindCountValue = slaveFindCount;
        slaveClearCountValue = slaveClearCount;
    }
}
