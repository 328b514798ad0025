// Stand-in-only control surface of the PlayFab stand-in (for host and tests; src/ never calls it):
// records every call and holds the result or error each API answers with; clears on Engine.Resetting.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabStandIn
    {
        public class Call { public string Api; public object Request; }

        static readonly Dictionary<string, object> results = new Dictionary<string, object>();
        static readonly Dictionary<string, PlayFabError> errors = new Dictionary<string, PlayFabError>();

        static PlayFabStandIn() { Engine.Resetting += Reset; }

        public static List<Call> Calls { get; } = new List<Call>();

        public static void SetResult(string api, object result) { errors.Remove(api); results[api] = result; }
        public static void SetError(string api, PlayFabError error) { results.Remove(api); errors[api] = error; }

        public static void Reset()
        {
            Calls.Clear();
            results.Clear();
            errors.Clear();
        }

        /// Records the call; on the next frame answers with the error or result set then for the api,
        /// else a new empty result.
        internal static void Record<TResult>(string api, object request, Action<TResult> resultCallback, Action<PlayFabError> errorCallback, object customData)
            where TResult : PlayFabResultCommon, new()
        {
            Calls.Add(new Call { Api = api, Request = request });
            Engine.Schedule(() =>
            {
                if (errors.TryGetValue(api, out PlayFabError error))
                {
                    errorCallback?.Invoke(error);
                    return;
                }
                TResult result = results.TryGetValue(api, out object set) ? (TResult)set : new TResult();
                result.CustomData = customData;
                resultCallback?.Invoke(result);
            });
        }
    }
}
