/*
 * Builds one MONSTER_DATA per dictionary in the input array and appends it to the inherited
 * _container list, creating that list on first use. Each row is read by fixed column names, so a
 * missing key throws and stops the load part way. Values are converted with the inherited GetInt
 * and GetFloat helpers and the Enums lookups, the name goes through TextManager, and each record
 * is passed to Print before it is added. A second call appends to the list rather than replacing
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterData : Data<MONSTER_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<MONSTER_DATA>();
		}
		Debug.Log("=================MonsterData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			MONSTER_DATA tempStructure = new MONSTER_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.name = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Name"].ToString());
			tempStructure.index = dicTemp["Index"].ToString();
			tempStructure.type = Enums.GetEnums<EMonsterType>(dicTemp["Type"].ToString());
			tempStructure.sex = Enums.GetEnums<ESex>(dicTemp["Sex"].ToString());
			tempStructure.level = GetInt(dicTemp["Lv"]);
			tempStructure.attackType = Enums.GetEnums<EAttackType>(dicTemp["Attack_Type"].ToString());
			// Attack is parsed as a double and formatted with "0", which rounds it to a whole
			// number before long.Parse. For example, "12.6" becomes "13", and "1.5E3" becomes
			// 1500.
			tempStructure.attack = long.Parse(double.Parse(dicTemp["Attack"].ToString()).ToString("0"));
			tempStructure.attackRatio = GetFloat(dicTemp["AttackRatio"]);
			// The cast truncates toward zero, so an Ac cell of 7.9 loads as 7. The same applies to
			// Mr.
			tempStructure.ac = (int)GetFloat(dicTemp["Ac"]);
			tempStructure.acRatio = GetFloat(dicTemp["AcRatio"]);
			tempStructure.mr = (int)GetFloat(dicTemp["Mr"]);
			tempStructure.mrRatio = GetFloat(dicTemp["MrRatio"]);
			tempStructure.hp = GetInt(dicTemp["Hp"]);
			tempStructure.hpRatio = GetInt(dicTemp["HpRatio"]);
			tempStructure.attackSpeed = GetFloat(dicTemp["Attack_Speed"]);
			tempStructure.critical = GetInt(dicTemp["Critical"]);
			tempStructure.criticalDamage = GetInt(dicTemp["CriticalDamege"]);
			tempStructure.animationTag = dicTemp["AnimationTag"].ToString();
			tempStructure.height = GetInt(dicTemp["Height"]);

			// This writes indices 0 to 2, so activeSkill must hold at least three slots. An empty
			// A_Skill cell is stored as -1, which marks the slot as having no skill, because
			// parsing an empty cell would fail.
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

			tempStructure.skillChance = GetInt(dicTemp["Skill_Chance"]);
			
			// Passive slots follow the same rule: keys P_Skill1 to P_Skill3 fill indices 0 to 2,
			// and an empty cell becomes -1.
			for(int a = 0; a < 3; ++a)
			{
				string key = "P_Skill" + (a + 1);
				if(dicTemp[key].ToString() != string.Empty)
				{
					tempStructure.passiveSkill[a] = GetInt(dicTemp[key]);
				}
				else
				{
					tempStructure.passiveSkill[a] = -1;
				}
			}

			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
