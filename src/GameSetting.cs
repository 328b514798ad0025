/*
 * Plain data holder with one public integer, fieldNum, and no behavior.
 */
using UnityEngine;

public class GameSetting
{
    public int fieldNum;
}
