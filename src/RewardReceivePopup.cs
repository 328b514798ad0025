using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

/// <summary>
/// Shows one received reward and credits it to the current user when shown.
/// </summary>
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
    /// All reward nodes are hidden first, so only the one for rewardType stays visible. The count
    /// text is set before the switch, so it shows the count that was passed in.
    /// </summary>
    public void ShowRewardPopup (ShopCostType rewardType, int rewardCount) {
        this.gameObject.SetActive( true);
        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText( "Ares_234" );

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
            // Tickets are added both to the ticket counter and as an inventory item.
            case ShopCostType.NormalTicket:
                nodeRewardNormalTicket.SetActive( true );
                UserDataAccessor.currentUser.normalTicketValue += rewardCount;

                ITEM_DATA itemData = MonoSingleton<DataManager>.Instance.GetItemData( "Ticket1" );
                Item item = new Item();
                item.itemDBNum = itemData.num;
                item.count = rewardCount;
                UserDataAccessor.currentUser.AcquireItem( item );
                break;
            case ShopCostType.EliteTicket:
                nodeRewardEliteTicket.SetActive( true );
                UserDataAccessor.currentUser.eliteTicketValue += rewardCount;

                ITEM_DATA itemData2 = MonoSingleton<DataManager>.Instance.GetItemData( "Ticket2" );
                Item item2 = new Item();
                item2.itemDBNum = itemData2.num;
                item2.count = rewardCount;
                UserDataAccessor.currentUser.AcquireItem( item2 );
                break;
            case ShopCostType.UpgradeStone:
                nodeRewardUpStone.SetActive( true );

                ITEM_DATA itemData3 = MonoSingleton<DataManager>.Instance.GetItemData( "UpStone" );
                Item item3 = new Item();
                item3.itemDBNum = itemData3.num;
                item3.count = rewardCount;
                UserDataAccessor.currentUser.AcquireItem( item3 );
                break;
            case ShopCostType.PromotionStone:
                nodeRewardGradeStone.SetActive( true );
                ITEM_DATA itemData4 = MonoSingleton<DataManager>.Instance.GetItemData( "GradeStone" );
                Item item4 = new Item();
                item4.itemDBNum = itemData4.num;
                item4.count = rewardCount;
                UserDataAccessor.currentUser.AcquireItem( item4 );
                break;
            case ShopCostType.Gold:
                UserDataAccessor.currentUser.gold += rewardCount;
                break;
            case ShopCostType.None:
                break;
            case ShopCostType.Soul:
                nodeRewardsoul.gameObject.SetActive( true );
                UserDataAccessor.currentUser.feather += rewardCount;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only hides the popup. Crediting already happened in ShowRewardPopup.
    /// </summary>
    public void OnBtnConfirm () {
        this.gameObject.SetActive( false );
    }
}
