/*
 * Serializable holder linking a UI Image to skill IDs and BattleManager buff data.
 */
using UnityEngine;

[System.Serializable]
public class BuffIcon
{
	public UnityEngine.UI.Image image;
	public int skillID;                   // スキルデータベースで使用するID
	public int skillDBNum;
	public BattleManager.BuffData bufData;          // 状態異常での効果
}
