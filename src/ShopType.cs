/// <summary>
/// Two shop kinds; Count equals None, which is 2.
/// </summary>
public enum ShopType
{
    Shop_Money = 0,
    Shop_Guardian = 1,

    None,
    Count = None,
}
