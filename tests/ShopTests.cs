using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Shop: ruby items, potions, store items, purchase buffs.</summary>
public class ShopTests
{
	static BattleManager OpenShop()
	{
		// The store connection is kept in statics for the app's life; each test is a new start.
		foreach (var f in typeof(PurchaseManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic)) f.SetValue(null, null);
		var battle = Play.Start();
		Program.Execute("BattleUI.OnBtnShop");
		return battle;
	}

	/// <summary>
	/// Rows are children of nodeContent in shopDBNum order, so item n is child n - 1; its Text
	/// holds name, price and any status on separate lines.
	/// </summary>
	static string Row(int shopDBNum) => Play.Find<ShopUI>().nodeContent.transform.GetChild(shopDBNum - 1).GetComponent<UnityEngine.UI.Text>().text;
	static PopupBuyItem Popup => Play.Find<BattleManager>()._battleUI._shopUI.popupBuyItem;
	static SummaryUI Summary => Play.Find<BattleManager>()._battleUI._summaryUI;
	/// <summary>
	/// Converts seconds to TimeSpan ticks, the unit in which stored purchase and buff times are
	/// moved back below.
	/// </summary>
	static long Seconds(double s) => TimeSpan.FromSeconds(s).Ticks;

	[Fact]
	public void RubyItemBoughtThroughTheConfirmPopupStartsItsBuff()
	{
		var battle = OpenShop();
		// Item 11 is Auto Tap at 50 ruby; confirming takes the balance from 300 to 250.
		Program.Execute("ShopUI.OnBtnBuy 11");
		Assert.Equal("Auto Tap Purchase", Popup.textTitle.text);
		Assert.Equal("50", Popup.textCost.text);
		Program.Execute("PopupBuyItem.OnBtnConfirm");
		// Waits for the buff flag, then one more frame before reading the refreshed texts.
		Assert.True(Engine.RunUntil(() => battle.autoBuff, 60));
		Engine.RunFrames(1);

		Assert.Equal(11L, Play.Sent("shop_buy").Single().Attributes["shopDBNum"]);
		Assert.Equal(250, (int)Play.User.cashValue);
		Assert.False(Popup.gameObject.activeSelf);
		Assert.Equal(1, (int)Play.User.shopPurchaseInfo.Single(p => p.dbnumValue == 11).buyCountValue);
		// The row gains a third line with the time left, 59 whole minutes.
		Assert.Equal("Auto Tap\n50\nTime left (00d:00h:59m)", Row(11));
		Assert.True(Summary.btnBuffTap.gameObject.activeSelf);
		Program.Execute("SummaryUI.OnBtnBuffTap");
		Assert.Equal("Time left (00d:00h:59m)", Summary.textShopBuffTime.text);

		// Still cooling down: a tap on the row opens nothing.
		Program.Execute("ShopUI.OnBtnBuy 11");
		Assert.False(Popup.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ShopListShowsStorePricesAndLocksSoldOutAndUnaffordableItems()
	{
		var battle = OpenShop();
		Assert.Equal("Pouch of Ruby\n$0.99", Row(18));
		Assert.Equal("SP Up\n100", Row(17));

		// A record at item 17's buy limit shows Sold out after two frames, and a tap on that row
		// opens no popup.
		Play.User.shopPurchaseInfo.Add(new ShopPurchaseInfo { dbnumValue = 17, buyCountValue = 5 });   // MaxBuyCount 5
		Engine.RunFrames(2);
		Assert.Equal("SP Up\n100\nSold out", Row(17));
		Program.Execute("ShopUI.OnBtnBuy 17");
		Assert.False(Popup.gameObject.activeSelf);

		// Premium costs 300: with 299 the shortage notice shows instead of the confirmation.
		Play.User.cashValue = 299;
		Program.Execute("ShopUI.OnBtnBuy 12");
		Assert.False(Popup.gameObject.activeSelf);
		Assert.Equal("You don't have enough to buy this.", battle._battleUI._shopUI.popupShortageCost.textDescription.text);

		// Ruby spent while the confirmation is open: the confirm refuses with a toast and sends nothing.
		Program.Execute("ShopUI.OnBtnBuy 10");
		// The balance falls below item 10's price after its popup opened, so the confirm checks
		// the price again.
		Play.User.cashValue = 49;
		Program.Execute("PopupBuyItem.OnBtnConfirm");
		Assert.Equal("Purchase", battle._battleUI.toast.textString.text);
		Assert.Empty(Play.Sent("shop_buy"));

		// The server's refusal reaches HandleErrorCode and changes nothing.
		Play.User.cashValue = 300;
		// Item 10's popup is still open, so this confirm is a fresh attempt with enough ruby that
		// the fake server refuses.
		GSStandIn.SetError("shop_buy", "{\"error\":\"2\"}");
		Program.Execute("PopupBuyItem.OnBtnConfirm");
		Engine.RunFrames(2);
		Assert.Equal("Not enough resources.", battle._battleUI.toast.textString.text);
		Assert.Equal(300, (int)Play.User.cashValue);
		Assert.DoesNotContain(Play.User.shopPurchaseInfo, p => p.dbnumValue == 10);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void StoreItemsAreUnpaidUnlessTheStorePays()
	{
		OpenShop();
		Program.Execute("ShopUI.OnBtnBuy 18");
		Engine.RunFrames(2);
		// Item 18 is paid through the store; with no completed store payment the popup shows
		// failure and nothing is credited or sent.
		Assert.Equal("Purchase failed", Popup.textFailTitle.text);
		Assert.Equal(300, (int)Play.User.cashValue);
		Assert.Empty(Play.Sent("update_purchase_info"));

		// Only the test's own call pays: the success callback fetches the server's state.
		GSStandIn.SetReply("update_purchase_info", "{\"shopPurchaseInfo\":[],\"cash\":400}");
		Program.Execute("ShopUI.OnBtnBuy 19");
		// CompletePurchase stands in for the store paying for ruby_600; the success path then
		// sends update_purchase_info and takes the cash from its reply.
		PurchasingStandIn.CompletePurchase("ruby_600");
		Engine.RunFrames(3);
		Assert.Equal("Purchase Success", Popup.textFailTitle.text);
		Assert.Equal("Chest of Ruby Purchase", Popup.textTitle.text);
		Assert.Single(Play.Sent("update_purchase_info"));
		Assert.Equal(400, (int)Play.User.cashValue);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PurchaseBuffsShowTheirTimeAndEndThroughTheServer()
	{
		var battle = OpenShop();
		// VIP is set directly so its buff button shows beside the bought ones.
		Play.User.vip = true;
		Play.User.cashValue = 400;
		// Buys items 9, 10 and 12 in turn through the popup, two frames each for the reply;
		// together they spend all 400 ruby.
		foreach (var item in new[] { 9, 10, 12 }) { Program.Execute("ShopUI.OnBtnBuy " + item); Program.Execute("PopupBuyItem.OnBtnConfirm"); Engine.RunFrames(2); }
		Assert.Equal(0, (int)Play.User.cashValue);
		Assert.True(new[] { Summary.btnBuffGold, Summary.btnBuffPremium, Summary.btnBuffVIP }.All(b => b.gameObject.activeSelf));
		Assert.Equal(2f, Time.timeScale); // Double Speed runs the battle twice as fast
		Program.Execute("SummaryUI.OnBtnBuffPremium");
		Assert.Equal("Time left (29d:23h:59m)", Summary.textShopBuffTime.text);
		Program.Execute("SummaryUI.OnBtnBuffVIP");
		Assert.Equal("VIP", Summary.textShopBuffTitle.text);
		Program.Execute("SummaryUI.OnBtnBuffGold");
		Assert.Equal("Time left (00d:00h:59m)", Summary.textShopBuffTime.text);
		Program.Execute("SummaryUI.OnBtnExplainTap"); // the buff panel and the stat toast each close after their own 2 s
		Assert.True(Engine.RunUntil(() => !Summary.nodeToast.activeSelf && !Summary.nodeBuffExplain.activeSelf, 300));
		// buffIndex returns to -1 once no buff is selected.
		Assert.Equal(-1, Summary.buffIndex);
		Program.Execute("SummaryUI.OnBtnExplainAC");
		Program.Execute("SummaryUI.OnBtnBuffVIP");
		Assert.True(Engine.RunUntil(() => !Summary.nodeToast.activeSelf && !Summary.nodeBuffExplain.activeSelf, 300));

		// Double Speed runs out: back to 1, and the server drops it.
		Play.User.shopPurchaseInfo.Single(p => p.dbnumValue == 9).recentBuyTimeValue -= Seconds(1799);
		Assert.True(Engine.RunUntil(() => Time.timeScale == 1, 120));
		Assert.True(Engine.RunUntil(() => Play.User.shopPurchaseInfo.All(p => p.dbnumValue != 9), 10));
		Assert.Single(Play.Sent("update_purchase_info"));

		// A failed refresh reaches HandleErrorCode and is asked again; the gold buff's end hides its button.
		GSStandIn.SetError("update_purchase_info", "{\"error\":\"2\"}");
		// Moving the gold buff start back an hour ends it; with the refresh failing it is sent
		// again, at least three times in four frames.
		Play.User.goldBufStartTimeValue -= Seconds(3600);
		Engine.RunFrames(4);
		Assert.True(Play.Sent("update_purchase_info").Count >= 3);
		Assert.Equal("Not enough resources.", battle._battleUI.toast.textString.text);
		// Restoring the normal replies lets the refresh succeed, after which the gold start reads
		// 0 and only its button hides.
		Program.SetServerReplies();
		Assert.True(Engine.RunUntil(() => !Summary.btnBuffGold.gameObject.activeSelf, 10));
		Assert.Equal(0, (long)Play.User.goldBufStartTimeValue);
		Assert.True(Summary.btnBuffPremium.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PotionPanelStepsThroughThePotionsAndBuysNothing()
	{
		OpenShop();
		var potion = Play.Find<PopupBuyPotion>();
		Assert.Equal("Small Potion", potion.textName.text);
		// Left at the first potion stays there; three rights then reach Large Potion.
		Program.Execute("PopupBuyPotion.OnBtnLeft");
		Assert.Equal("Small Potion", potion.textName.text);
		foreach (var i in Enumerable.Range(0, 3)) Program.Execute("PopupBuyPotion.OnBtnRight");
		Assert.Equal("Large Potion", potion.textName.text);
		Program.Execute("PopupBuyPotion.OnBtnLeft");
		Assert.Equal("Heals 500", potion.textDescription.text);

		Program.Execute("PopupBuyPotion.OnBtnPlus");
		// Plus turns the amount buttons into subtractions.
		Assert.Equal(new[] { "-1", "-5", "-10", "-50" }, potion.textAmountControl.Select(t => t.text));
		// Control 2 is the -10 button; from zero the amount stays 0, so buying sends nothing and
		// costs no ruby.
		Program.Execute("PopupBuyPotion.OnBtnAmountControl 2");
		Program.Execute("PopupBuyPotion.OnBtnBuy");
		Assert.Equal("Amount [0]", potion.textAmount.text);
		Assert.Empty(Play.Sent("shop_buy"));
		Assert.Equal(300, (int)Play.User.cashValue);
		Program.Execute("PopupBuyPotion.OnBtnCancel");
		Assert.False(potion.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RewardPopupsCreditGoldAsGold()
	{
		var battle = OpenShop();
		double gold = Play.User.gold;
		// Both popups credit gold, 500 and 70, so gold rises by 570 while magi stays 0.
		battle._battleUI.rewardReceivePopup.ShowRewardPopup(ShopCostType.Gold, 500);
		ShopRewardPopup.Create().ShowRewardPopup(ShopCostType.Gold, 70, 1);
		Assert.Equal(gold + 570, (double)Play.User.gold);
		Assert.Equal(0, (double)Play.User.magi);
		Assert.Empty(Engine.Exceptions);
	}
}
