/*
 * Shows a reward popup for one reward type and amount, and credits that amount to the local user
 * data at the same time. ShowRewardPopup activates the popup, hides every reward icon and fills
 * the count and labels. It then shows the icon for the type and adds to the matching balance or
 * item stack. OnBtnConfirm only hides the popup. No server request is sent here, and each call
 * credits the reward again.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class RewardReceivePopup : MonoBehaviour {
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

    /// <summary>
    /// The crediting happens when the popup opens, not on confirm, so this must be called once per
    /// reward.
    /// </summary>
    public void ShowRewardPopup (ShopCostType rewardType, int rewardCount) {
        this.gameObject.SetActive( true);
        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText( "Ares_234" );

        // All icons are hidden first, so only the one chosen below stays visible from an earlier
        // call.
        nodeRewardGradeStone.SetActive( false );
        nodeRewardRuby.SetActive( false );
        nodeRewardUpStone.SetActive( false );
        nodeRewardNormalTicket.SetActive( false );
        nodeRewardEliteTicket.SetActive( false );
        nodeRewardmagi.gameObject.SetActive( false );
        nodeRewardsoul.gameObject.SetActive( false );
        textCouponRewardCount.text = TextSupport.ToCommaString( rewardCount );
        textCouponReward.text = MonoSingleton<TextManager>.Instance.GetText( "Ares_255" );

        switch( rewardType ) {
            // Money and Ruby both add to cashValue and use the ruby icon.
            case ShopCostType.Money:
                nodeRewardRuby.SetActive( true );
                UserDataAccessor.currentUser.cashValue += rewardCount;
                break;
            case ShopCostType.Ruby:
                nodeRewardRuby.SetActive( true );
                UserDataAccessor.currentUser.cashValue += rewardCount;
                break;
            case ShopCostType.Magi:
                nodeRewardmagi.gameObject.SetActive( true );
                UserDataAccessor.currentUser.magi += rewardCount;
                break;
            // Ticket rewards raise the ticket counter and also add an item stack, looked up by the
            // table key Ticket1 or Ticket2.
            case ShopCostType.NormalTicket:
                nodeRewardNormalTicket.SetActive( true );
                UserDataAccessor.currentUser.normalTicketValue += rewardCount;

                ITEM_DATA normalTicketData = MonoSingleton<DataManager>.Instance.GetItemData( "Ticket1" );
                Item normalTicketItem = new Item();
                normalTicketItem.itemDBNum = normalTicketData.num;
                normalTicketItem.count = rewardCount;
                UserDataAccessor.currentUser.AcquireItem( normalTicketItem );
                break;
            case ShopCostType.EliteTicket:
                nodeRewardEliteTicket.SetActive( true );
                UserDataAccessor.currentUser.eliteTicketValue += rewardCount;

                ITEM_DATA eliteTicketData = MonoSingleton<DataManager>.Instance.GetItemData( "Ticket2" );
                Item eliteTicketItem = new Item();
                eliteTicketItem.itemDBNum = eliteTicketData.num;
                eliteTicketItem.count = rewardCount;
                UserDataAccessor.currentUser.AcquireItem( eliteTicketItem );
                break;
            // Stones have no counter field here. They are credited only as items through
            // AcquireItem, with a new Item holding the table num and the reward count.
            case ShopCostType.UpgradeStone:
                nodeRewardUpStone.SetActive( true );

                ITEM_DATA upStoneData = MonoSingleton<DataManager>.Instance.GetItemData( "UpStone" );
                Item upStoneItem = new Item();
                upStoneItem.itemDBNum = upStoneData.num;
                upStoneItem.count = rewardCount;
                UserDataAccessor.currentUser.AcquireItem( upStoneItem );
                break;
            case ShopCostType.PromotionStone:
                nodeRewardGradeStone.SetActive( true );
                ITEM_DATA gradeStoneData = MonoSingleton<DataManager>.Instance.GetItemData( "GradeStone" );
                Item gradeStoneItem = new Item();
                gradeStoneItem.itemDBNum = gradeStoneData.num;
                gradeStoneItem.count = rewardCount;
                UserDataAccessor.currentUser.AcquireItem( gradeStoneItem );
                break;
            // Gold is credited with no icon shown. None and unknown types change nothing and show
            // only the count.
            case ShopCostType.Gold:
                UserDataAccessor.currentUser.gold += rewardCount;
                break;
            case ShopCostType.None:
                break;
            // Soul rewards are added to the feather balance.
            case ShopCostType.Soul:
                nodeRewardsoul.gameObject.SetActive( true );
                UserDataAccessor.currentUser.feather += rewardCount;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only hides the popup; the reward was already applied when it opened.
    /// </summary>
    public void OnBtnConfirm () {
        this.gameObject.SetActive( false );
    }
}
