/*
 * Wraps Unity's Social API, backed by the Google Play Games plugin, to unlock achievements, post
 * and load leaderboard scores, and open the native achievement and leaderboard screens. The static
 * PlayGamesRefused flag is shared by every instance and by the static GetAchievement, and most
 * entry points return at once when it is set. Sign-in is lazy: when the local user is not signed
 * in, OnShowLeaderBoard, OnShowAchievements and PostScore set up and activate PlayGamesPlatform,
 * start sign-in and return without doing their own work, so the caller must call again once
 * sign-in succeeds. The string constants are the achievement and leaderboard IDs that callers pass
 * in.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GooglePlayManaging : MonoBehaviour
{
    /*
     * 
     * YOUR OWN ANDROID GOOGLE PLAY CONSOLE ACHIEVEMENTS, LEADERBOARD SYSTEMS!
     * 
     * */

    public GameObject AchievementsScreen;
    /// <summary>
    /// Shared across all instances; when true, Start, GetAchievement, PostScore,
    /// ShowDefaultLeaderboard and GetLeaderboard return without touching the social platform.
    /// Nothing in this class sets it.
    /// </summary>
    public static bool PlayGamesRefused = false;

    void Start()
    {
        if (PlayGamesRefused) return;
    }

    //ACHIEVMENTS INTEGRATION

    //Pyro title
    public const string PYRO1 = "ACHIEVEMENT_PYRO1_ID";
    public const string PYRO2 = "ACHIEVEMENT_PYRO2_ID";
    public const string PYRO3 = "ACHIEVEMENT_PYRO3_ID";
    public const string PYRO4 = "ACHIEVEMENT_PYRO4_ID";
    //Meter fly
    public const string METERS1 = "ACHIEVEMENT_METERS1_ID";
    public const string METERS2 = "ACHIEVEMENT_METERS2_ID";
    public const string METERS3 = "ACHIEVEMENT_METERS3_ID";
    public const string METERS4 = "ACHIEVEMENT_METERS4_ID";
    //Drake killed
    public const string DRAKES1 = "ACHIEVEMENT_DRAKES1_ID";
    public const string DRAKES2 = "ACHIEVEMENT_DRAKES2_ID";
    public const string DRAKES3 = "ACHIEVEMENT_DRAKES3_ID";
    public const string DRAKES4 = "ACHIEVEMENT_DRAKES4_ID";
    //Chests collected
    public const string CHEST1 = "ACHIEVEMENT_CHEST1_ID";
    public const string CHEST2 = "ACHIEVEMENT_CHEST2_ID";
    public const string CHEST3 = "ACHIEVEMENT_CHEST3_ID";
    //Share 
    public const string SHARE = "ACHIEVEMENT_SHARE_ID";
    //Play 20 Games
    public const string GAME20 = "ACHIEVEMENT_GAME20_ID";

    //LEADERBOARDS INTEGRATION

    //Height
    public const string HEIGHT_ID = "LEADERBOARD_HEIGHT_ID";

    //Contact us by soc network
    public const string YOUTUBE = "ACHIEVEMENT_YOUTUBE_ID";
    public const string FACEBOOK = "ACHIEVEMENT_FACEBOOK_ID";
    public const string TWITTER = "ACHIEVEMENT_TWITTER_ID";

    //ACHIEVMENTS INTEGRATION

    //Pyro title
    public const string PYRO1_IOS = "burn_flaky";
    public const string PYRO2_IOS = "pyro_flaky";
    public const string PYRO3_IOS = "pyromaniac_flaky";
    public const string PYRO4_IOS = "allfire_flaky";
    //Meter fly
    public const string METERS1_IOS = "fly_100_flaky";
    public const string METERS2_IOS = "fly_300_flaky";
    public const string METERS3_IOS = "fly_1000_flaky";
    public const string METERS4_IOS = "fly_2000_flaky";
    //Drake killed
    public const string DRAKES1_IOS = "collect_5_flaky";
    public const string DRAKES2_IOS = "collect_10_flaky";
    public const string DRAKES3_IOS = "collect_20_flaky";
    public const string DRAKES4_IOS = "collect_36_flaky";
    //Chests collected
    public const string CHEST1_IOS = "chest_1_flaky";
    public const string CHEST2_IOS = "chest_2_flaky";
    public const string CHEST3_IOS = "chest_3_flaky";
    //Share 
    public const string SHARE_IOS = "share_flaky";
    //Play 20 Games
    public const string GAME20_IOS = "game_20_flaky";

    //LEADERBOARDS INTEGRATION

    //Height
    public const string HEIGHT_ID_IOS = "highest_flaky";

    //Contact us by soc network
    public const string YOUTUBE_IOS = "youtube_flaky";
    public const string FACEBOOK_IOS = "facebook_flaky";
    public const string TWITTER_IOS = "twitter_flaky";

    /// <summary>
    /// Static, so gameplay code can unlock an achievement without a reference to this component.
    /// Reporting 100 percent progress marks the achievement as unlocked. When the user is not
    /// signed in the call is dropped silently; unlike PostScore it does not start sign-in.
    /// </summary>
    public static void GetAchievement(string achievementId)
    {
        if (PlayGamesRefused) return;

        if(Social.localUser.authenticated)
        {
            // The callback only logs, so a failed report is not retried or queued.
            Social.ReportProgress(achievementId, 100.0f, (result) =>
            {
                if (result) Debug.Log("Posted results successfully");
                else Debug.Log("Something happened during posting. Failed");
            });
        }
    }

    /// <summary>
    /// Does not check PlayGamesRefused, so this can start sign-in even after the flag is set. On
    /// platforms other than Android nothing happens while signed out.
    /// </summary>
    public void OnShowLeaderBoard()
    {
        if (!Social.localUser.authenticated)
        {
            //Authenticate if we are in android device (mobile)
            if (Application.platform == RuntimePlatform.Android)
            {
                // Builds a client config with saved games enabled, registers it, turns on plugin
                // logging and makes PlayGamesPlatform the active Social implementation; this has
                // to happen before Social.localUser.Authenticate so that sign-in goes through
                // Google Play Games.
                PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
                PlayGamesPlatform.InitializeInstance(config);
                PlayGamesPlatform.DebugLogEnabled = true;
                PlayGamesPlatform.Activate();
                // The empty callback means the leaderboard is not opened after sign-in succeeds;
                // the user has to trigger this again.
                Social.localUser.Authenticate((bool success) =>
                {
                });
            }
        }
        else
        {
            //Show leaderboard because we are authenticated
            Social.ShowLeaderboardUI();
        }
    }

    public void OnShowAchievements()
    {
        //Try to authenticate
        if (!Social.localUser.authenticated)
        {
            // Same setup as OnShowLeaderBoard, but without the Android platform check, so it runs
            // on any platform while signed out.
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
            Social.localUser.Authenticate((bool success) =>
            {
            });
        }
        else
        {
            //Show achievments because we are authenticated
            Social.ShowAchievementsUI();
        }
    }

    /// <summary>
    /// The score is only sent when already signed in; otherwise this call starts sign-in and the
    /// score is discarded, so the caller must post it again later.
    /// </summary>
    public void PostScore(string leaderboardId, long score)
    {
        if (PlayGamesRefused) return;

        //If authenticated=gained connection to the google services, post the score to the leaderboard;
        //otherwise attempt to authenticate the user.
        if (Social.localUser.authenticated == true)
        {
            Social.ReportScore(score, leaderboardId, (success) =>
            {
                if (success) Debug.Log("Posted score " + score + " to the leaderboard with id :" + leaderboardId);
                else Debug.Log("Something happened during posting, probably no internet connection");

            });
        }
        else
        {
            //Authenticate because we are not authenticated
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
            Social.localUser.Authenticate((bool success) =>
            {
            });
        }
    }

    //Social Platform Integration

    public void ShowDefaultLeaderboard()
    {
        if (PlayGamesRefused) return;

        Social.ShowLeaderboardUI();
    }

    //Get Leaderboard Scores by id
    public void GetLeaderboard(string leaderboardId)
    {
        if (PlayGamesRefused) return;

        // The leaderboard object only carries the ID into LoadScores, which asks for the top 100
        // public all-time scores; an invalid result is logged.
        ILeaderboard leaderboard = PlayGamesPlatform.Instance.CreateLeaderboard();
        leaderboard.id = leaderboardId;
        PlayGamesPlatform.Instance.LoadScores(leaderboard.id,
            LeaderboardStart.TopScores,
            rowCount: 100,
            collection: LeaderboardCollection.Public,
            timeScope: LeaderboardTimeSpan.AllTime,
            callback: (leaderBoard) =>
            {
                if (leaderBoard.Valid)
                {
                }
                else
                {
                    Debug.Log("Error retrieving leaderboard ids");
                }

            });
    }

    //helper function to retireve IUserProfile
    IUserProfile FindUser(IUserProfile[] users, string userID)
    {
        // Linear search that returns the first profile whose id matches exactly, or null when none
        // does; a null array throws.
        for (int i = 0; i < users.Length; i++)
        {
            if (users[i].id == userID)
                return users[i];
        }
        return null;
    }


}
