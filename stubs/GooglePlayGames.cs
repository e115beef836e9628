// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi): configuration and leaderboard loads over the Social stand-in.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart { TopScores }

    public enum LeaderboardCollection { Public }

    public enum LeaderboardTimeSpan { AllTime }

    public class LeaderboardScoreData
    {
        public bool Valid { get; internal set; }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        public static PlayGamesPlatform Activate()
        {
            Debug.Log("Play Games activated");
            return Instance;
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new Leaderboard();
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeScope, Action<LeaderboardScoreData> callback)
        {
            // Answers at once, with no scores and valid only when signed in; the plugin answers
            // later from the server.
            callback(new LeaderboardScoreData { Valid = Social.localUser.authenticated });
        }

        class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
        }
    }
}
