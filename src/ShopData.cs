/*
 * Converts each row into a SHOP_DATA and appends it to the inherited _container. This covers the
 * tab, the cost type, price and count, purchase limits, the cooldown, a stage value and two store
 * product identifiers. Name and Ex are resolved through TextManager, and the other text fields are
 * read with GetString.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopData : Data<SHOP_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<SHOP_DATA>();
		}
		Debug.Log("=================ShopData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			SHOP_DATA tempStructure = new SHOP_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.index = GetString(dicTemp["Index"]);
			tempStructure.name = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Name"].ToString());
			// The tab number comes from the column spelled "Tap".
			tempStructure.tab = GetInt(dicTemp["Tap"]);
			// The cost type is parsed from BuyMoney_Type through Enums.GetShopCostType.
			tempStructure.shopCostType = Enums.GetShopCostType(dicTemp["BuyMoney_Type"].ToString());
			tempStructure.price = GetInt(dicTemp["Item_Price"]);
			tempStructure.count = GetInt(dicTemp["Item_Count"]);
			tempStructure.description = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Ex"].ToString());
			tempStructure.maxBuyCount = GetInt(dicTemp["MaxBuyCount"]);
			tempStructure.coolTime = GetInt(dicTemp["CoolTime"]);
			tempStructure.stage = GetInt(dicTemp["Stage"]);
			// Both store identifiers are kept as plain strings for each storefront's product
			// lookup.
			tempStructure.googleID = GetString(dicTemp["GoogleID"]);
			tempStructure.onestoreID = GetString(dicTemp["OnestoreID"]);
		Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
