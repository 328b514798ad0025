/*
 * Serializable reply shapes for a raid clear, a forgotten dungeon clear or sweep, and a character
 * equipment upgrade, each bundling updated state with dropped items or currency.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ResponseRaidClear
{
    public RadarInfo radarInfo;
    public StoneInfo stoneInfo;

    /// <summary>
    /// Starts as an empty list, so a newly constructed response with no drops has an empty list,
    /// not null.
    /// </summary>
    public List<ResponseDropInfo> dropList = new List<ResponseDropInfo> ();
}

[Serializable]
public class ResponseForgottenDungeonClear
{
    public ForgottenDungeonInfo dungeonInfo;

    public double acquireRelicPoint;
    public double acquireRelicPiece;
    public double relicPiece;
    public double relicPoint;

    public List<ResponseDropInfo> dropList = new List<ResponseDropInfo> ();
}

[Serializable]
public class ResponseForgottenDungeonSweep
{
    /// <summary>
    /// Same fields as the forgotten dungeon clear response, declared as a separate type.
    /// </summary>
    public ForgottenDungeonInfo dungeonInfo;

    public double acquireRelicPoint;
    public double acquireRelicPiece;
    public double relicPiece;
    public double relicPoint;

    public List<ResponseDropInfo> dropList = new List<ResponseDropInfo>();
}

[Serializable]
public class ResponseCharacterEquipUpgrade
{
    public CharacterInfo characterInfo;
    public bool success;
    public bool destroy;
    public Item item;
    public int cash;
    public List<EquipmentInfo> equipmentList = new List<EquipmentInfo>();
}
