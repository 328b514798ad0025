// Stands in for the PlayFab client SDK's models (PlayFab.ClientModels, PlayFab.SharedModels): a stand-in;
// a new result has empty, non-null collections and account info.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.SharedModels
{
    public class PlayFabResultCommon { public object CustomData; }
}

namespace PlayFab.ClientModels
{
    public class GetUserDataRequest { public List<string> Keys; }
    /// <summary>
    /// Data starts as an empty dictionary in this stub, while in the PlayFab SDK the field has no
    /// initial value and can be null when the answer carries no data.
    /// </summary>
    public class GetUserDataResult : PlayFabResultCommon { public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>(); }
    public class UserDataRecord { public string Value; }

    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult : PlayFabResultCommon { }

    public class RedeemCouponRequest { public string CatalogVersion; public string CouponCode; }
    public class RedeemCouponResult : PlayFabResultCommon { }

    public class WriteClientPlayerEventRequest { public Dictionary<string, object> Body; public string EventName; }
    public class WriteEventResponse : PlayFabResultCommon { }

    public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; public bool? GeneratePlayStreamEvent; }
    public class ExecuteCloudScriptResult : PlayFabResultCommon { }

    public class GetAccountInfoRequest { }
    public class GetAccountInfoResult : PlayFabResultCommon { public UserAccountInfo AccountInfo = new UserAccountInfo(); }
    public class UserAccountInfo { public string PlayFabId; public UserTitleInfo TitleInfo = new UserTitleInfo(); }
    public class UserTitleInfo { public string DisplayName; public bool? isBanned; }

    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult : PlayFabResultCommon { public Dictionary<string, string> Data = new Dictionary<string, string>(); }

    public class GetUserInventoryRequest { }
    public class GetUserInventoryResult : PlayFabResultCommon { public List<ItemInstance> Inventory = new List<ItemInstance>(); }
    public class ItemInstance { public string CatalogVersion; }

    public class GetCatalogItemsResult : PlayFabResultCommon { public List<CatalogItem> Catalog = new List<CatalogItem>(); }
    public class CatalogItem { public string CatalogVersion; }

    public class GetTimeResult : PlayFabResultCommon { public DateTime Time; }

    public class LoginWithGoogleAccountRequest { public string TitleId; public bool? CreateAccount; public string ServerAuthCode; }
    public class LoginResult : PlayFabResultCommon { }
}
