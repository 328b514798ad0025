/*
 * Fills the field table from rows of column name to value. Each row becomes one FIELD_DATA with
 * its name looked up through TextManager, three groups of drops (normal, boss, half boss) and its
 * monster ids, and is then logged and appended. Rows keep their input order; GetFieldData finds
 * one through GetData, and GetMaxFieldNum counts the rows.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row per field; a field holds ten stages (see DataCalculator.Common.GetFieldNum).
/// </summary>
public class FieldData : Data<FIELD_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		// The list is made only once, so a second InitData call appends its rows after the first
		// set.
		if(_container == null)
		{
			_container = new List<FIELD_DATA>();
		}
		Debug.Log("=================FieldData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			FIELD_DATA tempStructure = new FIELD_DATA();
			// Columns are read with the dictionary indexer, so a missing column throws
			// KeyNotFoundException; the gold columns must parse as doubles.
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.name = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Name"].ToString());
			tempStructure.waveCount = GetInt(dicTemp["Wave"]);
			tempStructure.bossDBNum = GetInt(dicTemp["Boss"]);
			tempStructure.gold1Value = double.Parse(dicTemp["Gold1"].ToString());
			tempStructure.gold2Value = double.Parse(dicTemp["Gold2"].ToString());
			tempStructure.bossGoldValue = double.Parse(dicTemp["BossGold"].ToString());

			// The normal drop array's length drives all three groups, so the boss and half-boss
			// arrays must be at least as long. For a = 0 the keys are Drop1, Drop1_Chance and
			// Drop1_Quantity, then the same for BossDrop1 and HalfBossDrop1.
			for(int a = 0; a < tempStructure.dropDBNum.Length; ++a)
			{
				string key = "Drop" + (a + 1);
				tempStructure.dropDBNum[a] = GetInt(dicTemp[key]);
				tempStructure.dropChance[a] = GetInt(dicTemp[key + "_Chance"]);
				tempStructure.dropValue[a] = GetInt(dicTemp[key + "_Quantity"]);

				key = "BossDrop" + (a + 1);
				tempStructure.bossDropDBNum[a] = GetInt(dicTemp[key]);
				tempStructure.bossDropChance[a] = GetInt(dicTemp[key + "_Chance"]);
				tempStructure.bossDropValue[a] = GetInt(dicTemp[key + "_Quantity"]);

				key = "HalfBossDrop" + (a + 1);
				tempStructure.halfBossDropDBNum[a] = GetInt(dicTemp[key]);
				tempStructure.halfBossDropChance[a] = GetInt(dicTemp[key + "_Chance"]);
				tempStructure.halfBossDropValue[a] = GetInt(dicTemp[key + "_Quantity"]);
			}

			tempStructure.bg = GetString(dicTemp["Bg"]);

			// Mon1 to Mon3 appear on stages ending in 1-5 and 0, Mon4 to Mon6 on stages ending in 6-9.
			for(int a = 0; a < tempStructure.mon.Length; ++a)
			{
				tempStructure.mon[a] = GetInt(dicTemp["Mon" + (a + 1)]);
			}
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}

	public FIELD_DATA GetFieldData(int num)
	{
		return GetData(num);
	}

	public int GetMaxFieldNum()
	{
		// This is the number of rows loaded, not the largest num.
		return _container.Count;
	}
}
