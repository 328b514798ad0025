/*
 * Loads the forgotten dungeon boss table. Each row of column-to-value pairs becomes one
 * FORGOTTEN_DUNGEON_BOSS_DATA: its name is looked up through TextManager, its enum columns are
 * turned into EMonsterType, ESex and EAttackType, its stats and ratios are parsed and its skill
 * slots are filled. Each finished row is logged and appended in input order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dungeon bosses: the monster columns plus an icon and five passive slots.
/// </summary>
public class ForgottenDungeonBossData : Data<FORGOTTEN_DUNGEON_BOSS_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		// Created only when missing, so repeated calls add to the rows already loaded.
		if(_container == null)
		{
			_container = new List<FORGOTTEN_DUNGEON_BOSS_DATA>();
		}
		Debug.Log("=================ForgottenDungeonBossData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			FORGOTTEN_DUNGEON_BOSS_DATA tempStructure = new FORGOTTEN_DUNGEON_BOSS_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.name = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Name"].ToString());
			tempStructure.index = dicTemp["Index"].ToString();
			tempStructure.icon = GetString(dicTemp["Icon_Image"]);
			tempStructure.type = Enums.GetEnums<EMonsterType>(dicTemp["Type"].ToString());
			tempStructure.sex = Enums.GetEnums<ESex>(dicTemp["Sex"].ToString());
			tempStructure.level = GetInt(dicTemp["Lv"]);
			tempStructure.attackType = Enums.GetEnums<EAttackType>(dicTemp["Attack_Type"].ToString());
			// Attack and Hp parse as doubles, while Ac and Mr are read as floats and truncated
			// toward zero: "12.7" becomes 12.
			tempStructure.attack = double.Parse(dicTemp["Attack"].ToString());
			tempStructure.attackRatio = GetFloat(dicTemp["AttackRatio"]);
			tempStructure.ac = (int)GetFloat(dicTemp["Ac"]);
			tempStructure.acRatio = GetFloat(dicTemp["AcRatio"]);
			tempStructure.mr = (int)GetFloat(dicTemp["Mr"]);
			tempStructure.mrRatio = GetFloat(dicTemp["MrRatio"]);
			tempStructure.hp = double.Parse(dicTemp["Hp"].ToString());
			tempStructure.hpRatio = GetInt(dicTemp["HpRatio"]);
			tempStructure.attackSpeed = GetFloat(dicTemp["Attack_Speed"]);
			tempStructure.critical = GetInt(dicTemp["Critical"]);
			tempStructure.criticalDamage = GetInt(dicTemp["CriticalDamege"]);
			tempStructure.animationTag = dicTemp["AnimationTag"].ToString();
			tempStructure.height = GetInt(dicTemp["Height"]);
			tempStructure.skillChance = GetInt(dicTemp["Skill_Chance"]);

			// As in RaidBossData: an empty active slot is -1; an empty or "0" passive slot is -1.
			for(int a = 0; a < tempStructure.activeSkill.Length; ++a)
			{
				string key = "A_Skill" + (a + 1);
				if(dicTemp[key].ToString() != string.Empty)
					tempStructure.activeSkill[a] = GetInt(dicTemp[key]);
				else
					tempStructure.activeSkill[a] = -1;
			}

			for(int a = 0; a < tempStructure.passiveSkill.Length; ++a)
			{
				string key = "P_Skill" + (a + 1);
				if(dicTemp[key].ToString() != string.Empty && dicTemp[key].ToString() != "0")
					tempStructure.passiveSkill[a] = GetInt(dicTemp[key]);
				else
					tempStructure.passiveSkill[a] = -1;
			}
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
