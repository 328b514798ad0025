// Stand-in-only control surface of the sign-in stand-in (for host and tests; src/ never calls it), with
// the fixed local user and the in-memory saved games; clears on Engine.Resetting.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public static class GooglePlayStandIn
    {
        public static bool FailAuthentication;
        /// A saved game's open answers with an error while set, as when the platform cannot reach it.
        public static bool FailOpen;
        public static List<long> ReportedScores { get; } = new List<long>();

        internal static PlayGamesPlatform platform;
        internal static ISocialPlatform active;
        static readonly Dictionary<string, byte[]> savedGames = new Dictionary<string, byte[]>();

        static GooglePlayStandIn() { Engine.Resetting += Reset; }

        public static void Reset()
        {
            FailAuthentication = false;
            FailOpen = false;
            ReportedScores.Clear();
            platform = null;
            active = null;
            savedGames.Clear();
        }

        internal class LocalUser : ILocalUser
        {
            public string id => "g01234567890123456789";
            public string userName => "Player";
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                Engine.Schedule(() =>
                {
                    authenticated = !FailAuthentication;
                    callback?.Invoke(authenticated);
                });
            }
        }

        class Metadata : ISavedGameMetadata { public string Filename { get; set; } }

        internal class SavedGameClient : ISavedGameClient
        {
            /// <summary>
            /// The data source and resolution strategy are ignored here, while the plugin uses them
            /// to choose where to read and how to settle conflicting copies.
            /// </summary>
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                Engine.Schedule(() => callback(FailOpen ? SavedGameRequestStatus.InternalError : SavedGameRequestStatus.Success, new Metadata { Filename = filename }));
            }

            /// <summary>
            /// The metadata update is ignored in this stub, so a description set through it is
            /// never kept, unlike the plugin, which applies it with the data.
            /// </summary>
            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                savedGames[metadata.Filename] = (byte[])updatedBinaryData.Clone();
                Engine.Schedule(() => callback(SavedGameRequestStatus.Success, metadata));
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                byte[] data = savedGames.TryGetValue(metadata.Filename, out byte[] saved) ? (byte[])saved.Clone() : new byte[0];
                Engine.Schedule(() => completedCallback(SavedGameRequestStatus.Success, data));
            }

            public void Delete(ISavedGameMetadata metadata) { savedGames.Remove(metadata.Filename); }
        }
    }
}
