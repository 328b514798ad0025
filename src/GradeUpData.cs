/*
 * Reads the Grade column of each row into a GRADE_UP_DATA, logs it and appends it to the
 * container, which is made on first use and kept, so rows from a second call follow the first.
 */
using System.Collections.Generic;
using UnityEngine;

public class GradeUpData : Data<GRADE_UP_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<GRADE_UP_DATA>();
		}
		Debug.Log("=================GradeUpData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			GRADE_UP_DATA tempStructure = new GRADE_UP_DATA();
			tempStructure.grade = GetInt(dicTemp["Grade"]);
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
