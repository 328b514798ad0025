/*
 * Shows a shop reward and credits it to the current user. Create clones the popup prefab;
 * ShowRewardPopup hides every reward icon, fills the count and title from the shop entry, then for
 * the reward type shows one icon and adds the count to the matching user field, with tickets and
 * stones also added to the inventory as items. The list overload shows and removes one shop id per
 * call, and the confirm button repeats this until the list is empty, then hides the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopRewardPopup : MonoBehaviour
{
	public Text textCouponReward;
	public Text textCouponRewardCount;
	public GameObject nodeRewardRuby;
	public GameObject nodeRewardUpStone;
	public GameObject nodeRewardGradeStone;
	public GameObject nodeRewardNormalTicket;
	public GameObject nodeRewardEliteTicket;
	public GameObject nodeRewardmagi;
    public GameObject nodeRewardsoul;
    public Text textConfirm;
	public List<int> rewardList = new List<int>();
	/// <summary>
	/// Loads the prefab by name through the resource loader, clones it and returns the popup
	/// component on the clone.
	/// </summary>
	public static ShopRewardPopup Create()
	{
		var popup = MonoSingleton<ResourceLoader>.Instance.LoadPrefab("ShopRewardPopup");
		var created = Instantiate(popup);
		return created.GetComponent<ShopRewardPopup>();
	}

	/// <summary>
	/// dbnum only picks the shop entry whose name heads the title; rewardType and rewardCount alone
	/// decide what is credited.
	/// </summary>
	public void ShowRewardPopup(ShopCostType rewardType, int rewardCount, int dbnum)
	{
		var shopData = MonoSingleton<DataManager>.Instance.GetShopData(dbnum);
		
		gameObject.SetActive(true);
		// All icons are switched off first so an icon from an earlier reward in the same popup
		// does not stay visible.
		nodeRewardGradeStone.SetActive(false);
		nodeRewardRuby.SetActive(false);
		nodeRewardUpStone.SetActive(false);
		nodeRewardNormalTicket.SetActive(false);
		nodeRewardEliteTicket.SetActive(false);
		nodeRewardmagi.gameObject.SetActive(false);
		nodeRewardsoul.gameObject.SetActive(false);
		textCouponRewardCount.text = TextSupport.ToCommaString(rewardCount);
		textCouponReward.text = shopData.name + " " + MonoSingleton<TextManager>.Instance.GetText("Ares_255");
		textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_234");

		// Money and Ruby both show the ruby icon, but only Ruby adds to cashValue; Gold and None
		// show no icon.
		switch (rewardType)
		{
			case ShopCostType.Money:
				{
					nodeRewardRuby.SetActive(true);
				}
				break;
			case ShopCostType.Ruby:
				{
					nodeRewardRuby.SetActive(true);
					UserDataAccessor.currentUser.cashValue += rewardCount;
				}
				break;
			case ShopCostType.Magi:
				{
					nodeRewardmagi.gameObject.SetActive(true);
					textCouponRewardCount.text = TextSupport.ToCommaString(rewardCount);
					UserDataAccessor.currentUser.magi += rewardCount;
				}
				break;
			// Tickets add to a counter and also put an item, looked up by key, with the same count
			// into the inventory.
			case ShopCostType.NormalTicket:
				{
					nodeRewardNormalTicket.SetActive(true);
					UserDataAccessor.currentUser.normalTicketValue += rewardCount;
					var item = MonoSingleton<DataManager>.Instance.GetItemData("Ticket1");

					var acquire = new Item();
					acquire.itemDBNum = item.num; acquire.count = rewardCount;
					UserDataAccessor.currentUser.AcquireItem(acquire);
				}
				break;
			case ShopCostType.EliteTicket:
				{
					nodeRewardEliteTicket.SetActive(true);
					UserDataAccessor.currentUser.eliteTicketValue += rewardCount;
					var item = MonoSingleton<DataManager>.Instance.GetItemData("Ticket2");

					var acquire = new Item();
					acquire.itemDBNum = item.num; acquire.count = rewardCount;

					UserDataAccessor.currentUser.AcquireItem(acquire);
				}
				break;
			// Stones go only to the inventory, as items looked up by key.
			case ShopCostType.UpgradeStone:
				{
					nodeRewardUpStone.SetActive(true);
					var item = MonoSingleton<DataManager>.Instance.GetItemData("UpStone");

					var acquire = new Item();
					acquire.itemDBNum = item.num; acquire.count = rewardCount;
					UserDataAccessor.currentUser.AcquireItem(acquire);
				}
				break;
			case ShopCostType.PromotionStone:
				{
					nodeRewardGradeStone.SetActive(true);
					var item = MonoSingleton<DataManager>.Instance.GetItemData("GradeStone");
					var acquire = new Item();
					acquire.itemDBNum = item.num; acquire.count = rewardCount;
					UserDataAccessor.currentUser.AcquireItem(acquire);
				}
				break;
            case ShopCostType.Gold:
            {
                UserDataAccessor.currentUser.gold += rewardCount;
            }
                break;
            case ShopCostType.None:
				break;
			// Soul shows its own icon and adds to feather.
			case ShopCostType.Soul:
				nodeRewardsoul.gameObject.SetActive(true);
				UserDataAccessor.currentUser.feather += rewardCount;
				break;
		}


	}

	public void ShowRewardPopup(List<int> rewardList_)
	{
		// The list is kept by reference, so removing entries below also shrinks the caller's list.
		rewardList = rewardList_;

		// The body runs at most once: it shows the first id, removes it and breaks. With ids 5, 9
		// the popup shows 5 and leaves 9 for the next confirm.
		for(int i = 0; i < rewardList.Count; ++i)
		{
			SHOP_DATA shopData = MonoSingleton<DataManager>.Instance.GetShopData(rewardList[i]);
			// The shop entry's count is truncated to int for the amount.
			ShowRewardPopup(shopData.shopCostType, (int)shopData.count, shopData.num);
			rewardList.RemoveAt(i);
			break;
		}
		
		if(rewardList.Count == 0)
		{
			rewardList.Clear();
		}
	}

	/// <summary>
	/// Each press shows the next queued reward; once none remain it closes the popup.
	/// </summary>
	public void OnBtnConfirm()
	{
		if(rewardList.Count > 0)
		{
			ShowRewardPopup(rewardList);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
