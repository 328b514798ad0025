/*
 * Builds one RAID_BOSS_DATA per input row and appends it to the inherited _container, creating the
 * list if needed. Combat stats, five passive slots and a set of drop entries are read by fixed
 * column names, and a missing key throws. The name is resolved through TextManager, while the
 * index and animation tag are stored as raw strings. Each record is passed to Print before it is
 * added.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaidBossData : Data<RAID_BOSS_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<RAID_BOSS_DATA>();
		}
		Debug.Log("=================RaidBossData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			RAID_BOSS_DATA tempStructure = new RAID_BOSS_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.name = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Name"].ToString());
			tempStructure.index = dicTemp["Index"].ToString();
			tempStructure.iconName = GetString(dicTemp["Icon_Image"]);
			tempStructure.grade = GetInt(dicTemp["Grade"]);
			tempStructure.radarExp = GetInt(dicTemp["RadarExp"]);
			tempStructure.type = Enums.GetEnums<EMonsterType>(dicTemp["Type"].ToString());
			tempStructure.sex = Enums.GetEnums<ESex>(dicTemp["Sex"].ToString());
			tempStructure.level = GetInt(dicTemp["Lv"]);
			tempStructure.attackType = Enums.GetEnums<EAttackType>(dicTemp["Attack_Type"].ToString());
			// Attack is truncated through an int cast rather than rounded, so 12.6 loads as 12.
			tempStructure.attack = (int)GetFloat(dicTemp["Attack"]);
			tempStructure.attackRatio = GetFloat(dicTemp["AttackRatio"]);
			tempStructure.ac = (int)GetFloat(dicTemp["Ac"]);
			tempStructure.acRatio = GetFloat(dicTemp["AcRatio"]);
			tempStructure.mr = (int)GetFloat(dicTemp["Mr"]);
			tempStructure.mrRatio = GetFloat(dicTemp["MrRatio"]);
			// Hp, HpRatio, Critical and CriticalDamege are also read as floats and truncated, so
			// decimal cells load instead of failing an integer parse.
			tempStructure.hp = (int)GetFloat(dicTemp["Hp"]);
			tempStructure.hpRatio = (int)GetFloat(dicTemp["HpRatio"]);
			tempStructure.attackSpeed = GetFloat(dicTemp["Attack_Speed"]);
			tempStructure.critical = (int)GetFloat(dicTemp["Critical"]);
			tempStructure.criticalDamage = (int)GetFloat(dicTemp["CriticalDamege"]);
			tempStructure.animationTag = dicTemp["AnimationTag"].ToString();
			tempStructure.height = GetInt(dicTemp["Height"]);

			// An empty A_Skill1 to A_Skill3 cell becomes -1, meaning no skill in that slot.
			for(int a = 0; a < 3; ++a)
			{
				if(dicTemp["A_Skill" + (a + 1)].ToString() != string.Empty)
				{
					tempStructure.activeSkill[a] = GetInt(dicTemp["A_Skill" + (a + 1)]);
				}
				else
				{
					tempStructure.activeSkill[a] = -1;
				}
			}
			
			// This loop needs five passive slots. Both an empty cell and the exact text "0" are
			// stored as -1; for example, "0" gives -1 and "17" gives 17.
			for(int a = 0; a < 5; ++a)
			{
				string key = "P_Skill" + (a + 1);
				if(dicTemp[key].ToString() != string.Empty)
				{
					if(dicTemp[key].ToString() == "0")
					{
						tempStructure.passiveSkill[a] = -1;
					}
					else
					{
						tempStructure.passiveSkill[a] = GetInt(dicTemp[key]);
					}
				}
				else
				{
					tempStructure.passiveSkill[a] = -1;
				}
			}

			// The loop count comes from dropDBNum, so dropChance and dropValue must be at least as
			// long. Slot a reads the columns Drop(a+1), Drop(a+1)_Chance and Drop(a+1)_Quantity.
			for(int a = 0; a < tempStructure.dropDBNum.Length; ++a)
			{
				string key = "Drop" + (a + 1);
				tempStructure.dropDBNum[a] = GetInt(dicTemp[key].ToString());
				tempStructure.dropChance[a] = GetInt(dicTemp[key + "_Chance"]);
				tempStructure.dropValue[a] = GetInt(dicTemp[key + "_Quantity"]);
			}
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
