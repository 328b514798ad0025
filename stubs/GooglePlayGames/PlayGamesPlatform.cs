// Stands in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform), the sign-in service:
// a stand-in; a fixed local user, a fixed server auth code, saved games in memory.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public const string ServerAuthCode = "standin-server-auth-code";

        public static PlayGamesPlatform Instance => GooglePlayStandIn.platform ??= new PlayGamesPlatform();
        public static bool DebugLogEnabled { get; set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { GooglePlayStandIn.platform ??= new PlayGamesPlatform(); }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        readonly GooglePlayStandIn.LocalUser user = new GooglePlayStandIn.LocalUser();

        public ILocalUser localUser => user;
        public ISavedGameClient SavedGame { get; } = new GooglePlayStandIn.SavedGameClient();

        public string GetUserId() => user.authenticated ? user.id : "0";

        public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
        {
            Engine.Schedule(() => callback(user.authenticated ? CommonStatusCodes.Success : CommonStatusCodes.SignInRequired,
                user.authenticated ? ServerAuthCode : null));
        }

        public void SignOut() { user.authenticated = false; }

        /// <summary>
        /// The board is ignored and the callback always gets true, whereas the plugin posts the
        /// score to that leaderboard and reports the outcome.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            GooglePlayStandIn.ReportedScores.Add(score);
            Engine.Schedule(() => callback?.Invoke(true));
        }

        /// <summary>
        /// Shows nothing here; the plugin opens its leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI() { }
    }
}
