using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// Shop tab: one row per Shop table product (tab 1 and up). A product with a store id is bought
/// through the store; a ruby product goes through the buy confirmation popup.
/// </summary>
public class ShopUI : MonoBehaviour
{
    public GameObject nodeContent;
    public PopupBuyItem popupBuyItem;
    public PopupShortageCost popupShortageCost;

    private List<SHOP_DATA> shopList = new List<SHOP_DATA>();
    private List<Text> itemList = new List<Text>();

    /// <summary>
    /// The product waiting for the store's answer.
    /// </summary>
    private int buyDBNum;

    /// <summary>
    /// Rows are made on the first opening only; the table does not change while the game runs.
    /// </summary>
    public void Initialize()
    {
        if (itemList.Count == 0)
        {
            List<SHOP_DATA> shopData = MonoSingleton<DataManager>.Instance.GetShopData();
            for (int i = 0; i < shopData.Count; i++)
            {
                if (shopData[i].tab <= 0)
                    continue;

                GameObject item = Instantiate(MonoSingleton<ResourceLoader>.Instance.LoadPrefab("ShopListItem"));
                item.transform.SetParent(nodeContent.transform);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;

                shopList.Add(shopData[i]);
                itemList.Add(item.GetComponent<Text>());
            }
        }

        UpdateUI();
    }

    /// <summary>
    /// Runs every tick from BattleUI; only refreshes while the shop is shown. A store product shows
    /// the store's price; a product that cannot be bought now says why under the price.
    /// </summary>
    public void UpdateUI()
    {
        if (!gameObject.activeSelf)
            return;

        for (int i = 0; i < shopList.Count; i++)
        {
            SHOP_DATA data = shopList[i];
            string price = data.googleID != string.Empty ? MonoSingleton<PurchaseManager>.Instance.GetPrice(data.googleID) : TextSupport.ToCommaString((int)data.price);
            string locked = GetLockText(data);
            itemList[i].text = data.name + "\n" + price + (locked != null ? "\n" + locked : string.Empty);
        }
    }

    /// <summary>
    /// Why a product cannot be bought now: sold out once bought MaxBuyCount times, or the time left
    /// of its CoolTime since the last purchase; null when it can be bought.
    /// </summary>
    private string GetLockText(SHOP_DATA data)
    {
        for (int j = 0; j < UserDataAccessor.currentUser.shopPurchaseInfo.Count; j++)
        {
            ShopPurchaseInfo info = UserDataAccessor.currentUser.shopPurchaseInfo[j];
            if (info.dbnumValue != data.num)
                continue;

            if (info.buyCountValue >= data.maxBuyCount)
                return MonoSingleton<TextManager>.Instance.GetText("Shop_SoldOut");

            if (data.coolTime > 0)
            {
                System.DateTime endTime = new System.DateTime((long)info.recentBuyTimeValue).AddSeconds(data.coolTime);
                System.TimeSpan timeSpan = TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), endTime);
                if (timeSpan.TotalSeconds > 0)
                {
                    return string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_169"),
                            string.Format("({0:00}d:{1:00}h:{2:00}m)", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes));
                }
            }
        }
        return null;
    }

    /// <summary>
    /// A product that cannot be bought now does nothing; a ruby product the player cannot afford
    /// shows the shortage notice instead of the confirmation.
    /// </summary>
    public void OnBtnBuy(int shopDBNum)
    {
        SHOP_DATA data = MonoSingleton<DataManager>.Instance.GetShopData(shopDBNum);

        if (GetLockText(data) != null)
            return;

        if (data.googleID != string.Empty)
        {
            buyDBNum = shopDBNum;
            MonoSingleton<PurchaseManager>.Instance.BuyProductID(data.googleID, OnPurchaseSuccess, OnPurchaseFail);
        }
        else if (data.shopCostType == ShopCostType.Ruby)
        {
            if (data.price > UserDataAccessor.currentUser.cashValue)
                popupShortageCost.SetPopup();
            else
                popupBuyItem.SetPopup(shopDBNum, null);
        }
    }

    /// <summary>
    /// The store has taken the payment; the server's purchase state is fetched again.
    /// </summary>
    private void OnPurchaseSuccess(Product purchasedProduct)
    {
        MonoSingleton<BattleManager>.Instance.RequestUpdatePurchaseInfo();
        popupBuyItem.SetSuccessPopup(buyDBNum);
    }

    private void OnPurchaseFail(Product product, PurchaseFailureReason failureReason)
    {
        popupBuyItem.SetFailPopup(buyDBNum);
    }
}
