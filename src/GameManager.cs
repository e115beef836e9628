using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using AppsFlyerSDK;
using VoxelBusters.NativePlugins;
 
#if UNITY_PURCHASING
using UnityEngine.Purchasing.Security;
#endif //UNITY_PURCHASING

public class GameManager : MonoBehaviour
{
    public const string ApostolesAndeas = "3c879adc29a051b9e0826c49496026b0";
    public const string iAndrew = "7CAB6D19-16C3-4AC4-B905-59EA257AB9D6";
    public const string FullHD = "c6bd8d967e5ec31bbd86a14a6e982138";

    public const string FileName = "omgisthissavefile.blub";
    public const string googleFilename = "google.blub";

    public static string DailyQuestDateString = "DailyQuests";
    public static string WeeklyQuestString = "WeeklyQuests";

    //VARIABLES TO SAVE
    public bool DailyAdWatched;
    private SaveData save = new SaveData();
    private Dictionary<string, int> ints = new Dictionary<string, int>();
    private Dictionary<string, float> floats = new Dictionary<string, float>();
    private Dictionary<string, bool> bools = new Dictionary<string, bool>();
    private Dictionary<string, int[]> intArrays = new Dictionary<string, int[]>();
    private Dictionary<string, bool[]> boolArrays = new Dictionary<string, bool[]>();
    private Dictionary<string, float[]> floatArrays = new Dictionary<string, float[]>();
    //VARIABLES TO SAVE
    

    public static GameManager Instance;
    public float ThrowSensitivity = 0.3F;

    public GameMode gameMode;

    [HideInInspector]
    public int CurrentDiamondMultiplier = 1;

    public int CurrentLevel;
    public int lastUncompleteLevel;
    [HideInInspector]
    public int ReviveCounter;

    [HideInInspector]
    public bool PurchasedSomething;
    
    public int selectedEnvironmentId;
    int[] DailyQuestIds = new int[0];
    float[] DailyQuestProgress = new float[0];
    bool[] DailyFinishedQuests = new bool[0];
    int[] WeeklyQuestIds = new int[0];
    float[] WeeklyQuestProgress = new float[0];
    bool[] WeeklyFinishedQuests = new bool[0];
    int[] PermanentQuestIds = new int[0];
    float[] PermanentQuestProgress = new float[0];
    bool[] PermanentFinishedQuests = new bool[0];

    public bool enableLights = true;


    //Stats
    [HideInInspector]
    public int TotalFlamesCollected;
    float TotalSecondsInMidAir;
    int TotalDistance;
    int TotalBouncies;
    int TotalTeleports;
    int TotalBrakes;
    int TotalStickyPlatforms;
    int TotalCoins;
    int TotalRockets;
    int TotalMagnets;
    int TotalFails;

    public DateTime DateOfDailyQuests;
    public DateTime DateOfWeeklyQuests;

    public int Coins;
    public float HighScore;
    public bool[] OpenedSkins;
    public int SelectedSkinId;
    public int[] AdsSkinsWatched;
    public bool[] OpenedEnvironments;
    [HideInInspector]
    public bool PreviouslyLoggedInVK;

    public TimeSpan totalPlayTime;
    
    public DateTime lastChestOpenTime;
    public DateTime lastGameLoginTime;

    [HideInInspector]
    public bool ratedApp;
    [HideInInspector]
    public bool notNowPressed;

    public GameObject selectedBlobPrefab;
    public GameObject spawnedBlob;
    public Transform spawnPoint;
    [HideInInspector]
    public int RetriesCount;
    [HideInInspector]
    public int ChestCounter;

    float TargetHeight;
    float SumHeight;

    public bool LoadedTheGameSuccessfully;

    [HideInInspector]
    public BlobBehaviour blob;
    public bool isMenuShow;
    float currentTimeScale;

    [HideInInspector]
    public bool isEndless;

    float playStartTime = 0;
    float playTimeSaved = 0;

    [Space]
    [Header("Managers")]
    public GameObject interfacePrefab;
    public QuestManager questManager;
    [HideInInspector]
    public MainInterfaceManager interfaceReference;
    [HideInInspector]
    public UpgradeManager upgradeManager;

    public GameObject blobManagerPrefab;
    BlobManager blobManager;
    public BlobManager BlobManager {
        get {
            return blobManager;
        }
    }

    public GameObject bonusManagerPrefab;
    [HideInInspector]
    public BonusManager bonusManager;

    public BotManager botManager;

    public GameObject environmentManagerPrefab;
    [HideInInspector]
    public EnvironmentManager environmentManager;

    int currentReward;
    int nextLevelReward;

    [HideInInspector]
    public float AverageHeightPerSession;
    [HideInInspector]
    public int ChestsOpenedPerSession;
    [HideInInspector]
    public int PlayButtonClicksPerSession;
    [HideInInspector]
    public int RetriesCountPerSession;
    [HideInInspector]
    public float MaximumSessionHeight;
    [HideInInspector]
    public float SessionTime;

    [HideInInspector]
    public int DrakesCollected;
    [HideInInspector]
    public int ChestsFound;

    [HideInInspector]
    public bool PYRO1, PYRO2, PYRO3, PYRO4,
                DRAKE1, DRAKE2, DRAKE3, DRAKE4,
                CHEST1, CHEST2, CHEST3,
                METERS1, METERS2, METERS3, METERS4,
                GAME20, SHARE, TWITTER, YOUTUBE, FACEBOOK;

    [HideInInspector]
    public int GameSessions;

    [HideInInspector]
    public List<float> Heights = new List<float>();

    public enum GameMode
    {
        Endless,
        Levels,
        Testing
    }

    void Awake()
    {
        StartCoroutine(GamestartWait());
    }

    IEnumerator GamestartWait()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            yield break;
        }

        DontDestroyOnLoad(gameObject);

        InitializeManagers();
        Debug.Log("Device Id : " + SystemInfo.deviceUniqueIdentifier);
        ResetStats();

        #if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().
            EnableSavedGames()
            .Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
            Social.localUser.Authenticate((bool success) => {
                GooglePlayManaging.PlayGamesRefused = !success;
            });
        }
        #endif

        SetNextTarget(0, 200);
        SumHeight = 0;
        ReadSave();
        for (int i = 0; i < 10000; i++)
        {
            if (LoadedTheGameSuccessfully)
            {
                interfaceReference.UpdateCoinsButton(DailyAdWatched);

                interfaceReference.UpdateScore(HighScore);
                interfaceReference.RefreshCoins(Coins);

                interfaceReference.ChangeGameMode(0);
                environmentManager.GM = this;
                environmentManager.GetSceneStuff();
                environmentManager.Initialize();
                interfaceReference.GetComponent<EnvironmentScreenManager>().SelectEnvironmentKit(selectedEnvironmentId);
                questManager.RestoreOrGenerateDailyQuests(DailyQuestIds, DailyQuestProgress, DailyFinishedQuests, DateOfDailyQuests);
                questManager.RestoreOrGenerateWeeklyQuests(WeeklyQuestIds, WeeklyQuestProgress, WeeklyFinishedQuests, DateOfWeeklyQuests);
                questManager.RestoreOrGeneratePermanentQuests(PermanentQuestIds, PermanentQuestProgress, PermanentFinishedQuests);

                DailyQuestIds = questManager.GetQuestIds(QuestType.Daily);
                DailyQuestProgress = questManager.GetQuestProgresses(QuestType.Daily);
                DailyFinishedQuests = questManager.GetQuestFinished(QuestType.Daily);
                WeeklyQuestIds = questManager.GetQuestIds(QuestType.Weekly);
                WeeklyQuestProgress = questManager.GetQuestProgresses(QuestType.Weekly);
                WeeklyFinishedQuests = questManager.GetQuestFinished(QuestType.Weekly);
                PermanentQuestIds = questManager.GetQuestIds(QuestType.Permanent);
                PermanentQuestProgress = questManager.GetQuestProgresses(QuestType.Permanent);
                PermanentFinishedQuests = questManager.GetQuestFinished(QuestType.Permanent);
                interfaceReference.GetComponent<VKManager>().Initialize();

                break;
            }
            yield return new WaitForEndOfFrame();
        }
        ShowMenu();

        Application.logMessageReceived += LogHandler;
    }

    void Update()
    {
        SessionTime += Time.deltaTime;
    }

    void ResetStats()
    {
        Coins = 0;
        HighScore = 0;
        CurrentLevel = 0;
        lastUncompleteLevel = 0;
        SelectedSkinId = 0;

        if (blobManager != null)
        {
            OpenedSkins = new bool[blobManager.Blobs.Length];
            OpenedSkins[0] = true;

            AdsSkinsWatched = new int[blobManager.Blobs.Length];
            OpenedEnvironments = new bool[environmentManager.kits.Length];
        }
    }

    void InitializeManagers()
    {
        if (FindObjectOfType<MainInterfaceManager>() == null)
        {
            interfaceReference = Instantiate(interfacePrefab).GetComponent<MainInterfaceManager>();
        }
        else
        {
            interfaceReference = FindObjectOfType<MainInterfaceManager>();
        }
        interfaceReference.transform.SetParent(transform);
        upgradeManager = interfaceReference.GetComponent<UpgradeManager>();

        if (FindObjectOfType<BlobManager>() == null)
        {
            blobManager = Instantiate(blobManagerPrefab).GetComponent<BlobManager>();
        }
        else
        {
            blobManager = FindObjectOfType<BlobManager>();
        }
        blobManager.transform.SetParent(transform);


        if (FindObjectOfType<BonusManager>() == null)
        {
            bonusManager = Instantiate(bonusManagerPrefab).GetComponent<BonusManager>();
        }
        else
        {
            bonusManager = FindObjectOfType<BonusManager>();
        }
        bonusManager.transform.SetParent(transform);

        if (FindObjectOfType<EnvironmentManager>() == null)
        {
            environmentManager = Instantiate(environmentManagerPrefab).GetComponent<EnvironmentManager>();
        }
        else
        {
            environmentManager = FindObjectOfType<EnvironmentManager>();
        }

        environmentManager.transform.SetParent(transform);
    }

    public float GetTargetHeight()
    {
        return TargetHeight;
    }

    public void SetNextTarget(float target, float offsetHeight = 200)
    {

        TargetHeight = target + offsetHeight;
        SumHeight += offsetHeight;
    }

    void UpdateScore(float highScore)
    {
        interfaceReference.GetComponent<GooglePlayManaging>().PostScore("LEADERBOARD_ID_HEIGHT", (long)(highScore));

        INCREMENT_METERS_ACHIEVEMENT(highScore);
        Heights.Add(highScore);
        if (highScore > MaximumSessionHeight)
        {
            if (highScore <= 50)
                MaximumSessionHeight = 25;
            else if (highScore > 50 && highScore <= 100)
                MaximumSessionHeight = 75;
            else if (highScore > 100 && highScore <= 200)
                MaximumSessionHeight = 150;
            else if (highScore > 200)
                MaximumSessionHeight = 200;
        }
        interfaceReference.PassPerTryScore(highScore, PerTryInfo.Coins, highScore > HighScore);
        if (highScore > HighScore)
        {
            HighScore = highScore;
            interfaceReference.UpdateScore(highScore);
        }
    }

    public void UpdateHealthBars(float percent)
    {
        interfaceReference.UpdateHealthBar(percent);
    }

    public void Restart()
    {
        ChestCounter = 0;
        interfaceReference.SwitchCoinDisplay(false);

        ReviveCounter = 0;
        isMenuShow = false;
        playStartTime = Time.time;
        interfaceReference.GetComponent<EnvironmentScreenManager>().SelectEnvironmentKit(selectedEnvironmentId);

        GameObject[] obj = SceneManager.GetActiveScene().GetRootGameObjects();
        for (int i = 0; i < obj.Length; i++)
        {
            if (!obj[i].CompareTag("MainCamera", "EventSystem"))
            {
                obj[i].SetActive(true);
                if (obj[i].GetComponent<PowerMeter>())
                {
                    Destroy(obj[i].gameObject);
                }
            }
        }

        BlockManager.Instance.ClearOtherBlocksOnRestart();
        BlockManager.Instance.ResetBlocks();

        isEndless = gameMode == GameMode.Endless;
        interfaceReference.EnableEndlessInterface(isEndless);

        switch (gameMode)
        {
            case GameMode.Endless:
                BlockManager.Instance.SpawnFirstEndlessBlocks();
                SetNextTarget(0);
                break;
            case GameMode.Levels:

                TargetHeight = BlockManager.Instance.SpawnTheLevelQueue(CurrentLevel);
                interfaceReference.ShowOnScreenMessage(MainInterfaceManager.MessageType.CurrentLevel, " "+ (CurrentLevel + 1), 1.2f);

                break;
            case GameMode.Testing:
                BlockManager.Instance.SpawnBlocksOnLevel();
                break;
        }

        Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, spawnPoint.position.y + 3, -10);
        interfaceReference.HomeButton.SetActive(true);
        interfaceReference.SettingsButton.SetActive(false);
        interfaceReference.UpdateHealthBar(1);
        interfaceReference.HideAllMenus();
        Pause(false);
        SpawnBlob(spawnPoint);
        spawnedBlob.SetActive(true);
        Time.timeScale = 1;

        if(totalPlayTime.TotalMinutes > 7 || CurrentLevel > 6)
        {
            interfaceReference.GetComponent<AdManager>().RequestInterstitial();
        }

        SaveGame();
    }

    #region SCENE
    public void GameOver(float Score)
    {
        interfaceReference.SwitchCoinDisplay(true);
        bonusManager.StopAll();

        UpdateScore(Score);

        playStartTime = Time.time - playStartTime;
        RetriesCount++;

        if (RetriesCount + 1 == 2)
        {
            interfaceReference.GetComponent<AdManager>().RequestInterstitial();
        }

        TotalFails += 1;
        PerTryInfo.Fail = 1;
        PerTryInfo.SecondsInMidAir = playStartTime;
        PerTryInfo.Distance = Score;
        UpdateQuestProgresses();

        if (SystemInfo.deviceUniqueIdentifier != ApostolesAndeas)
        {
            UnityEngine.Analytics.Analytics.CustomEvent("GameOver", new Dictionary<string, object>
            {
                { "Height", Score }
            });
        }

        spawnedBlob.SetActive(false);
        if (Score > 50 && isEndless)
        {
            
            StartCoroutine(checkInternetConnection((hasInternet) =>
            {
                if (hasInternet)
                {
                    // display the internet's connection is OK
                    if (!interfaceReference.GetComponent<AdManager>().isLoaded())
                    {
                        interfaceReference.GetComponent<AdManager>().RequestRewardedVideo(null);
                    }
                    interfaceReference.ShowRevivePopup();

                    Analytics.FlurryAndroid.LogEvent("Show revive screen");
                    if (SystemInfo.deviceUniqueIdentifier != ApostolesAndeas)
                    {
                        UnityEngine.Analytics.Analytics.CustomEvent("Show revive screen");
                    }
                }
                else
                {
                    interfaceReference.ShowEndLevelPopup();
                }

            }));
        }
        else
        {
            interfaceReference.ShowEndLevelPopup();
        }
    }

    public void ReachedFinish()
    {
        interfaceReference.SwitchCoinDisplay(true);
        currentReward = BlockManager.Instance.levelManager.GetReward(CurrentLevel, lastUncompleteLevel);
        if (CurrentLevel >= lastUncompleteLevel)
        {
            lastUncompleteLevel = CurrentLevel + 1;
        }

        IQuest[] quests = questManager.GetQuestsByType(QuestType.Permanent, TargetType.FinishXLevel);
        if(quests != null)
        {
            for (int i = 0; i < quests.Length; i++)
            {
                if(quests[i].TargetAmount == (CurrentLevel + 1))
                {
                    IQuest finished = quests[i].UpdateProgress(CurrentLevel + 1);
                    if(finished != null)
                    {
                        Queue<IQuest> finshedQuests = new Queue<IQuest>();
                        finshedQuests.Enqueue(finished);
                        interfaceReference.ShowFinishedQuest(finshedQuests);
                    }
                }
            }
        }

        AppsFlyer.trackRichEvent("Finished Level " + (CurrentLevel + 1).ToString(), new Dictionary<string, string>());

        if (((CurrentLevel + 1) % 5) == 0)
        {
            float seconds = Time.time;
            float minutes = Mathf.FloorToInt(seconds / 60);
            seconds -= minutes * 60;

            if (SystemInfo.deviceUniqueIdentifier != ApostolesAndeas)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("Level " + (CurrentLevel + 1) + " finished", new Dictionary<string, object>
                {
                    { "Time", string.Format("{0:00}:{1:00}", minutes, seconds) }
                });
            }
        }
        else
        {
            if (SystemInfo.deviceUniqueIdentifier != ApostolesAndeas)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("Finished Level " + (CurrentLevel + 1));
            }

        }


        if (!PurchasedSomething)
        {
            if (CurrentLevel + 1 == 7)
            {
                interfaceReference.GetComponent<AdManager>().ShowInterstitial();

                if (SystemInfo.deviceUniqueIdentifier != ApostolesAndeas)
                {
                    UnityEngine.Analytics.Analytics.CustomEvent("View between level interstitial");
                }
            }
            else if ((CurrentLevel + 1) > 10 && (CurrentLevel + 1) <= 50)
            {
                if (((CurrentLevel + 1) - 10) % 3 == 0)
                {
                    interfaceReference.GetComponent<AdManager>().ShowInterstitial();

                    if (SystemInfo.deviceUniqueIdentifier != ApostolesAndeas)
                    {
                        UnityEngine.Analytics.Analytics.CustomEvent("View between level interstitial");
                    }
                }
            }
            else if ((CurrentLevel + 1) > 50)
            {
                if (((CurrentLevel + 1)) % 2 == 0)
                {
                    interfaceReference.GetComponent<AdManager>().ShowInterstitial();

                    if (SystemInfo.deviceUniqueIdentifier != ApostolesAndeas)
                    {
                        UnityEngine.Analytics.Analytics.CustomEvent("View between level interstitial");
                    }
                }
            }
        }

        if (CurrentLevel < BlockManager.Instance.levelManager.Levels.Count - 1)
        {
            nextLevelReward = BlockManager.Instance.levelManager.GetReward(CurrentLevel + 1, lastUncompleteLevel);
            CurrentLevel += 1;
            interfaceReference.ShowNextLevelPopup(CurrentLevel, CurrentLevel + 1, PerTryInfo.Coins, currentReward, nextLevelReward);
        }
        else
        {
            interfaceReference.ShowNextLevelPopup(CurrentLevel + 1, -1, PerTryInfo.Coins, currentReward, 0);
        }
    }

    public void GameOverSuccessful()
    {
        interfaceReference.CoinAnimation.gameObject.SetActive(true);
        interfaceReference.CoinAnimation.Play("CoinsAnimationGameover");
        PerTryInfo.Reset();
        SaveGame();
    }

    public void FinishSuccessful()
    {
        interfaceReference.CoinAnimation.gameObject.SetActive(true);
        interfaceReference.CoinAnimation.Play("CoinsAnimationNextLevel");
        playStartTime = Time.time - playStartTime;
        PerTryInfo.SecondsInMidAir = playStartTime;
        PerTryInfo.Distance = blob.ReachedHeight;
        UpdateQuestProgresses();

        AddMoney(currentReward);
        spawnedBlob.SetActive(false);
        PerTryInfo.Reset();
        SaveGame();
    }

    private void UpdateQuestProgresses(Queue<IQuest> finishedQuests = null)
    {
        if(finishedQuests == null)
        {
            finishedQuests = new Queue<IQuest>();
        }
        List<IQuest> quests = questManager.UpdateProgress(TargetType.CollectXFlames, PerTryInfo.Flames);
        for (int i = 0; i < quests.Count; i++)
        {
            finishedQuests.Enqueue(quests[i]);
        }

        TotalDistance += (int)PerTryInfo.Distance;
        quests = questManager.UpdateProgress(TargetType.FlyXDistance, (int)PerTryInfo.Distance);
        for (int i = 0; i < quests.Count; i++)
        {
            finishedQuests.Enqueue(quests[i]);
        }

        TotalSecondsInMidAir += PerTryInfo.SecondsInMidAir;
        quests = questManager.UpdateProgress(TargetType.SpendTimeInMidAir, (int)PerTryInfo.SecondsInMidAir);
        for (int i = 0; i < quests.Count; i++)
        {
            finishedQuests.Enqueue(quests[i]);
        }

        TotalBouncies += PerTryInfo.Bouncies;
        quests = questManager.UpdateProgress(TargetType.BounceOnXPlatforms, PerTryInfo.Bouncies);
        for (int i = 0; i < quests.Count; i++)
        {
            finishedQuests.Enqueue(quests[i]);
        }

        TotalStickyPlatforms += PerTryInfo.StickyPlatforms;
        quests = questManager.UpdateProgress(TargetType.GetStuckInXPlatforms, PerTryInfo.StickyPlatforms);
        for (int i = 0; i < quests.Count; i++)
        {
            finishedQuests.Enqueue(quests[i]);
        }

        TotalTeleports += PerTryInfo.Teleports;
        quests = questManager.UpdateProgress(TargetType.TeleportXTimes, PerTryInfo.Teleports);
        for (int i = 0; i < quests.Count; i++)
        {
            finishedQuests.Enqueue(quests[i]);
        }

        TotalBrakes += PerTryInfo.Breaks;
        quests = questManager.UpdateProgress(TargetType.BreakXPlatforms, PerTryInfo.Breaks);
        for (int i = 0; i < quests.Count; i++)
        {
            finishedQuests.Enqueue(quests[i]);
        }

        TotalMagnets += PerTryInfo.Magnets;
        quests = questManager.UpdateProgress(TargetType.CollectXMagnet, PerTryInfo.Magnets);
        for (int i = 0; i < quests.Count; i++)
        {
            finishedQuests.Enqueue(quests[i]);
        }

        TotalRockets += PerTryInfo.Rockets;
        quests = questManager.UpdateProgress(TargetType.CollectXRocket, PerTryInfo.Rockets);
        for (int i = 0; i < quests.Count; i++)
        {
            finishedQuests.Enqueue(quests[i]);
        }

        
        quests = questManager.UpdateProgress(TargetType.DieXTimes, PerTryInfo.Fail);
        for (int i = 0; i < quests.Count; i++)
        {
            finishedQuests.Enqueue(quests[i]);
        }

        if(finishedQuests.Count > 0)
        {
            interfaceReference.ShowFinishedQuest(finishedQuests);
        }
    }

    public void Teleport50meters()
    {
        if (SystemInfo.deviceUniqueIdentifier.Equals("3263767f7b5eb90d7ece27add6b50af5") || SystemInfo.deviceUniqueIdentifier.Equals(FullHD)) //huawei, pixel, 
        {
            spawnedBlob.GetComponent<Rigidbody2D>().isKinematic = true;
            spawnedBlob.GetComponent<BlobBehaviour>().SetImmortal(true);
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            spawnedBlob.GetComponent<Rigidbody2D>().isKinematic = true;
        }
    }

    public void Cheat()
    {
        if (SystemInfo.deviceUniqueIdentifier.Equals("3263767f7b5eb90d7ece27add6b50af5") || SystemInfo.deviceUniqueIdentifier.Equals(FullHD) || SystemInfo.deviceUniqueIdentifier.Equals(ApostolesAndeas) || Application.platform == RuntimePlatform.WindowsEditor) //huawei, pixel,
        {
            if (blobManager != null)
            {
                for (int index = 0; index < blobManager.Blobs.Length; index++)
                {
                    blobManager.Blobs[index].gameObject.GetComponent<BlobValues>().isAvilable = true;
                }
            }
            AddMoney(100000);
        }
    }

    public void OnRevive(bool value)
    {
        interfaceReference.GetComponent<AdManager>().DetachEvent(new AdEvent(OnRevive));
        if (value)
        {
            StartCoroutine(ReviveWait());
        }
        else
        {
            interfaceReference.ShowEndLevelPopup();
        }
    }

    public void onChestReached(GameEvent callback)
    {
        ChestCounter++;
        
        spawnedBlob.GetComponent<BlobBehaviour>().RefuseDeath();

        if (ChestCounter % 3 == 2)
        {
            interfaceReference.GetComponent<AdManager>().RequestInterstitial();
            Debug.Log("Requesting chest interstitial");
        }
        else if (ChestCounter % 3 == 0)
        {
            interfaceReference.GetComponent<AdManager>().ShowInterstitial();
            Debug.Log("Showing interstitial chest interstitial");

            if (SystemInfo.deviceUniqueIdentifier != ApostolesAndeas)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("View Chest interstitial");
            }
        }
        
        interfaceReference.Menu.SetActive(true);
        interfaceReference.MainPage.SetActive(false);
        interfaceReference.BottomPanel.SetActive(false);
        interfaceReference.RefillPopup.SetActive(true);
        interfaceReference.gameEvent += callback;
        bonusManager.StopRocket();
        spawnedBlob.GetComponent<Rigidbody2D>().velocity *= 0.3F;
        blob.enabled = false;
    }

    public void onPlayerPositionChange(float realHeight)
    {
        float centeredHeight = TargetHeight - realHeight;
        interfaceReference.UpdateProgressBar(centeredHeight, isEndless ? 200f : TargetHeight);
    }

    public void onPlayerRealPositionChange(float reachedHeight)
    {
        CurrentDiamondMultiplier = ((int)reachedHeight) / 700;
        interfaceReference.UpdateHighScoreText(reachedHeight);
    }

    private void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            Debug.Log("Pausing app, sending session info");
            if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor &&  !SystemInfo.deviceUniqueIdentifier.Equals("3263767f7b5eb90d7ece27add6b50af5")
                && !SystemInfo.deviceUniqueIdentifier.Equals("2afb2aa83a1d20fa21b8737853a157a2") && !SystemInfo.deviceUniqueIdentifier.Equals(FullHD))
            {
                SendSessionInfo();
            }
        }
        else
        { }
    }

    private void OnDestroy()
    {
        Application.logMessageReceived -= LogHandler;
    }

    private void LogHandler(string logString, string StackTrace, LogType type)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(interfaceReference.LogText.text);
        switch (type)
        {
            case LogType.Log:
                builder.Append("Log: ");
                break;
            case LogType.Error:
                builder.Append("Error: ");
                break;
        }
        builder.Append("\n" + logString);
        builder.Append("\n" + StackTrace);
        interfaceReference.LogText.text = builder.ToString();
    }

    void SpawnBlob(Transform spawnPoint)
    {
        if (spawnedBlob)
        {
            Destroy(spawnedBlob);
        }
        spawnedBlob = Instantiate(selectedBlobPrefab, spawnPoint.position, Quaternion.identity);
        CameraControl.target = spawnedBlob.transform;
        bonusManager.AppendBlob(spawnedBlob);
    }
    #endregion

    private void OnEnable()
    {
        Application.logMessageReceived += IOSPlugin.LogToiOS;
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= IOSPlugin.LogToiOS;
    }

    public void ShowMenu()
    {
        interfaceReference.SwitchCoinDisplay(true);
        bonusManager.StopAll();

        isMenuShow = true;

        GameObject[] obj = SceneManager.GetActiveScene().GetRootGameObjects();
        for (int i = 0; i < obj.Length; i++)
        {
            if (!obj[i].CompareTag("MainCamera", "EventSystem"))
            {
                Destroy(obj[i].gameObject);
            }
        }
        if (spawnedBlob != null && spawnedBlob.activeSelf)
        {
            if (blob != null)
            {
                PerTryInfo.Distance = blob.ReachedHeight;
                playStartTime = Time.time - playStartTime;
                PerTryInfo.SecondsInMidAir = playStartTime;
                UpdateScore(blob.ReachedHeight);
                spawnedBlob.SetActive(false);
            }
        }
        else
        {
            PerTryInfo.Reset();
        }
        
        if (interfaceReference.GetComponent<DailyRewardSystem.TimedRewards>().RewardAvailable())
        {
            interfaceReference.GetComponent<DailyRewardSystem.TimedRewardsInterface>().AnimatedChest.SetBool("Ready", true);
        }
        
        if(HighScore > 300 || CurrentLevel > 8)
        {
            if(interfaceReference.tutorialManager.BuyFlakyTutorialWatched && !interfaceReference.tutorialManager.EnvironmentTutorialWatched)
            {
                interfaceReference.InstantiateEnvironmentTutorial();
            }
        }

        if (LoadedTheGameSuccessfully)
        {
            interfaceReference.QuestButtonMarker.SetActive(questManager.CheckAnyActiveQuestAvailable());

            UpdateQuestProgresses();
            interfaceReference.ShowAskForReviewMenu();
            PerTryInfo.Reset();
            SaveGame();
        }
    }

    public void HideMenu()
    {
        GameObject[] obj = SceneManager.GetActiveScene().GetRootGameObjects();
        for (int i = 0; i < obj.Length; i++)
        {
            if (!obj[i].CompareTag("MainCamera", "EventSystem"))
            {
                obj[i].SetActive(true);
            }
        }
        if (spawnedBlob != null)
        {
            spawnedBlob.SetActive(true);
        }
        interfaceReference.Menu.SetActive(false);
        Pause(true);
    }

    public void Pause(bool isPause)
    {
        Time.timeScale = isPause ? 0 : 1;
        if (blob != null)
        {
            blob.enabled = !isPause;
        }
    }

    public bool SpendMoney(int cost)
    {
        if (Coins < cost)
        {
            return false;
        }
        Coins -= cost;

        interfaceReference.RefreshCoins(Coins);

        return true;
    }

    public void AddMoney(int amount)
    {
        Coins += amount;
        interfaceReference.RefreshCoins(Coins);
    }

    public void SwitchEnvironment(int offset)
    {
        selectedEnvironmentId += offset;

        if (selectedEnvironmentId >= environmentManager.kits.Length)
        {
            selectedEnvironmentId = 0;
        }
        else if (selectedEnvironmentId < 0)
        {
            selectedEnvironmentId = environmentManager.kits.Length - 1;
        }
        interfaceReference.GetComponent<EnvironmentScreenManager>().SelectEnvironmentKit(selectedEnvironmentId);
    }

    public void AddPerTryCoin(int amount)
    {
        PerTryInfo.Coins += amount;

        interfaceReference.RefreshPerTryCoins(PerTryInfo.Coins);
    }

    #region Save Data

    public void SaveGame()
    {

        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new VersionDeserializationBinder();
        string path = pathForDocumentsFile(FileName);
        SetDictionaryVariables();
        save.ints = SaveData.IntDictToString(ints);
        save.floats = SaveData.FloatDictToString(floats);
        save.bools = SaveData.BoolDictToString(bools);
        save.intArrays = SaveData.IntArrayDictToString(intArrays);
        save.floatArrays = SaveData.FloatArrayDictToString(floatArrays);
        save.boolArrays = SaveData.BoolArrayDictToString(boolArrays);
        FileStream file = File.Create(path);
        try
        {
            formatter.Serialize(file, save);
            Debug.Log("Saved succesfully using the new method");
        }
        catch (IOException e)
        {
            Debug.Log("Had problems with saving. Reason: " + e);
        }
        finally{
            file.Close();
        }
    }

    void ReadSave()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new VersionDeserializationBinder();
        string path = pathForDocumentsFile(FileName);
        
        

        if (File.Exists(path))
        {
            Debug.Log("Loading " + path);
            bool wellLoaded = true;
            FileStream file = File.Open(path, FileMode.Open);
            try
            {
                Debug.Log("Deserializing SaveData object");
                save = (SaveData)formatter.Deserialize(file);
                Debug.Log("Deserializing success");
                file.Close();

                ints = SaveData.StringToIntDict(save.ints);
                floats = SaveData.StringToFloatDict(save.floats);
                bools = SaveData.StringToBoolDict(save.bools);
                intArrays = SaveData.StringToIntArrayDict(save.intArrays);
                floatArrays = SaveData.StringToFloatArrayDict(save.floatArrays);
                boolArrays = SaveData.StringToBoolArrayDict(save.boolArrays);
            }
            catch (Exception exception)
            {
                Debug.Log(exception);
                Debug.Log("Couldn't deserialize SaveGame. Checking old readsave method!");
                save = new SaveData();
                file.Close();
                OldReadSave();
                wellLoaded = false;
            }

            if (wellLoaded)
            {
                ProcessSaveData();
                CheckBlobArrays();
                LoadedTheGameSuccessfully = true;
            }
        }
        else
        {
            Debug.Log("No Saves found.");
            CheckBlobArrays();
            upgradeManager.blobStats.ResetStats();
            SaveGame();
            LoadedTheGameSuccessfully = true;

            Text text = gameObject.AddComponent<Text>();
            ZaldeTra.Localization.UILocalization localization = gameObject.AddComponent<ZaldeTra.Localization.UILocalization>();
            localization.Key = "UI/Notification/Title";
            localization.OnChangeLocalization();
            string title = localization.UiText.text;
            localization.OnChangeLocalization();
            localization.Key = "UI/Notification/TopTrayText";
            string trayNotificationText = localization.UiText.text;
            localization.OnChangeLocalization();
            localization.Key = "UI/Notification/NotificationBody";
            string notificationBodyText = localization.UiText.text;
            Destroy(text);
            Destroy(localization);

            //prosto eshte push, 3 dit, repeat on week
            if (interfaceReference.ScheduleNotification(259200, eNotificationRepeatInterval.WEEK, title, trayNotificationText, notificationBodyText, "day", 3))
            {
                Debug.Log("Scheduled a push notification in 3 days, repeating every week");
            }
            //prosto eshte w8, 7 dit
            if (interfaceReference.ScheduleNotification(604800, eNotificationRepeatInterval.WEEK, title, trayNotificationText, notificationBodyText, "day", 7))
            {
                Debug.Log("Scheduled a push notification in 7 days, repeating every week");
            }
        }
    }

    void OldReadSave()
    {
        Debug.Log("Reading savefile using old read method");
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new VersionDeserializationBinder();
        string path = pathForDocumentsFile(FileName);
        FileStream file;
        if (File.Exists(path))
        {
            Debug.Log("File exists");

            file = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Read);
            try
            {
                Debug.Log("Deserializing old save");
                GameData saveGame = (GameData)formatter.Deserialize(file);
                Debug.Log("Deserializing success");
                if (file.Length == 0)
                {
                    SaveGame();
                }
                file.Close();
                OldLoadActualData(saveGame);
            }
            catch (SerializationException exception)
            {
                Debug.Log(exception);
                file.Close();
                SaveGame();
            }
            finally
            {
                file.Close();
                CheckBlobArrays();
                LoadedTheGameSuccessfully = true;

                SaveGame();
            }
        }
        else
        {
            file = new FileStream(path, FileMode.CreateNew, FileAccess.ReadWrite);
            try
            {
                GameData saveGame = (GameData)formatter.Deserialize(file);
                if (file.Length == 0)
                {
                    Debug.Log("File does not exist, create new");
                    SaveGame();
                }
                return;
            }
            catch
            {
                file.Close();
                SaveGame();
            }
            finally
            {
                file.Close();
                CheckBlobArrays();
                LoadedTheGameSuccessfully = true;
            }
        }
    }

    void ReadSave(byte[] byteData)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new VersionDeserializationBinder();
        MemoryStream memoryStream = new MemoryStream(byteData);
        try
        {
            GameData saveGame = (GameData)formatter.Deserialize(memoryStream);
            OldLoadActualData(saveGame);
        }
        catch (SerializationException exception)
        {
            Debug.Log("An exception ocurred during binary reading, reason : " + exception.Message);
            SaveGame();
        }
        finally
        {
            memoryStream.Close();
        }
        LoadedTheGameSuccessfully = true;
    }

    void ProcessSaveData()
    {
        Coins = GetInt("Coins");
        HighScore = GetFloat("HighScore");
        OpenedSkins = GetBoolArray("OpenedSkin");
        OpenedEnvironments = GetBoolArray("OpenedEnvironment");
        SelectedSkinId = GetInt("SelectedSkinId");
        AdsSkinsWatched = GetIntArray("AdsSkinsWatched");
        CurrentLevel = GetInt("CurrentLevel");
        lastUncompleteLevel = GetInt("LastCompleteLevel");
        PreviouslyLoggedInVK = GetBool("VKCheck");
        DailyAdWatched = GetBool("DailyAd");
        selectedEnvironmentId = GetInt("SelectedEnvironment");
        
        try
        {
            lastGameLoginTime = new DateTime(DateTime.Now.Year, GetInt("LastLoginMonth"), GetInt("LastLoginDay"));
            if (lastGameLoginTime > DateTime.Now)
                lastGameLoginTime = lastGameLoginTime.AddYears(-1);
        }
        catch
        {
            lastGameLoginTime = DateTime.Now;
        }
        if ((DateTime.Now - lastGameLoginTime).Days >= 1)
        {
            DailyAdWatched = false;
        }

        PYRO1 = GetBool("PYRO1");
        PYRO2 = GetBool("PYRO2");
        PYRO3 = GetBool("PYRO3");
        PYRO4 = GetBool("PYRO4");

        DRAKE1 = GetBool("DRAKE1");
        DRAKE2 = GetBool("DRAKE2");
        DRAKE3 = GetBool("DRAKE3");
        DRAKE4 = GetBool("DRAKE4");

        METERS1 = GetBool("METERS1");
        METERS2 = GetBool("METERS2");
        METERS3 = GetBool("METERS3");
        METERS4 = GetBool("METERS4");

        CHEST1 = GetBool("CHEST1");
        CHEST2 = GetBool("CHEST2");
        CHEST3 = GetBool("CHEST3");

        GAME20 = GetBool("GAME20");
        SHARE = GetBool("SHARE");
        GameSessions = GetInt("GameSessions");
        ChestsFound = GetInt("ChestsFound");

        totalPlayTime = new TimeSpan(GetInt("TotalPlayTimeHours"), GetInt("TotalPlayTimeMinutes"), GetInt("TotalPlayTimeSeconds"));

        interfaceReference.tutorialManager.BuyFlakyTutorialWatched = GetBool("BuyFlakyTutorial"); 
        interfaceReference.tutorialManager.WatchAdsTutorialWatched = GetBool("WatchAdsTutorial");
        interfaceReference.tutorialManager.EnvironmentTutorialWatched = GetBool("EnvironmentTutorial");


        ratedApp = GetBool("RatedApp");
        notNowPressed = GetBool("NotNowPressed");

        INCREMENT_GAME20_ACHIEVEMENT();

        string DailyQuestString = PlayerPrefs.GetString(DailyQuestDateString, (DateTime.Now - new TimeSpan(1, 0, 1, 0)).ToString("O"));
        string WeeklyQuestDate = PlayerPrefs.GetString(WeeklyQuestString, (DateTime.Now - new TimeSpan(7, 0, 1, 0)).ToString("O"));

        DateOfDailyQuests = DateTime.ParseExact(DailyQuestString, "O", CultureInfo.InvariantCulture);
        DateOfWeeklyQuests = DateTime.ParseExact(WeeklyQuestDate, "O", CultureInfo.InvariantCulture);

        DailyQuestIds = GetIntArray("DailyQuestIds");
        DailyQuestProgress = GetFloatArray("DailyQuestProgresses");
        DailyFinishedQuests = GetBoolArray("DailyFinished");

        WeeklyQuestIds = GetIntArray("WeeklyQuestIds");
        WeeklyQuestProgress = GetFloatArray("WeeklyQuestProgresses");
        WeeklyFinishedQuests = GetBoolArray("WeeklyFinished");

        PermanentQuestIds = GetIntArray("PermanentQuestIds");
        PermanentQuestProgress = GetFloatArray("PermanentQuestProgresses");
        PermanentFinishedQuests = GetBoolArray("PermanentFinished");


        TotalFlamesCollected = GetInt("FlamesCollected");
        TotalSecondsInMidAir = GetFloat("TotalSecondsInAir");
        TotalDistance = GetInt("TotalDistance");
        TotalBouncies = GetInt("TotalBounces");
        TotalTeleports = GetInt("TotalTeleports");
        TotalBrakes = GetInt("TotalBrokenPlatforms");
        TotalStickyPlatforms = GetInt("TotalStickyPlatforms");
        TotalCoins = GetInt("TotalCollectedCoins");
        TotalRockets = GetInt("TotalCollectedRockets");
        TotalMagnets = GetInt("TotalCollectedMagnets");
        TotalFails = GetInt("TotalFails");

        PurchasedSomething = GetBool("PurchasedSomethiing");

        upgradeManager.blobStats.LoadStats();
    }

    void OldLoadActualData(GameData data)
    {
        Debug.Log("Begin loading old data");
        Coins = data.Coins;
        HighScore = data.HighScore;
        OpenedSkins = data.OpenedSkins;
        SelectedSkinId = data.SelectedSkinId;
        AdsSkinsWatched = data.AdsSkinsWatched;
        CurrentLevel = data.CurrentLevel;

        lastUncompleteLevel = data.lastCompleteLevel;
        if (lastUncompleteLevel < 0)
        {
            lastUncompleteLevel = CurrentLevel;
        }

        PreviouslyLoggedInVK = data.PreviouslyLoggedInVK;
        DailyAdWatched = data.DailyAdWatched;

        selectedEnvironmentId = data.selectedEnvironmentId;

        try
        {
            lastGameLoginTime = new DateTime(DateTime.Now.Year, data.lastLoginMonth, data.lastLoginDay);
            if (lastGameLoginTime > DateTime.Now)
                lastGameLoginTime = lastGameLoginTime.AddYears(-1);
        }
        catch
        {
            lastGameLoginTime = DateTime.Now;
        }
        if ((DateTime.Now - lastGameLoginTime).Days >= 1)
        {
            DailyAdWatched = false;
        }

        PYRO1 = data.PYRO1;
        PYRO2 = data.PYRO2;
        PYRO3 = data.PYRO3;
        PYRO4 = data.PYRO4;

        DRAKE1 = data.DRAKE1;
        DRAKE2 = data.DRAKE2;
        DRAKE3 = data.DRAKE3;
        DRAKE4 = data.DRAKE4;

        METERS1 = data.METERS1;
        METERS2 = data.METERS2;
        METERS3 = data.METERS3;
        METERS4 = data.METERS4;

        CHEST1 = data.CHEST1;
        CHEST2 = data.CHEST2;
        CHEST3 = data.CHEST3;

        GAME20 = data.GAME20;
        SHARE = data.SHARE;
        GameSessions = data.GameSessions;

        totalPlayTime = new TimeSpan(data.totalPlayTimeHours, data.totalPlayTimeMinutes, data.totalPlayTimeSeconds);
        

        INCREMENT_GAME20_ACHIEVEMENT();

        Debug.Log("Finished loading old data");
    }

    public static string pathForDocumentsFile(string filename)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string path = Application.persistentDataPath.Substring(0, Application.persistentDataPath.Length - 5);
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(Path.Combine(path, "Documents"), filename);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            string path = Application.persistentDataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename);
        }
        else
        {
            string path = Application.dataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename);
        }
    }

    #region ByteSaveData
    private void SetDictionaryVariables()
    {
        Debug.Log("Setting dictionaries");
        if(save == null)
        {
            save = new SaveData();
        }
        SetInt("Coins", Coins);
        SetFloat("HighScore", HighScore);
        SetBoolArray("OpenedSkin", OpenedSkins);
        SetInt("SelectedSkinId", SelectedSkinId);
        SetIntArray("AdsSkinsWatched", AdsSkinsWatched);


        SetInt("LastLoginMonth", DateTime.Now.Month);
        SetInt("LastLoginDay", DateTime.Now.Day);
        SetInt("SelectedEnvironment", selectedEnvironmentId);

        SetBool("DailyAd", DailyAdWatched);


        SetInt("FlamesCollected", TotalFlamesCollected);
        SetInt("DrakesCollected", DrakesCollected);
        SetInt("ChestsFound", ChestsFound);
        SetBool("PYRO1", PYRO1);
        SetBool("PYRO2", PYRO2);
        SetBool("PYRO3", PYRO3);
        SetBool("PYRO4", PYRO4);
        SetBool("DRAKE1", DRAKE1);
        SetBool("DRAKE2", DRAKE2);
        SetBool("DRAKE3", DRAKE3);
        SetBool("DRAKE4", DRAKE4);
        SetBool("CHEST1", CHEST1);
        SetBool("CHEST2", CHEST2);
        SetBool("CHEST3", CHEST3);
        SetBool("METERS1", METERS1);
        SetBool("METERS2", METERS2);
        SetBool("METERS3", METERS3);
        SetBool("METERS4", METERS4);
        SetBool("GAME20", GAME20);
        SetBool("SHARE", SHARE);
        SetBool("TWITTER", TWITTER);
        SetBool("YOUTUBE", YOUTUBE);
        SetBool("FACEBOOK", FACEBOOK);
        SetInt("GameSessions", GameSessions);
        SetInt("CurrentLevel", CurrentLevel);
        SetInt("LastCompleteLevel", lastUncompleteLevel);
        SetBool("VKCheck", PreviouslyLoggedInVK);
        
        SetIntArray("CoinsUpgradeLevel", upgradeManager.blobStats.CoinMultiplierLevel);
        SetIntArray("MassUpgradeLevel", upgradeManager.blobStats.MassMultiplierLevel);
        SetIntArray("MagnetUpgradeLevel", upgradeManager.blobStats.MagnetUpgradeLevel);
        SetIntArray("RocketUpgradeLevel", upgradeManager.blobStats.RocketBonusLevel);
        SetIntArray("WaterUpgradeLevel", upgradeManager.blobStats.WaterResistanceLevel);
        SetIntArray("BlackholeUpgradeLevel", upgradeManager.blobStats.BlackholeResistanceLevel);

        SetBool("BuyFlakyTutorial", interfaceReference.tutorialManager.BuyFlakyTutorialWatched);
        SetBool("WatchAdsTutorial", interfaceReference.tutorialManager.WatchAdsTutorialWatched);
        SetBool("EnvironmentTutorial", interfaceReference.tutorialManager.EnvironmentTutorialWatched);
        SetBool("RatedApp", ratedApp);
        SetBool("NotNowPressed", notNowPressed);

        DailyQuestIds = questManager.GetQuestIds(QuestType.Daily);
        DailyQuestProgress = questManager.GetQuestProgresses(QuestType.Daily);
        DailyFinishedQuests = questManager.GetQuestFinished(QuestType.Daily);

        WeeklyQuestIds = questManager.GetQuestIds(QuestType.Weekly);
        WeeklyQuestProgress = questManager.GetQuestProgresses(QuestType.Weekly);
        WeeklyFinishedQuests = questManager.GetQuestFinished(QuestType.Weekly);

        PermanentQuestIds = questManager.GetQuestIds(QuestType.Permanent);
        PermanentQuestProgress = questManager.GetQuestProgresses(QuestType.Permanent);
        PermanentFinishedQuests = questManager.GetQuestFinished(QuestType.Permanent);

        SetIntArray("DailyQuestIds", DailyQuestIds);
        SetFloatArray("DailyQuestProgresses", DailyQuestProgress);
        SetBoolArray("DailyFinished", DailyFinishedQuests);

        SetIntArray("WeeklyQuestIds", WeeklyQuestIds);
        SetFloatArray("WeeklyQuestProgresses", WeeklyQuestProgress);
        SetBoolArray("WeeklyFinished", WeeklyFinishedQuests);

        SetIntArray("PermanentQuestIds", PermanentQuestIds);
        SetFloatArray("PermanentQuestProgresses", PermanentQuestProgress);
        SetBoolArray("PermanentFinished", PermanentFinishedQuests);

        SetInt("FlamesCollected", TotalFlamesCollected);
        SetFloat("TotalSecondsInAir", TotalSecondsInMidAir);
        SetInt("TotalDistance", TotalDistance);
        SetInt("TotalBounces", TotalBouncies);
        SetInt("TotalTeleports", TotalTeleports);
        SetInt("TotalBrokenPlatforms", TotalBrakes);
        SetInt("TotalStickyPlatforms", TotalStickyPlatforms);
        SetInt("TotalCollectedCoins", TotalCoins);
        SetInt("TotalCollectedRockets", TotalRockets);
        SetInt("TotalCollectedMagnets", TotalMagnets);
        SetInt("TotalFails", TotalFails);

        SetBool("PurchasedSomethiing", PurchasedSomething);
        SetBoolArray("OpenedEnvironment", OpenedEnvironments);

        int secondsSinceSave = (int)(Time.time - playTimeSaved);
        playTimeSaved += secondsSinceSave;
        totalPlayTime += new TimeSpan(0, 0, secondsSinceSave);

        SetInt("TotalPlayTimeSeconds", totalPlayTime.Seconds);
        SetInt("TotalPlayTimeMinutes", totalPlayTime.Minutes);
        SetInt("TotalPlayTimeHours", (int)totalPlayTime.TotalHours);
    }

    void CheckBlobArrays()
    {

        Debug.Log("Checking blob arrays");
        if (OpenedSkins == null || OpenedSkins.Length == 0)
        {
            OpenedSkins = new bool[blobManager.Blobs.Length];
        }
        OpenedSkins[0] = true;
        if (AdsSkinsWatched == null || AdsSkinsWatched.Length == 0)
        {

            AdsSkinsWatched = new int[blobManager.Blobs.Length];
        }
        if (OpenedEnvironments == null || OpenedEnvironments.Length == 0)
        {
            OpenedEnvironments = new bool[environmentManager.kits.Length];
        }
        OpenedEnvironments[0] = true;
        upgradeManager.blobStats.LoadStats();
        Debug.Log("Finished checking blob arrays");
    }
    #endregion

    #region Helper Methods For Save Dictionaries
    public void SetInt(string id, int value)
    {
        if (ints.ContainsKey(id))
        {
            ints[id] = value;
        }
        else
        {
            ints.Add(id, value);
        }
    }

    public int GetInt(string id)
    {
        return (ints.ContainsKey(id)) ? ints[id] : 0;
    }

    public void SetFloat(string id, float value)
    {
        if (floats.ContainsKey(id))
        {
            floats[id] = value;
        }
        else
        {
            floats.Add(id, value);
        }
    }

    public float GetFloat(string id)
    {
        return (floats.ContainsKey(id)) ? floats[id] : 0f;
    }

    public void SetBool(string id, bool value)
    {
        if (bools.ContainsKey(id))
        {
            bools[id] = value;
        }
        else
        {
            bools.Add(id, value);
        }
    }

    public bool GetBool(string id)
    {
        return (bools.ContainsKey(id)) ? bools[id] : false;
    }

    public void SetIntArray(string id, int[] value)
    {
        if (intArrays.ContainsKey(id))
        {
            intArrays[id] = value;
        }
        else
        {
            intArrays.Add(id, value);
        }
    }

    public int[] GetIntArray(string id)
    {
        return (intArrays.ContainsKey(id)) ? intArrays[id] : new int[0];
    }

    public void SetFloatArray(string id, float[] value)
    {
        if (floatArrays.ContainsKey(id))
        {
            floatArrays[id] = value;
        }
        else
        {
            floatArrays.Add(id, value);
        }
    }

    public float[] GetFloatArray(string id)
    {
        return (floatArrays.ContainsKey(id)) ? floatArrays[id] : new float[0];
    }

    public void SetBoolArray(string id, bool[] value)
    {
        if (boolArrays.ContainsKey(id))
        {
            boolArrays[id] = value;
        }
        else
        {
            boolArrays.Add(id, value);
        }
    }

    public bool[] GetBoolArray(string id)
    {
        return (boolArrays.ContainsKey(id)) ? boolArrays[id] : new bool[0];
    }
    #endregion


    #endregion


    IEnumerator checkInternetConnection(Action<bool> action)
    {
        WWW www = new WWW("http://google.com");
        yield return www;
        if (www.error != null)
        {
            action(false);
        }
        else
        {
            action(true);
        }
    }

    IEnumerator ReviveWait()
    {
        interfaceReference.SwitchCoinDisplay(false);
        yield return new WaitForSecondsRealtime(0.5f);
        AddPerTryCoin(100 + (150 * ReviveCounter));
        ReviveCounter++;
        playStartTime = Time.time;

        BlobBehaviour revivedBlob = spawnedBlob.GetComponent<BlobBehaviour>();

        revivedBlob.transform.position = new Vector2(0, -1.92f) + (Vector2)Camera.main.transform.position;
        revivedBlob.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        CameraControl.target = revivedBlob.transform;

        KillZone.SpawnSafePlatform();
        if (isEndless)
        {
            revivedBlob.SetMass(revivedBlob.BaseMass);
        }
        else
        {
            revivedBlob.SetMass(revivedBlob.BaseMass * 0.4f);
        }

        revivedBlob.Revive();
        BlockManager.Instance.GetDeadZone().transform.position = new Vector3(BlockManager.Instance.GetDeadZone().transform.position.x, revivedBlob.transform.position.y - 11, 0);
        BlockManager.Instance.GetDeadZone().SetActive(true);


        if (isEndless)
        {
            revivedBlob.SetImmortal(true);
            yield return new WaitForSeconds(3);
            revivedBlob.SetImmortal(false);
        }
    }

    #region Send Session Data
    public void RegisterPlayButtonClick()
    {
        PlayButtonClicksPerSession += 1;
    }

    public void RegisterChestOpenClick()
    {
        ChestsOpenedPerSession += 1;
    }

    public void CalculateAverageHeight()
    {
        float sum = 0;
        for (int i = 0; i < Heights.Count; i++)
        {
            sum += Heights[i];
        }
        AverageHeightPerSession = sum / Mathf.Max(1, Heights.Count);
        if (AverageHeightPerSession <= 50)
            AverageHeightPerSession = 25;
        else if (AverageHeightPerSession > 50 && AverageHeightPerSession <= 100)
            AverageHeightPerSession = 75;
        else if (AverageHeightPerSession > 100 && AverageHeightPerSession <= 200)
            AverageHeightPerSession = 150;
        else if (AverageHeightPerSession > 200)
            AverageHeightPerSession = 200;
    }

    public void SendSessionInfo()
    {
        try
        {
            CalculateAverageHeight();
            Dictionary<string, object> analytics = new Dictionary<string, object>();
            analytics.Add("Average height : ", AverageHeightPerSession);
            analytics.Add("Chests opened : ", ChestsOpenedPerSession);
            analytics.Add("Play button press : ", PlayButtonClicksPerSession);
            analytics.Add("Retries : ", RetriesCountPerSession);
            analytics.Add("Maximum session height : ", MaximumSessionHeight);

            int minutes = (int)(SessionTime / 60);
            analytics.Add("Session time : ", string.Format("{0:00}", minutes));
            if (SystemInfo.deviceUniqueIdentifier != ApostolesAndeas)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("Session info", analytics);
            }
            ChestsOpenedPerSession = 0;
            PlayButtonClicksPerSession = 0;
            AverageHeightPerSession = 0;
            Heights = new List<float>();
            RetriesCountPerSession = 0;
            MaximumSessionHeight = 0;
            SessionTime = 0;
        }
        catch { }
    }

    #endregion

    #region Achievements
    public void INCREMENT_PYRO_ACHIEVEMENT()
    {
        TotalFlamesCollected++;
        if (TotalFlamesCollected >= 10 && PYRO1 == false)
        {
            PYRO1 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_PYRO1");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("burn_flaky");
        }
        else if (TotalFlamesCollected >= 50 && PYRO2 == false)
        {
            PYRO2 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_PYRO2");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("pyro_flaky");
        }
        else if (TotalFlamesCollected >= 300 && PYRO3 == false)
        {
            PYRO3 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_PYRO3");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("pyromaniac_flaky");
        }
        else if (TotalFlamesCollected >= 1000 && PYRO4 == false)
        {
            PYRO4 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_PYRO4");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("allfire_flaky");
        }
    }

    public void INCREMENT_DRAKES_ACHIEVEMENT()
    {
        DrakesCollected++;
        if (DrakesCollected >= 5 && DRAKE1 == false)
        {
            DRAKE1 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_DRAKE1");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("collect_5_flaky");
        }
        else if (DrakesCollected >= 10 && DRAKE2 == false)
        {
            DRAKE2 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_DRAKE2");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("collect_10_flaky");
        }
        else if (DrakesCollected >= 20 && DRAKE3 == false)
        {
            DRAKE3 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_DRAKE3");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("collect_20_flaky");
        }
        else if (DrakesCollected >= 36 && DRAKE4 == false)
        {
            DRAKE4 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_DRAKE4");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("collect_36_flaky");
        }
    }

    public void INCREMENT_CHESTS_ACHIEVEMENT()
    {
        ChestsFound++;
        if (ChestsFound >= 1 && CHEST1 == false)
        {
            CHEST1 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_CHEST1");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("chest_1_flaky");
        }
        else if (ChestsFound >= 2 && CHEST2 == false)
        {
            CHEST2 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_CHEST2");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("chest_2_flaky");
        }
        else if (ChestsFound >= 3 && CHEST3 == false)
        {
            CHEST3 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_CHEST3");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("chest_3_flaky");
        }
    }

    public void INCREMENT_METERS_ACHIEVEMENT(float meters)
    {
        if (meters >= 100 && METERS1 == false)
        {
            METERS1 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_METERS1");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("fly_100_flaky");
        }
        else if (meters >= 300 && METERS2 == false)
        {
            METERS2 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_METERS2");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("fly_300_flaky");
        }
        else if (meters >= 1000 && METERS3 == false)
        {
            METERS3 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_METERS3");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("fly_1000_flaky");
        }
        else if (meters >= 2000 && METERS4 == false)
        {
            METERS4 = true;
            if (Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_METERS4");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("fly_2000_flaky");
        }
    }

    public void GET_SHARE_ACHIEVEMENT()
    {
        ShareSheet shareSheet = new ShareSheet();
        shareSheet.Text = "BEST GAME EVER!";
        shareSheet.URL = "http://share.example/game";

        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);
    }

    public void GET_FACEBOOK_ACHIEVEMENT()
    {
        Application.OpenURL("https://facebook.example/studio/");
        if (Application.platform == RuntimePlatform.Android)
            GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_FACEBOOK");
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            GooglePlayManaging.GetAchievement("facebook_flaky");
    }
    public void GET_TWITTER_ACHIEVEMENT()
    {
        Application.OpenURL("https://twitter.example/studio");
        if (Application.platform == RuntimePlatform.Android)
            GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_TWITTER");
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            GooglePlayManaging.GetAchievement("twitter_flaky");
    }
    public void GET_YOUTUBE_ACHIEVEMENT()
    {
        Application.OpenURL("https://youtube.example/channel/studio"); 
        if (Application.platform == RuntimePlatform.Android)
            GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_YOUTUBE");
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            GooglePlayManaging.GetAchievement("youtube_flaky");
    }

    private void FinishedSharing(eShareResult _result)
    {
        Debug.Log("Finished sharing");
        AddMoney(100);
        Debug.Log("Share Result = " + _result);
        if (SHARE == false)
        {
            SHARE = true;
            if (UnityEngine.Application.platform == RuntimePlatform.Android)
                GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_SHARE");
            else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
                GooglePlayManaging.GetAchievement("share_flaky");
        }
    }

    public void INCREMENT_GAME20_ACHIEVEMENT()
    {
        GameSessions++;
        if (GameSessions >= 20 && GAME20 == false)
        {
            GAME20 = true;
            GooglePlayManaging.GetAchievement("ACHIEVEMENT_ID_GAME20");
        }
    }
    #endregion

}

public class BotManager : MonoBehaviour
{
}

/// <summary>
/// Binds the saved SaveData and GameData type names, whatever assembly wrote them, to this build's types.
/// </summary>
public sealed class VersionDeserializationBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (typeName == typeof(SaveData).FullName)
        {
            return typeof(SaveData);
        }
        if (typeName == typeof(GameData).FullName)
        {
            return typeof(GameData);
        }
        return null;
    }
}
