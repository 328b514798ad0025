// Stands in for the PlayFab client SDK (PlayFab: PlayFabClientAPI, PlayFabError, PlayFabSettings), the
// sign-in and save service: a stand-in; each call is recorded and answered on a later frame (PlayFabStandIn).
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        /// <summary>
        /// The extra headers are ignored and nothing is sent; the call goes to PlayFabStandIn,
        /// whereas the SDK makes an HTTP request to the service.
        /// </summary>
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => PlayFabStandIn.Record("GetUserData", request, resultCallback, errorCallback, customData);
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => PlayFabStandIn.Record("UpdateUserData", request, resultCallback, errorCallback, customData);
        public static void RedeemCoupon(RedeemCouponRequest request, Action<RedeemCouponResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => PlayFabStandIn.Record("RedeemCoupon", request, resultCallback, errorCallback, customData);
        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => PlayFabStandIn.Record("WritePlayerEvent", request, resultCallback, errorCallback, customData);
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => PlayFabStandIn.Record("ExecuteCloudScript", request, resultCallback, errorCallback, customData);
        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => PlayFabStandIn.Record("GetAccountInfo", request, resultCallback, errorCallback, customData);
        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => PlayFabStandIn.Record("GetTitleData", request, resultCallback, errorCallback, customData);
        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => PlayFabStandIn.Record("GetUserInventory", request, resultCallback, errorCallback, customData);
        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => PlayFabStandIn.Record("LoginWithGoogleAccount", request, resultCallback, errorCallback, customData);
    }

    public enum PlayFabErrorCode { Unknown, InvalidCouponCode }

    public class PlayFabError
    {
        public int HttpCode = 400;
        public PlayFabErrorCode Error = PlayFabErrorCode.Unknown;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        /// <summary>
        /// Gives only the message, or the error code's name when the message is null, whereas the
        /// SDK's report also names the endpoint and lists ErrorDetails.
        /// </summary>
        public string GenerateErrorReport() => ErrorMessage ?? Error.ToString();
    }

    public static class PlayFabSettings
    {
        /// <summary>
        /// A fixed title id, whereas the SDK takes the title id configured for the project.
        /// </summary>
        public static string TitleId = "STANDIN";
    }
}
