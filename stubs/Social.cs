// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a local user that signs in and keeps what is reported.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser user = new LocalUser();
        static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
        static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Achievements[achievementID] = progress;
            callback(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Scores[board] = score;
            callback(true);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Achievements: " + Achievements.Count);
            foreach (KeyValuePair<string, double> a in Achievements)
                Debug.Log(a.Key + " " + a.Value + "%");
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboards: " + Scores.Count);
            foreach (KeyValuePair<string, long> s in Scores)
                Debug.Log(s.Key + " " + s.Value);
        }

        class LocalUser : ILocalUser
        {
            public string id
            {
                get { return authenticated ? "local" : "0"; }
            }

            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(true);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ILeaderboard
    {
        string id { get; set; }
    }
}
