/*
 * Fills CHARACTER_DATA entries from parsed character table rows, one per row in input order. Image
 * paths, Type and Sex are copied as raw strings, Job goes through Enums.GetJobType, and stats go
 * through GetFloat or GetInt. Skill slots are filled by loops over numbered columns.
 */
using UnityEngine;
using System.Collections.Generic;

//캐릭터 Data 문서화 id는 Data[num]
public class CharacterData : Data<CHARACTER_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if (_container == null)
			_container = new List<CHARACTER_DATA>();
		
		Debug.Log ("=================CharacterData=================");

		for(int i = 0; i < arrKeyValueSet.Length; i++)
		{	
			Dictionary<string,object> dicData=arrKeyValueSet[i];
			
			CHARACTER_DATA Data = new CHARACTER_DATA();
			
			Data.num = GetInt (dicData["Num"]);
			Data.index = dicData ["Index"].ToString();

			Data.iconImage = dicData ["Image_Icon"].ToString();
 			Data.cardImage = dicData ["Image_Card"].ToString();
			Data.name = MonoSingleton<TextManager>.Instance.GetText (dicData ["Name"].ToString());
			Data.Type = dicData ["Type"].ToString();
			Data.attackType = Enums.GetEnums<EAttackType> (dicData ["Attack_Type"].ToString());
			Data.sex = dicData ["Sex"].ToString();

			// An unrecognized Job value gives EJob.None rather than throwing.
			Data.job = Enums.GetJobType(dicData ["Job"].ToString());

			Data.grade = GetInt (dicData ["Grade"]);

			// The float parse followed by an int cast truncates: "3.7" gives 3.
			Data.tap = (int)GetFloat (dicData ["Tap"]);

			Data.tapRatio = GetFloat (dicData ["TapRatio"]);

			Data.attack = (int)GetFloat (dicData ["Attack"]);
			Data.attackRatio = GetFloat (dicData ["AttackRatio"]);

			Data.ac = (int)GetFloat (dicData ["Ac"]);
			Data.acRatio = GetFloat (dicData ["AcRatio"]);

			Data.mr = (int)GetFloat (dicData ["Mr"]);
			Data.mrRatio = GetFloat (dicData ["MrRatio"]);

			Data.hp = (int)GetFloat (dicData ["Hp"]);
			Data.hpRatio = GetFloat (dicData ["HpRatio"]);

			Data.attackSpeed = GetFloat (dicData ["Attack_Speed"]);

			// GetInt keeps only the part before the first dot, so "150.5" gives 150.
			Data.critical = GetInt (dicData ["Critical"]);
			Data.criticalDamage = GetInt (dicData ["CriticalDamege"]);

			Data.defenceCut = GetInt (dicData ["DefenceCut"]);
			Data.bossAttack = GetInt (dicData ["BossAttack"]);

			Data.damageRes = GetInt (dicData ["DamageRes"]);

			// Walks A_Skill1 to A_Skill6, since the array length is six; a missing column throws
			// KeyNotFoundException.
			for(int j = 0; j < Data.activeSkill.Length; j++) 
			{
				string dataName = "A_Skill" + (j + 1);
				// Only an empty cell becomes -1; unlike the boss table, a "0" cell is stored as 0.
				if(dicData [dataName].ToString() != string.Empty )
				{
					Data.activeSkill [j] = GetInt (dicData [dataName]);
				}
				else
				{
					Data.activeSkill [j] = -1;
				}
			}

			// Uses the same scheme for P_Skill1 to P_Skill6.
			for(int j = 0; j < Data.passiveSkill.Length; j++) 
			{
				string dataName = "P_Skill" + (j + 1);
				if(dicData [dataName].ToString() != string.Empty)
				{
					Data.passiveSkill [j] = GetInt (dicData [dataName]);
				}
				else
				{
					Data.passiveSkill [j] = -1;
				}
			}

			Print (Data);
			
			_container.Add(Data);
		}
		
	}
}
