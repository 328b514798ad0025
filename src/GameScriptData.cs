using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game settings as Index / Value text pairs; callers parse the value.
/// </summary>
public class GameScriptData : Data<string>
{
	private Dictionary<string, string> scriptList = new Dictionary<string, string>();

	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		Debug.Log("=================GameScriptData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			scriptList[dicTemp["Index"].ToString()] = dicTemp["Value"].ToString();
		}
	}

	/// <summary>
	/// A key the table lacks throws.
	/// </summary>
	public string GetData(string key)
	{
		return scriptList[key];
	}
}
