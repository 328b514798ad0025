/// <summary>
/// Currencies a shop price can use; Count equals None, which is 9, the number of currencies.
/// </summary>
public enum ShopCostType
{
    Money = 0,
    Ruby,
    Magi,
    NormalTicket,
    EliteTicket,
    UpgradeStone,
    PromotionStone,
    Gold,
    Soul,
    None,
    Count = None,
}
