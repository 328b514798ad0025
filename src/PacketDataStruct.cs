/*
 * Plain data holders for shop items, coupons and achievements, with no behaviour of their own.
 * Values that matter to play use Obscured types, so they are kept in memory in a disguised form.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class SHOP_DATA
{
    public int num;
    public string index;
    public string name;
    public int tab;             //상품 분류 : 1, 2, 3
    public ShopCostType shopCostType;           //가격타입
    public ObscuredInt price;
    public ObscuredInt count;
    public ObscuredInt maxBuyCount;
    public int coolTime;
    public int stage;
    public string description;
    public string googleID;
    public string onestoreID;
}

// -- coupon ---------------
public class COUPON_DATA
{
    public int num;
    public int rewardType;
    public ObscuredInt useType;  // 0:개별, 1:공용
    public ShopCostType shopCostType;           //가격타입
    /// <summary>
    /// Unlike the shop item count, the coupon amount is a double, so it can hold fractional
    /// amounts.
    /// </summary>
    public ObscuredDouble count;
    public ObscuredBool serverCoupon;
}

// -- 업적 ---------------------
public class ACHIEVEMENT_DATA
{
    public EAchievementType achievementType;
    public string name;
    public string description;
    public ObscuredInt value;    //current value
    public ObscuredInt valueRatio;   //max value
    public ObscuredInt reward;
    public ObscuredInt rewardRatio;
    public ObscuredInt maxLv;
}
