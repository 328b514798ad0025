/*
 * Converts each row into a RADAR_DATA holding a level, the experience it needs, and eight rate
 * values, then appends it to the inherited _container.
 */
using System.Collections.Generic;
using UnityEngine;

public class RadarData : Data<RADAR_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<RADAR_DATA>();
		}

		Debug.Log("=================RadarData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			RADAR_DATA tempStructure = new RADAR_DATA();
			tempStructure.level = GetInt(dicTemp["Level"]);
			// Exp is rounded up, so 10.1 loads as 11.
			tempStructure.exp = (int)Mathf.Ceil(GetFloat(dicTemp["Exp"]));

            // Columns named "1" through "8" fill rate[0] through rate[7]; for example, column "3"
            // lands in rate[2]. This means rate must hold eight slots.
            for (int j = 1; j <= 8; ++j)
            {
                tempStructure.rate[j - 1] = GetInt(dicTemp[j.ToString()]);
            }
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
