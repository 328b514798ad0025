/*
 * Turns parsed boss table rows into BIF_BOSS_DATA entries, one per row, appended in input order.
 * Name, Reg and Ex texts go through TextManager, enum columns through Enums.GetEnums, and numbers
 * through the GetInt and GetFloat helpers from Data. Skill and drop columns are read in loops that
 * build numbered column names.
 */
using UnityEngine;
using System.Collections.Generic;

//보스 Data 문서화 id는 Data[Index]
public class BifBossData : Data<BIF_BOSS_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if (_container == null)
			_container = new List<BIF_BOSS_DATA>();
		
		Debug.Log ("=================BifBossData=================");

		for(int i = 0; i < arrKeyValueSet.Length; i++)
		{	
			Dictionary<string,object> dicData=arrKeyValueSet[i];
			
			BIF_BOSS_DATA Data = new BIF_BOSS_DATA();

			Data.num = GetInt (dicData["Num"]);
			Data.name = MonoSingleton<TextManager>.Instance.GetText (dicData["Name"].ToString());
			Data.index = dicData ["Index"].ToString();
			Data.icon = GetString (dicData ["Icon_Image"]);

			Data.stage = GetInt (dicData ["Stage"]);
			Data.grade = GetInt (dicData ["Grade"]);
			Data.regist = MonoSingleton<TextManager>.Instance.GetText (dicData ["Reg"].ToString());
			Data.description = MonoSingleton<TextManager>.Instance.GetText (dicData ["Ex"].ToString());
			Data.type = Enums.GetEnums<EMonsterType> (dicData ["Type"].ToString());

			Data.sex = Enums.GetEnums<ESex> (dicData ["Sex"].ToString());
			Data.level = GetInt (dicData ["Lv"]);
			Data.attackType = Enums.GetEnums<EAttackType> (dicData ["Attack_Type"].ToString());

			// Stats are parsed as float and then cast to int, which drops the fraction: "12.9"
			// becomes 12.
			Data.attack = (int)GetFloat (dicData ["Attack"]);
			Data.attackRatio = GetFloat(dicData ["AttackRatio"]);

			Data.ac = (int)GetFloat (dicData ["Ac"]);
			Data.acRatio = GetFloat (dicData ["AcRatio"]);

			Data.mr = (int)GetFloat (dicData ["Mr"]);
			Data.mrRatio = GetFloat(dicData ["MrRatio"]);

			Data.hp = (int)GetFloat (dicData ["Hp"]);
			// hpRatio is truncated to int as well, while the other ratios stay float.
			Data.hpRatio = (int)GetFloat (dicData ["HpRatio"]);

			Data.attackSpeed = GetFloat (dicData ["Attack_Speed"]);

			Data.critical = (int)GetFloat (dicData ["Critical"]);
			Data.criticalDamage = (int)GetFloat (dicData ["CriticalDamege"]);

			Data.animationTag = dicData ["AnimationTag"].ToString();
			Data.height = GetInt (dicData ["Height"]);

			// Reads P_Skill1 to P_Skill5; the count is fixed at five here rather than taken from
			// the array length.
			for(int j = 0; j < 5; j++) 
			{
				string dataName = "P_Skill" + (j + 1);
				// GetInt alone would turn "0" into 0, so both an empty cell and "0" are stored as
				// -1 to mark no skill.
				if(dicData [dataName].ToString() != string.Empty && dicData [dataName].ToString() != "0")
				{
					Data.passiveSkill [j] = GetInt (dicData [dataName]);
				}
				else
				{
					Data.passiveSkill [j] = -1;
				}
			}

			// The loop length comes from dropDBNum, so DropN, DropN_Chance and DropN_Quantity must
			// exist for every slot, or the lookup throws KeyNotFoundException.
			for(int j = 0; j < Data.dropDBNum.Length; j++) 
			{
				string dataName = "Drop" + (j + 1);
				Data.dropDBNum [j] = GetInt (dicData [dataName].ToString());
				Data.dropChance [j] = GetInt (dicData [dataName + "_Chance"]);
				Data.dropValue [j] = GetInt (dicData [dataName + "_Quantity"]);
			}

			// Equipment drops have only an id and a chance, read from EDropN and EDropN_Chance.
			for(int j = 0; j < Data.dropEquipDBNum.Length; j++) 
			{
				string dataName = "EDrop" + (j + 1);
				Data.dropEquipDBNum [j] = GetInt (dicData [dataName].ToString());
				Data.dropEquipChance [j] = GetInt (dicData [dataName + "_Chance"]);
			}

			Print (Data);

			_container.Add(Data);
		}
		
	}
}
