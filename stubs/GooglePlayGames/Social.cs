// Stands in for the engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms) for the
// sign-in service: a stand-in; the active platform is always PlayGamesPlatform's stand-in.
using System;
using GooglePlayGames;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile { string id { get; } string userName { get; } }
    public interface ILocalUser : IUserProfile { bool authenticated { get; } void Authenticate(Action<bool> callback); }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static ISocialPlatform Active
        {
            // With nothing set, this falls back to PlayGamesPlatform.Instance, whereas Unity has
            // its own default platform until one is assigned.
            get => GooglePlayStandIn.active ?? PlayGamesPlatform.Instance;
            set => GooglePlayStandIn.active = value;
        }

        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}
