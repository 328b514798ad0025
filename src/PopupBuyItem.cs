/*
 * Shows a purchase confirmation for one shop entry and, on confirm, sends the purchase to the
 * GameSparks server when the entry's cost type is Ruby. SetPopup or one of the result setters
 * stores the shop number that OnBtnConfirm later reads back. The callback given to SetPopup runs
 * after a successful purchase or on cancel. The server reply replaces the local user's purchase
 * info, cash and buff timers, and then the battle player's max SP is recomputed. The result
 * setters reuse the same panel and turn on the nodeFail overlay to show an outcome message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class PopupBuyItem : MonoBehaviour
{
    public Text textTitle;
    public Text textDescription;

    public Text textConfirm;
    public Text textCancel;

    public Text textCost;
    public Image imageCost;

    public GameObject nodeFail;
    public Text textFailTitle;
    public Text textFailDescription;

    /// <summary>
    /// Shop table number of the entry on display. SetPopup, SetFailPopup and SetSuccessPopup all
    /// set it, and OnBtnConfirm reads it again, so confirm acts on whichever of these ran last.
    /// </summary>
    int dbnum;

    /// <summary>
    /// Only SetPopup assigns this, so the result setters leave any earlier callback in place. It
    /// runs on a successful purchase and on cancel, and it may be null.
    /// </summary>
    CALLBACK_SHOP_ITEM callback;

    /// <summary>
    /// Fills every text from the shop row and the string table and formats the price through
    /// TextSupport.ToCommaString. It then shows the panel with the result overlay hidden.
    /// </summary>
    public void SetPopup(int dbnum_, CALLBACK_SHOP_ITEM callback_)
    {
        callback = callback_;

        dbnum = dbnum_;
        SHOP_DATA shop = MonoSingleton<DataManager>.Instance.GetShopData(dbnum);

        textTitle.text = shop.name + " " + MonoSingleton<TextManager>.Instance.GetText("Ares_64");
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_90");
        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_234");
        textCancel.text = MonoSingleton<TextManager>.Instance.GetText("Ares_94");

        textCost.text = TextSupport.ToCommaString(shop.price);

        gameObject.SetActive(true);

        nodeFail.gameObject.SetActive(false);
    }

    public void OnBtnConfirm()
    {
        SHOP_DATA shop = MonoSingleton<DataManager>.Instance.GetShopData(dbnum);

        int cost = (int)UserDataAccessor.currentUser.cashValue;

        switch (shop.shopCostType)
        {
            case ShopCostType.Money:
                break;
            case ShopCostType.Ruby:
                // Price and cash are both truncated to int before the comparison, and equal values
                // pass. A price of 300 with 300 cash sends the request, while 299 cash shows the
                // toast instead.
                if ((int)shop.price <= (int)UserDataAccessor.currentUser.cashValue)
                {
                    // The loading indicator stays up until the server reply arrives, and the reply
                    // handler hides it on both success and error.
                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
                    new LogEventRequest()
                    .SetEventKey("shop_buy")
                    .SetEventAttribute("shopDBNum", dbnum)
                    .Send((response) =>
                    {
                        if (!response.HasErrors)
                        {
                            string rsp = response.ScriptData.JSON;
                            
                            // The reply's script data is parsed into ResponseShopBuy. Its fields
                            // overwrite the local user state below rather than being added to it.
                            ResponseShopBuy parsed = JsonUtility.FromJson<ResponseShopBuy>(rsp);
                            UserDataAccessor.currentUser.shopPurchaseInfo = parsed.shopPurchaseInfo;
                            UserDataAccessor.currentUser.LoadShopPurchaseTime();

                            UserDataAccessor.currentUser.cashValue = parsed.cash;
                            // Nonzero buff start times are converted from the server's JavaScript
                            // time through TimeSupport.ConvertJSTimeToUnity. A zero start time is
                            // stored as is, so it stays zero instead of being converted.
                            if (parsed.autoBufStartTime != 0)
                            {
                                UserDataAccessor.currentUser.autoBufStartTimeValue = TimeSupport.ConvertJSTimeToUnity(parsed.autoBufStartTime);
                            }
                            else
                            {
                                UserDataAccessor.currentUser.autoBufStartTimeValue = parsed.autoBufStartTime;
                            }
                            UserDataAccessor.currentUser.autoBuftotalTimeValue = parsed.autoBuftotalTime;

                            if (parsed.goldBufStartTime != 0)
                            {
                                UserDataAccessor.currentUser.goldBufStartTimeValue = TimeSupport.ConvertJSTimeToUnity(parsed.goldBufStartTime);
                            }
                            else
                            {
                                UserDataAccessor.currentUser.goldBufStartTimeValue = parsed.goldBufStartTime;
                            }
                            UserDataAccessor.currentUser.goldBufTotalTimeValue = parsed.goldBufTotalTime;

                            // The popup is hidden before the caller's callback runs, so the
                            // callback sees it inactive.
                            gameObject.SetActive(false);

                            if(callback != null)
                            {
                                callback();
                            }

                            // Persists the character slot after all the user state above has been
                            // updated.
                            Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);

                            // Max SP is rebuilt from the base "Sp" script value, parsed as a float
                            // and truncated, plus the "SpUp" purchase buff. For example, "100"
                            // with a buff of 20 gives 120.
                            MonoSingleton<BattleManager>.Instance.playerData.maxSp = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("Sp"))
                                    + MonoSingleton<BattleManager>.Instance.GetPurchaseBuffValue("SpUp");


                            MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                        }
                        else
                        {
                            Debug.Log("Error Saving Player Data...");
                            Debug.Log(response.Errors.GetString("error"));

                            // When the "error" value differs from the empty string, every entry in
                            // the error data is logged and forwarded to HandleErrorCode, not just
                            // the "error" key. Otherwise the raw errors JSON is forwarded.
                            if (response.Errors.GetString("error") != string.Empty)
                            {
                                foreach (KeyValuePair<string, object> entry in response.Errors.BaseData)
                                {
                                    Debug.Log(string.Format("{0} : {1}", entry.Key, entry.Value));
                                    if (entry.Key == "error")
                                    {
                                        MonoSingleton<RequestManager>.Instance.HandleErrorCode(entry.Value.ToString());
                                    }
                                    else
                                    {
                                        MonoSingleton<RequestManager>.Instance.HandleErrorCode(entry.Value.ToString());
                                    }
                                }
                            }
                            else
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                            }

                        }

                        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);

                    });
                }
                else
                {
                    // When cash is too low, only a two-second toast is shown and no request is
                    // sent.
                    MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_64"), 2f);
                }
                break;
            case ShopCostType.Magi:
                break;

            case ShopCostType.NormalTicket:
                break;
            case ShopCostType.EliteTicket:
                break;
            case ShopCostType.Gold:
                break;


            case ShopCostType.None:
                break;
        }


        

    }

    /// <summary>
    /// Cancel also runs the stored callback, so the caller is notified whether or not a purchase
    /// happened.
    /// </summary>
    public void OnBtnCancel()
    {
        gameObject.SetActive(false);

        if(callback != null)
        {
            callback.Invoke();
        }
    }

    /// <summary>
    /// Refills the same texts as SetPopup from the given shop number, then shows the overlay with
    /// the failure texts. The callback is left untouched.
    /// </summary>
    public void SetFailPopup(int dbnum_)
    {
        dbnum = dbnum_;
        SHOP_DATA shop = MonoSingleton<DataManager>.Instance.GetShopData(dbnum);

        textTitle.text = shop.name + " " + MonoSingleton<TextManager>.Instance.GetText("Ares_64");
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_90");
        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_234");
        textCancel.text = MonoSingleton<TextManager>.Instance.GetText("Ares_94");

        textCost.text = TextSupport.ToCommaString(shop.price);
        gameObject.SetActive(true);

        nodeFail.gameObject.SetActive(true);
        textFailTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_278");
        textFailDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_91");
    }
    /// <summary>
    /// Works like SetFailPopup, except that the overlay title is a fixed English string rather than
    /// a string table entry.
    /// </summary>
    public void SetSuccessPopup(int dbnum_)
    {
        dbnum = dbnum_;
        SHOP_DATA shop = MonoSingleton<DataManager>.Instance.GetShopData(dbnum);

        textTitle.text = shop.name + " " + MonoSingleton<TextManager>.Instance.GetText("Ares_64");
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_90");
        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_234");
        textCancel.text = MonoSingleton<TextManager>.Instance.GetText("Ares_94");

        textCost.text = TextSupport.ToCommaString(shop.price);
        gameObject.SetActive(true);

        nodeFail.gameObject.SetActive(true);

        textFailTitle.text = "Purchase Success";
        textFailDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_257");
    }

    /// <summary>
    /// Only turns on the panel and the overlay, so the title, description and cost texts keep
    /// whatever the last setter wrote. acquireRuby is inserted into the formatted string taken from
    /// the string table.
    /// </summary>
    public void SetAdSuccessPopup(int acquireRuby)
    {
        gameObject.SetActive(true);

        nodeFail.gameObject.SetActive(true);

        textFailTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_258");
        textFailDescription.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_259"), acquireRuby);
    }
}
