/*
 * Reads parsed coupon rows into COUPON_DATA entries in input order. The Item column is resolved to
 * a ShopCostType and the SaveServer flag to a bool.
 */
using UnityEngine;
using System.Collections.Generic;

//쿠폰 Data 문서화 id는 Data[num]
public class CouponData : Data<COUPON_DATA> 
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if (_container == null)
			_container = new List<COUPON_DATA>();
		
		Debug.Log ("=================CouponData=================");

		for(int i = 0; i < arrKeyValueSet.Length; i++)
		{	
			Dictionary<string,object> dicData=arrKeyValueSet[i];
			
			COUPON_DATA Data = new COUPON_DATA();
			
			// This table's key column is lowercase "num".
			Data.num = GetInt (dicData["num"]);
			Data.rewardType = GetInt (dicData["RewardType"]);
			Data.useType = GetInt (dicData["UseType"]);
			Data.shopCostType = Enums.GetShopCostType(dicData ["Item"].ToString());
			Data.count = double.Parse(dicData ["Item_Count"].ToString());

			// True only when SaveServer reads as exactly 1; an empty cell gives -1 and so false.
			Data.serverCoupon = GetInt (dicData ["SaveServer"]) == 1 ? true : false;

			Print (Data);

			_container.Add(Data);
		}
		
	}
}
