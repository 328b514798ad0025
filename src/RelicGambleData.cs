/*
 * Reads the Relic and Price columns of each row into a RELIC_GAMBLE_DATA and appends it to the
 * inherited _container, creating the list if null.
 */
using System.Collections.Generic;
using UnityEngine;

public class RelicGambleData : Data<RELIC_GAMBLE_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<RELIC_GAMBLE_DATA>();
		}
		Debug.Log("=================RelicGambleData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			RELIC_GAMBLE_DATA tempStructure = new RELIC_GAMBLE_DATA();
			tempStructure.relic = GetInt(dicTemp["Relic"]);
			// Price is parsed straight to double, so large or fractional prices are kept as they
			// are. Text that is not a number throws FormatException.
			tempStructure.price = double.Parse(dicTemp["Price"].ToString());
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
