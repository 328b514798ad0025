using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Equipment rows; Part is the EquipmentPart number (0 weapon to 5 neck) and Type an EW / ED / EA
/// code.
/// </summary>
public class EquipmentData : Data<EQUIPMENT_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<EQUIPMENT_DATA>();
		}
		Debug.Log("=================EquipmentData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			EQUIPMENT_DATA tempStructure = new EQUIPMENT_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.name = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Name"].ToString());
			tempStructure.description = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Ex"].ToString());
			tempStructure.icon = GetString(dicTemp["Image_Icon"]);
			tempStructure.grade = GetInt(dicTemp["Grade"]);
			// An empty or unknown job code gives EJob.None: any job may wear it.
			tempStructure.job = Enums.GetJobType(dicTemp["Job"].ToString());
			tempStructure.part = (EquipmentPart)GetInt(dicTemp["Part"]);
			tempStructure.type = Enums.GetEquipmentType(dicTemp["Type"].ToString());
			tempStructure.attackType = Enums.GetEnums<EAttackType>(dicTemp["Attack_Type"].ToString());
			tempStructure.attack = double.Parse(dicTemp["Attack"].ToString());
			tempStructure.ac = double.Parse(dicTemp["Ac"].ToString());
			tempStructure.mr = double.Parse(dicTemp["Mr"].ToString());
			tempStructure.hp = double.Parse(dicTemp["Hp"].ToString());
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
