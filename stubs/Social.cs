// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a local user that signs in and keeps the reported achievements and each board's best score.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser
        {
            get { return LocalUser.Current(); }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            LocalUser.Current().achievements[achievementID] = progress;
            callback(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Dictionary<string, long> scores = LocalUser.Current().scores;
            if (!scores.TryGetValue(board, out long best) || score > best) scores[board] = score;
            callback(true);
        }

        /// <summary>
        /// Only logs the list, whereas Unity opens the platform's achievements screen.
        /// </summary>
        public static void ShowAchievementsUI()
        {
            Dictionary<string, double> achievements = LocalUser.Current().achievements;
            Debug.Log("Achievements: " + achievements.Count);
            foreach (KeyValuePair<string, double> a in achievements)
                Debug.Log(a.Key + " " + a.Value + "%");
        }

        /// <summary>
        /// Only logs the best scores, whereas Unity opens the platform's leaderboard screen.
        /// </summary>
        public static void ShowLeaderboardUI()
        {
            Dictionary<string, long> scores = LocalUser.Current().scores;
            Debug.Log("Leaderboards: " + scores.Count);
            foreach (KeyValuePair<string, long> s in scores)
                Debug.Log(s.Key + " " + s.Value);
        }

        // A hidden object of the running engine, so that a fresh engine starts signed out with nothing reported.
        class LocalUser : MonoBehaviour, ILocalUser
        {
            internal readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
            internal readonly Dictionary<string, long> scores = new Dictionary<string, long>();

            public static LocalUser Current()
            {
                return EngineHost.Service<LocalUser>("Social");
            }

            public new string id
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
