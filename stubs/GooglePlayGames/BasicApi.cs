// Stands in for the Google Play Games plugin's GooglePlayGames.BasicApi (.SavedGame, .Multiplayer):
// a stand-in; configuration is accepted and ignored, the saved-game client is GooglePlayStandIn's.
using System;

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes { Success = 0, SignInRequired = 4 }
    public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder AddOauthScope(string scope) => this;
            public Builder RequireGooglePlus() => this;
            public Builder EnableSavedGames() => this;
            /// <summary>
            /// Each builder call returns the same builder and keeps nothing, so Build gives an
            /// empty configuration, while the plugin's builder records the chosen scopes and
            /// options.
            /// </summary>
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }
    public enum SelectUIStatus { SavedGameSelected = 1, UserClosedUI = 2 }

    public interface ISavedGameMetadata { string Filename { get; } }

    public class SavedGameMetadataUpdate
    {
        public class Builder
        {
            /// <summary>
            /// The description is ignored in this stub, while the plugin's builder stores it for
            /// the commit.
            /// </summary>
            public Builder WithUpdatedDescription(string description) => this;
            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate();
        }
    }

    public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void Delete(ISavedGameMetadata metadata);
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    // Imported by SaveManager, nothing of it used; a type keeps the namespace in the assembly.
    internal static class Unused { }
}
