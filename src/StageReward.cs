using System.Collections.Generic;

/// <summary>
/// Rewards collected from drops until AcquireReward credits them to the current user and empties
/// this reward, so each drop is credited once.
/// </summary>
public class StageReward
{
    public double gold;
    public int exp;
    public List<Item> itemList = new List<Item>();

    /// <summary>
    /// Tickets raise both the ticket counter and the matching inventory item, as shop and coupon
    /// rewards do; other items go to the inventory. exp has nothing to credit in UserData and is
    /// only cleared.
    /// </summary>
    public void AcquireReward()
    {
        UserData user = UserDataAccessor.currentUser;
        user.ReceiveReward(ERewardType.Gold, gold);

        for (int i = 0; i < itemList.Count; i++)
        {
            ITEM_DATA data = MonoSingleton<DataManager>.Instance.GetItemData(itemList[i].itemDBNum);
            if (data.index == "Ticket1")
                user.normalTicketValue += itemList[i].count;
            else if (data.index == "Ticket2")
                user.eliteTicketValue += itemList[i].count;
            user.AcquireItem(itemList[i]);
        }

        gold = 0;
        exp = 0;
        itemList.Clear();
    }
}
