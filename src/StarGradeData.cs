/*
 * Unlike the list-based loaders, this one stores each STAR_GRADE_DATA in itemList, keyed by its
 * grade. The method creates _container if it is null but never adds to it. GetStarGradeData then
 * looks records up by grade.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarGradeData : Data<STAR_GRADE_DATA>
{
	private Dictionary<int, STAR_GRADE_DATA> itemList = new Dictionary<int, STAR_GRADE_DATA>();

	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<STAR_GRADE_DATA>();
		}
		Debug.Log("=================StarGradeData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			STAR_GRADE_DATA tempStructure = new STAR_GRADE_DATA();
			// All four fields use int.Parse, so a cell with decimals such as "2.0" throws
			// FormatException.
			tempStructure.grade = int.Parse(dicTemp["StarGrade"].ToString());
			tempStructure.value = int.Parse(dicTemp["Value"].ToString());
			tempStructure.exp = int.Parse(dicTemp["Exp"].ToString());
			tempStructure.upExp = int.Parse(dicTemp["UpExp"].ToString());
			Print(tempStructure);

			// Assigning through the indexer means a repeated grade overwrites the earlier row, so
			// the last one wins.
			itemList[tempStructure.grade] = tempStructure;
		}
	}

	/// <summary>
	/// Returns null when the grade was never loaded, so callers must check the result before using
	/// it.
	/// </summary>
	public STAR_GRADE_DATA GetStarGradeData(int num)
	{
		if(itemList.ContainsKey(num))
		{
			return itemList[num];
		}
		else
		{
			return null;
		}
	}
}
