/*
 * Runs the game's whole UI layer from one component that persists across scenes: menu screens, the
 * in-level HUD, end-of-level and revive popups, a loading overlay built at runtime, ads, local
 * notifications, sharing and tutorials. Screens open through the Press handlers. Each handler
 * resets the bottom buttons and gesture handlers, hides the other menus, then installs a new
 * backButtonCallback; Update runs that callback on Escape, and closing the screen puts
 * DefaultBackButtonAction back. Game state is read and written through GameManager.Instance and
 * BlobManager.Instance. Ad calls go to a sibling AdManager, whose completion callbacks restore the
 * UI and detach themselves. Animated values such as the health bar, coin counter, revive countdown
 * and on-screen message run in coroutines, and each one is stopped before it restarts so only one
 * of each runs at a time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Analytics;
using ZaldeTra.Localization;
using Exception = System.Exception;

/// <summary>
/// Parameterless callback type for the gameEvent field, which OnChestButtonPressed raises.
/// </summary>
public delegate void GameEvent();

/// <summary>
/// Expects AdManager, SkinManager, EnvironmentScreenManager and GooglePlayManaging on the same
/// GameObject, because the methods below fetch them with GetComponent on each use.
/// </summary>
public class MainInterfaceManager : MonoBehaviour {
	/// <summary>
	/// Raised by OnChestButtonPressed when not null. PressHomeButton sets it to null, so a handler
	/// attached during a level does not stay attached after returning home.
	/// </summary>
	public GameEvent gameEvent;
	/// <summary>
	/// The current back-key action, run by Update when Escape is pressed. Screen openers replace
	/// it, and their closing lambdas restore DefaultBackButtonAction. RestartButton sets it to
	/// PressHomeButton instead.
	/// </summary>
	public Action backButtonCallback;

	[Space]
	[Header("Tutorial")]
	public TutorialManager tutorialManager;

	[Space]
	public Button BuyButton;

	public Button PlayButton;
	public Button WatchAdsButton;
	public Button SwitchEnvironmentButton;

	[Space]

	[Header("Menu UI")]
	public GameObject Menu;

	public GameObject MainPage;
	public GameObject BottomPanel;
	public GameObject StoreMenu;

	[Space]

	[Header("Screens")]
	public GameObject SkinsMenu;
	public ScrollRect SkinsScroll;

	public GameObject SettingsMenu;
	public GameObject EnvironmentMenu;
	public GameObject VKMenu;
	public GameObject UpgradeMenu;
	public GameObject LevelSelectMenu;
	public QuestMenu questMenu;
	public GameObject QuestButtonMarker;
	
	public GameObject OnScreenMessage;
	public Sprite coinsSprite;
	
	[Space]
	public Text StoreAdsCoinsText;
	public GameObject EndlessModeText;
	public GameObject LevelsModeText;

	public GameObject LoadingCircle;
	public Sprite LoadingBackground;
	public Sprite ExitButtonSprite;
	/// <summary>
	/// Holds only the most recently built loading overlay. If ShowLoadingCircle runs twice, the
	/// reference is overwritten, and HideLoadingCircle destroys only the newer overlay.
	/// </summary>
	private GameObject loadingBackgroundRef;

	public GameObject ConfirmationWindowPrefab;

	public GameObject FinishedQuestObject;

	[Space]
	[Header("Bottom Panel")]
	public Button AchievementsButton;

	public Button SkinsButton;
	public Button EnvironmentButton;
	public Button LeaderboardsButton;

	[Space]
	[Header("Top Panel")]
	public GameObject HomeButton;

	public GameObject SettingsButton;
	public Button StoreButton;

	public Animation PerTryCoinsAnimation;
	public Animation OverallCoinsAnimation;
	public Text OverallCoins;
	public Text PerTryCoins;

	[Space]
	[Header("Chest UI")]
	public GameObject RewardObject;
	public GameObject RemindObject;
	public Text Timer;
	public GameObject ChestPopup;
	public Button ChestButton;
	public Animator Chest;
	[Space]

	[Header("Level Popups")]
	public GameObject RefillPopup;

	public GameObject CoinsPopup;
	public GameObject ExitPopup;

	[Header("End Level Screen")]
	public GameObject EndLevelPopup;

	public GameObject EndlessInfoObject;
	public RectTransform TipText;
	public Animation AvailableFlakyAnimation;
	public Text EndlevelCoinsText;
	public Text EndLevelScoreText;
	public Text PlayersLiePercent;
	public Text NewHighScoreText;
	public GameObject NewHighScoreObject;
	public GameObject NotNewHighScoreObject;
	public Button HighScoreShareButton;
	public GameObject ReviveScreen;
	public Text ReviveBonusCoins;
	public Animation CoinAnimation;
	[Space]

	[Header("Next Level Screen")]
	public GameObject NextLevelScreen;

	public GameObject NextLevelPanel;
	public GameObject ComingSoonPanel;
	public Text levelNumberText;
	public Text levelCoinsText;
	public Text chestRewardText;
	public Text totalRewardText;
	public Text nextLevelNumberText;
	public Text nextLevelRewardText;

	[Space]
	[Header("Level Interface")]
	public Slider HealthBar;

	public Slider SecondHealthBar;
	public Text ReviveTimerText;
	public Text HighScoreText;
	public Text CurrentHeight;

	[Header("Progress Bar")]
	public Slider ProgressBar;
	public Image ProgressBarImage;

	public Sprite ChestIcon;
	public Sprite FinishIcon;

	[Space]
	[Header("Settings UI")]
	public Slider VolumeSlider;

	public Slider SoundSlider;

	[Space]
	[Header("Audio and etc.")]
	private AudioSource[] sideSources;

	/// <summary>
	/// The inspector volume of each side source, captured once. onVolumeChange multiplies these
	/// values, so repeated slider moves never compound.
	/// </summary>
	private float[] defaultMusicVolume;
	public Text LogText;
	public GameObject Logs;
	/// <summary>
	/// Handle for the running on-screen message. ShowOnScreenMessage stops it so a new message
	/// restarts the timing.
	/// </summary>
	private Coroutine onScreenCoroutine;
	/// <summary>
	/// Handles kept so ShowRevivePopup, UpdateHealthBar and RefreshCoins can stop a previous run
	/// before starting another. Several menu paths also stop the revive countdown so it cannot
	/// later open the end-level popup.
	/// </summary>
	private Coroutine RevivePopupCoroutine, HealthbarCoroutine, CoinsUpdateCoroutine;

	/// <summary>
	/// Selects the localization key and icon in ShowOnScreenMessage. Clear and Coins set no key, so
	/// only the passed message text is shown for them.
	/// </summary>
	public enum MessageType {
		NewRecord,
		CurrentLevel,
		Clear,
		Coins,
		Quest
	};

	// Use this for initialization
	private void Start() {
		// Keeps this UI object alive across scene loads, so its references and coroutines survive
		// a level reload.
		DontDestroyOnLoad(gameObject);
		// The defaults must be captured before onVolumeChange runs. For example, a source set to
		// 0.6 with the slider at 0.5 plays at 0.3.
		sideSources = GameManager.Instance.GetComponents<AudioSource>();
		defaultMusicVolume = new float[sideSources.Length];
		for (int i = 0; i < defaultMusicVolume.Length; i++) {
			defaultMusicVolume[i] = sideSources[i].volume;
		}

		// Restores the saved slider positions. The default of 1 means full volume on first launch.
		VolumeSlider.value = PlayerPrefs.GetFloat("MusicVolume", 1f);
		SoundSlider.value = PlayerPrefs.GetFloat("SoundVolume", 1f);
		// Applies the restored slider values to the sources immediately. This relies on
		// sideSources and defaultMusicVolume already being filled above.
		onVolumeChange();
		onSoundVolumeChange();
		// With an offset of 0 the mode does not move; it is only wrapped into the range allowed on
		// this platform and the mode labels are refreshed. For example, a mode index past the last
		// selectable entry on device becomes 0.
		ChangeGameMode(0);
		// Same behaviour as DefaultBackButtonAction: toggle the exit popup and draw it above its
		// siblings.
		backButtonCallback = () => {
			ExitPopup.SetActive(!ExitPopup.activeInHierarchy);
			ExitPopup.transform.SetAsLastSibling();
		};
	}

	private void Update() {
		// In Unity, the Android back button reports as KeyCode.Escape, so this handles both the
		// hardware back button and the desktop Escape key.
		if (Input.GetKeyDown(KeyCode.Escape) && backButtonCallback != null) {
			// Analytics events throughout this class are sent only when the device identifier
			// differs from this one fixed value.
			if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
				UnityEngine.Analytics.Analytics.CustomEvent("Press Back Button");
			}
			backButtonCallback.Invoke();
		}
	}

	/// <summary>
	/// Shown after a failed run, either directly or when the revive countdown ends. It hides the
	/// revive screen, may show an interstitial, and updates the hint about buyable skins.
	/// </summary>
	public void ShowEndLevelPopup() {
		ReviveScreen.SetActive(false);
		Menu.SetActive(true);
		EndLevelPopup.SetActive(true);
		// Endless mode shows the extra info block and moves the tip text to y = -1089. Levels mode
		// moves it to -467. Any other mode leaves the tip where it was.
		EndlessInfoObject.SetActive(GameManager.Instance.gameMode == GameManager.GameMode.Endless);
		switch (GameManager.Instance.gameMode) {
			case GameManager.GameMode.Endless:
				TipText.localPosition = new Vector3(0, -1089, 0);
				break;
			case GameManager.GameMode.Levels:
				TipText.localPosition = new Vector3(0, -467, 0);
				break;
		}

		// Interstitials are only considered for players with no purchase. They show when total
		// play time exceeds 7 minutes or the current level exceeds 6; otherwise they show on every
		// third retry.
		if (!GameManager.Instance.PurchasedSomething) {
			if (GameManager.Instance.totalPlayTime.TotalMinutes > 7 || GameManager.Instance.CurrentLevel > 6) {

				GetComponent<AdManager>().ShowInterstitial();
				if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
					UnityEngine.Analytics.Analytics.CustomEvent("View " + (GameManager.Instance.isEndless ? "fail_endless" : "fail_challenge") + " interstitial");
				}
			}
			else if (GameManager.Instance.RetriesCount + 1 == 3) {
				GameManager.Instance.RetriesCount = 0;

				GetComponent<AdManager>().ShowInterstitial();
				if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
					UnityEngine.Analytics.Analytics.CustomEvent("View " + (GameManager.Instance.isEndless ? "fail_endless" : "fail_challenge") + " interstitial");
				}
			}
		}

		// The buy tutorial is offered only when a blob can be bought, skin 1 is not yet opened and
		// at least 300 coins are held. InstantiateBuyFlakyTutorial still returns early if that
		// tutorial was already watched.
		if (BlobManager.Instance.CheckIfAnyBlobAvailableToBuy()) {
			if (!GameManager.Instance.OpenedSkins[1] && GameManager.Instance.Coins >= 300) {
				InstantiateBuyFlakyTutorial();
			}
			AvailableFlakyAnimation.Play();
		}
		else {
			AvailableFlakyAnimation.Stop();
		}
	}

	/// <summary>
	/// Fills the level-complete screen and hides the health bar. The total is coins + reward; for
	/// example, 40 coins and a reward of 60 show 100.
	/// </summary>
	public void ShowNextLevelPopup(int currentLevel, int nextLevel, int coins, int reward, int nextLevelReward) {
		NextLevelScreen.SetActive(true);
		HealthBar.gameObject.SetActive(false);
		levelNumberText.text = " " + currentLevel;
		// The "{0:0}" format prints the integer with no decimals or grouping.
		levelCoinsText.text = string.Format("{0:0}", coins);
		chestRewardText.text = string.Format("{0:0}", reward);
		totalRewardText.text = string.Format("{0:0}", (coins + reward));
		// A negative nextLevel means no further level exists. The coming-soon panel is shown and
		// the game is switched to Endless mode; ChangeGameMode(0) then only refreshes the mode
		// labels.
		if (nextLevel < 0) {
			NextLevelPanel.SetActive(false);
			ComingSoonPanel.SetActive(true);
			GameManager.Instance.gameMode = GameManager.GameMode.Endless;
			ChangeGameMode(0);
		}
		else {
			NextLevelPanel.SetActive(true);
			ComingSoonPanel.SetActive(false);
			nextLevelRewardText.text = string.Format("{0:0}", nextLevelReward);
			nextLevelNumberText.text = " " + nextLevel;
		}

		if (BlobManager.Instance.CheckIfAnyBlobAvailableToBuy()) {
			if (!GameManager.Instance.OpenedSkins[1] && GameManager.Instance.Coins >= 300) {
				InstantiateBuyFlakyTutorial();
			}
			AvailableFlakyAnimation.Play();
		}
		else {
			AvailableFlakyAnimation.Stop();
		}
	}

	/// <summary>
	/// Only activates the refill popup; its buttons lead to ShowChestMassRefillAd.
	/// </summary>
	public void ShowRandomPopup() {
		RefillPopup.SetActive(true);
	}

	public void ShowPreloader() {
		ShowLoadingCircle(new Vector2(0, 0));
	}

	/// <summary>
	/// Builds a full-screen overlay under this transform. It contains an 80% opaque black image, a
	/// pulsing exit button in the top-right corner and an instance of the LoadingCircle prefab
	/// placed at rectPosition. The overlay is returned and also stored for HideLoadingCircle.
	/// </summary>
	public GameObject ShowLoadingCircle(Vector2 rectPosition = default(Vector2), LoadingEvent exitButtonCallback = null) {
		loadingBackgroundRef = new GameObject("loadingBackground");
		loadingBackgroundRef.transform.SetParent(transform);
			
		RectTransform rect = loadingBackgroundRef.AddComponent<RectTransform>();
		// Anchors at 0 and 1 with zero offsets stretch the overlay over the whole parent rect.
		rect.anchorMin = new Vector2(0, 0);
		rect.anchorMax = new Vector2(1, 1);
		rect.offsetMax = new Vector2(0, 0);
		rect.offsetMin = new Vector2(0, 0);
		rect.localScale = Vector3.one;
			
		Image loadingImage = loadingBackgroundRef.AddComponent<Image>();
		loadingImage.sprite = LoadingBackground;
		loadingImage.color = Color.black;
			
		Color currentBackgroundColor = Color.black;
		currentBackgroundColor.a = 0.8f;
		// This replaces the solid black set just above, so the final alpha is 0.8.
		loadingImage.color = currentBackgroundColor;
			
		GameObject exitButtonObject = new GameObject("Exit");
		exitButtonObject.transform.SetParent(loadingBackgroundRef.transform);
		RectTransform exitButtonTransform = exitButtonObject.AddComponent<RectTransform>();
		exitButtonTransform.anchorMax = new Vector2(1,1);
		exitButtonTransform.anchorMin = new Vector2(1,1);
		// The button is anchored to the top-right corner, pivots at its own bottom-left, sits 240
		// left and 60 down from the corner, and is rotated -90 degrees.
		exitButtonTransform.pivot = new Vector2(0, 0);
		exitButtonTransform.sizeDelta = new Vector2(100f, 180f);
		exitButtonTransform.anchoredPosition = new Vector2(-240, -60);
		exitButtonTransform.localEulerAngles = new Vector3(0, 0, -90);
		Image exitButtonImage = exitButtonObject.AddComponent<Image>();
		exitButtonImage.sprite = ExitButtonSprite;
		Button exitButton = exitButtonObject.AddComponent<Button>();
		exitButton.image = exitButtonImage;
		// Clicking exit first reports false to the optional callback, then destroys the overlay.
		// With ReviveVideoRequestCallback as the callback, this ends in ShowEndLevelPopup.
		exitButton.onClick.AddListener(() => {
			if (exitButtonCallback != null) {
				exitButtonCallback.Invoke(false);
			}
			HideLoadingCircle(null);
		});
		Animation exitButtonAnimation = exitButtonObject.AddComponent<Animation>();
		// The legacy Animation component can only play clips marked legacy. Loop makes the pulse
		// repeat.
		AnimationClip animationClip = new AnimationClip() {
			legacy = true,
			wrapMode = WrapMode.Loop,
			name = "Button",
		};
		Keyframe[] keyframes = new []
			{
				new Keyframe(0f, 1f),
				new Keyframe(0.5f, 1.3f),
				new Keyframe(1f, 1),
			};
		AnimationCurve curve = new AnimationCurve(keyframes);
		// An empty path targets the exit button itself. The curve scales its height from 1 to 1.3
		// and back over one second.
		animationClip.SetCurve(string.Empty, typeof(RectTransform), "localScale.y", curve);
		exitButtonAnimation.AddClip(animationClip, animationClip.name);	
		exitButtonAnimation.Play(animationClip.name);
		
		// The spinner is parented to the overlay, so destroying the overlay removes it as well.
		Instantiate(LoadingCircle, transform.position, Quaternion.identity,loadingBackgroundRef.transform).GetComponent<RectTransform>().localPosition = rectPosition;
		
		return loadingBackgroundRef;
	}

	/// <summary>
	/// Destroys the tracked overlay, if any, then runs the callback. The callback runs even when
	/// there was nothing to destroy.
	/// </summary>
	public void HideLoadingCircle(Action callback = null) {
		// Destroy cannot run in edit mode, so outside play mode the editor path uses
		// DestroyImmediate.
		if (Application.isEditor && !Application.isPlaying) {
			if (loadingBackgroundRef != null) {
				DestroyImmediate(loadingBackgroundRef);
			}
		}
		else if ( loadingBackgroundRef != null ) {
			Destroy(loadingBackgroundRef);
		}
		
		if (callback != null) {
			callback.Invoke();
		}
	}

	/// <summary>
	/// Depends on the prefab's child order. Child 1 must be the close button, and child 0's first
	/// child must hold the Text.
	/// </summary>
	public void ShowConfirmationMessage(string message) {
		var window = Instantiate(ConfirmationWindowPrefab, transform).transform;
		window.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {
			Destroy(window.gameObject);
		});
		window.GetChild(0).GetChild(0).GetComponent<Text>().text = message;
	}
	//Revive endless
	public void ShowRevivePopup() {
		if (RevivePopupCoroutine != null) {
			StopCoroutine(RevivePopupCoroutine);
		}
		Menu.SetActive(true);
		ReviveScreen.SetActive(true);
		// The bonus grows by 150 for each revive already used: ReviveCounter 0 shows +100, 1 shows
		// +250 and 2 shows +400.
		ReviveBonusCoins.text = "+" + (100 + GameManager.Instance.ReviveCounter * 150);
		RevivePopupCoroutine = StartCoroutine(ReviveCoroutine());
	}

	/// <summary>
	/// Stopping the countdown here prevents ReviveCoroutine from later opening the end-level popup
	/// behind a revive that went ahead.
	/// </summary>
	public void HideRevivePopup() {
		if (RevivePopupCoroutine != null) {
			StopCoroutine(RevivePopupCoroutine);
		}
		ReviveScreen.SetActive(false);
	}

	/// <summary>
	/// Shows one finished quest per call, and the queue must not be empty because Dequeue is called
	/// on it. The remaining queue is handed to the QuestObject. If items remain, this method is set
	/// as its animationCallback, so the quests are shown one after another.
	/// </summary>
	public void ShowFinishedQuest(Queue<IQuest> questsToShow ) {
		QuestObject finishedQuestObject = Instantiate(FinishedQuestObject,transform).GetComponent<QuestObject>();
		// Starts off to the right at x = 1500, where the ShowFinishedQuest animation takes over.
		finishedQuestObject.GetComponent<RectTransform>().localPosition = new Vector3(1500, -268.5f);
		Animation finishedQuestAnimation = finishedQuestObject.GetComponent<Animation>();
		finishedQuestAnimation.Play("ShowFinishedQuest");

		IQuest quest = questsToShow.Dequeue();
		finishedQuestObject.AssignQuest(quest);
		finishedQuestObject.finishedQuestsQueue = questsToShow;
		// Pressing the reward button plays the hide animation.
		finishedQuestObject.GetRewardButton.onClick.AddListener(()=>{finishedQuestAnimation.Play("HideFinishedQuest");});
		if (questsToShow.Count > 0 ) {
			finishedQuestObject.animationCallback = ShowFinishedQuest;
		}
	}

	// What UI object when needs some info to display, updates it.

	#region Notifications
		  
	private void OnEnable()	{
		// OnDisable removes the same handlers, so repeated enable and disable cycles never add a
		// handler twice.
		NotificationService.DidLaunchWithLocalNotificationEvent += DidLaunchWithLocalNotificationEvent;
		NotificationService.DidReceiveLocalNotificationEvent += DidReceiveLocalNotificationEvent;
		// Requests badge, alert and sound permission each time the component is enabled.
		NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Badge | NotificationType.Alert | NotificationType.Sound);
	}
	
	private void OnDisable()	{
		NotificationService.DidLaunchWithLocalNotificationEvent -= DidLaunchWithLocalNotificationEvent;
		NotificationService.DidReceiveLocalNotificationEvent -= DidReceiveLocalNotificationEvent;
	}

	
	// Called when application is either in background or foreground and notification arrives	
	private void DidReceiveLocalNotificationEvent (CrossPlatformNotification _notification)	{
	}
	
	//Called when app is launched with notifications
	private void DidLaunchWithLocalNotificationEvent (CrossPlatformNotification _notification)	{
		// days stays 0 when the key is missing or the value does not parse as an integer.
		int days = 0;
		if (_notification.UserInfo.Contains("days")) {
			if (int.TryParse((string) _notification.UserInfo["days"], out days)) {
				Debug.Log("Notification data contained \"days\" key");
			}
		}

		string type = String.Empty;
		if (_notification.UserInfo.Contains("type")) {
			type = (string) _notification.UserInfo["type"];
			// The "chest" test comes before the "day" test, so a type containing both words is
			// logged as a chest click.
			if (type.Contains("chest")) {
				Debug.Log("Launched app from chest notification");
				if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
					Analytics.FlurryAndroid.LogEvent("Click notification chest", new Dictionary<string, string>());
				}

				if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
					UnityEngine.Analytics.Analytics.CustomEvent("Click notification ", new Dictionary<string, object> {
						{ "chest", String.Empty }
					});
				}
			}
			else if (type.Contains("day")) {
				Debug.Log("Launched app from " + days + " days");
				if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
					Analytics.FlurryAndroid.LogEvent("Click notification day " + days, new Dictionary<string, string>());
				}

				if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
					UnityEngine.Analytics.Analytics.CustomEvent("Click notification ", new Dictionary<string, object> {
						{ "day", days }
					});
				}
			}
		}
		Debug.Log("Launched from notification " + _notification.GetNotificationID());
	}

	// The button event to inform player to come again in 30 minutes
	public void SetNotificationForNextChest() {
		PlayButtonSound();
		if (ScheduleNotification(1800, eNotificationRepeatInterval.NONE, "You majestic reward is ready!","There is a sureprise waiting for you in the Flaky Adventure!", "There is a surprise waiting for you in the Flaky Adventure!","chest")) {
			Debug.Log("Scheduled a notification after 30 minutes");
		}
		GameManager.Instance.RegisterChestOpenClick();
	}
	
	/// <summary>
	/// Same chest-click registration as SetNotificationForNextChest, without scheduling anything.
	/// </summary>
	public void DoNotSetNotificationForNextChest() {
		Debug.Log("Did not set the reminder for a chest");
		PlayButtonSound();
		GameManager.Instance.RegisterChestOpenClick();
	}
	
	/// <summary>
	/// Writes days and type into UserInfo as strings. DidLaunchWithLocalNotificationEvent reads
	/// them back, parsing days and matching type against "chest" or "day".
	/// </summary>
	public bool ScheduleNotification (long _fireAfterSec, eNotificationRepeatInterval _repeatInterval,string ContentTitle, string TickerText, string AlertBody, string notificationType,int days = 0)
	{
		IDictionary _userInfo = new Dictionary<string,string>();
		_userInfo["days"] = days.ToString();
		_userInfo["type"] = notificationType;

		CrossPlatformNotification.iOSSpecificProperties _iosProperties	= new CrossPlatformNotification.iOSSpecificProperties();
		_iosProperties.HasAction 		= true;
		_iosProperties.AlertAction 	= "alert action";

		CrossPlatformNotification.AndroidSpecificProperties _androidProperties	= new CrossPlatformNotification.AndroidSpecificProperties();
		_androidProperties.ContentTitle 	= ContentTitle;
		_androidProperties.TickerText 	= TickerText;
		_androidProperties.LargeIcon = "Banana.png";
		
		CrossPlatformNotification _notification   = new CrossPlatformNotification();
		_notification.AlertBody 	= AlertBody;
		// The fire date is local time: the current local time plus the given delay in seconds.
		_notification.FireDate 	= DateTime.Now.AddSeconds(_fireAfterSec);
		_notification.RepeatInterval = _repeatInterval;
		_notification.UserInfo 	= _userInfo;
		_notification.SoundName = "Coin.mp3";

		_notification.iOSProperties 		= _iosProperties;
		_notification.AndroidProperties 	= _androidProperties;

		NPBinding.NotificationService.ScheduleLocalNotification (_notification);
		// Returns true as soon as the notification is handed to the scheduler, so the caller's
		// success log follows every call.
		return true;
	}

	#endregion

	/// <summary>
	/// Maps the remaining height onto a 0 to 9 scale. For example, 50 remaining of a 200 target
	/// gives 9 - 0.25 * 9 = 6.75, and 0 remaining gives 9.
	/// </summary>
	public void UpdateProgressBar(float remainingHeight, float targetHeight = 200f) {
		ProgressBar.value = 9f - remainingHeight / targetHeight * 9f;
	}

	public void UpdateHighScoreText(float currentHeight) {
		// In this custom format the spaces are literal separators, so the digits are grouped in
		// threes with a trailing "m".
		CurrentHeight.text = string.Format("{0:### ##0}m", currentHeight);
	}

	/// <summary>
	/// Restarts the easing coroutine, so the bar moves toward the newest value instead of several
	/// targets competing.
	/// </summary>
	public void UpdateHealthBar(float percent) {
		if (HealthbarCoroutine != null) {
			StopCoroutine(HealthbarCoroutine);
		}
		HealthbarCoroutine = StartCoroutine(HealthChange(percent));
	}

	public void UpdateScore(float Score) {
		HighScoreText.text = string.Format("highscore : {0:### ##0}", Score);
	}

	/// <summary>
	/// Shows the reward for the next watched coin ad: 100 once the daily bonus is used, 999 before
	/// that. onCoinsAdShown pays the same amounts.
	/// </summary>
	public void UpdateCoinsButton(bool value) {
		if (value) {
			StoreAdsCoinsText.text = 100.ToString();
		}
		else {
			StoreAdsCoinsText.text = 999.ToString();
		}
	}

	/// <summary>
	/// Endless mode uses the simple chest icon at the end of the progress bar. Other modes use the
	/// finish icon, drawn tiled.
	/// </summary>
	public void EnableEndlessInterface(bool value) {
		ProgressBarImage.sprite = value ? ChestIcon : FinishIcon;
		ProgressBarImage.type = value ? Image.Type.Simple : Image.Type.Tiled;
	}

	public void PassPerTryScore(float score, int coins, bool NewHighScore) {
		// Share of a 2000 m reference, clamped to 0–99.9. A score of 1500 gives 75.0%, and 3000
		// gives 99.9%.
		float percentScore = (score / 2000) * 100;
		percentScore = Mathf.Clamp(percentScore, 0, 99.9f);
		// Exactly one of the high-score and normal-score groups is active, and the share button
		// appears only with a new high score.
		NotNewHighScoreObject.SetActive(!NewHighScore);
		NewHighScoreObject.SetActive(NewHighScore);
		HighScoreShareButton.gameObject.SetActive(NewHighScore);
		if (NewHighScore) {
			NewHighScoreText.text = string.Format("{0:# ##0} m!!!", score);
			// Clearing listeners first stops repeated end screens from stacking several share
			// handlers. The handler hides the button after one share.
			HighScoreShareButton.onClick.RemoveAllListeners();
			HighScoreShareButton.onClick.AddListener(() => {
				HighScoreShare(score);
				HighScoreShareButton.gameObject.SetActive(false);
			});
		}
		else {
			EndLevelScoreText.text = string.Format("{0:# ##0} m", score);
		}
		EndlevelCoinsText.text = string.Format("{0:0}", coins);
		PlayersLiePercent.text = string.Format("{0:#0.0}% ", percentScore);
	}

	/// <summary>
	/// Stops any running count so the counter animates from the currently displayed text toward the
	/// newest total.
	/// </summary>
	public void RefreshCoins(int coins) {
		if (CoinsUpdateCoroutine != null) {
			StopCoroutine(CoinsUpdateCoroutine);
		}
		CoinsUpdateCoroutine = StartCoroutine(CoinsChange(coins));
	}

	public void RefreshPerTryCoins(float coins) {
		PerTryCoins.text = string.Format("{0:### ### ##0}", coins);
	}

	/// <summary>
	/// Activates the counter to be shown and plays the disappear animation on the other one.
	/// </summary>
	public void SwitchCoinDisplay(bool overallCoins) {
		if (overallCoins) {
			OverallCoinsAnimation.gameObject.SetActive(true);
			PerTryCoinsAnimation.Play("TopCoinsDisappear");
		}
		else {
			PerTryCoinsAnimation.gameObject.SetActive(true);
			OverallCoinsAnimation.Play("TopCoinsDisappear");
		}
	}

	/// <summary>
	/// Shows 5, then after each second shows 5, 4, 3, 2, 1 and 0, taking six seconds in total. The
	/// end-level popup opens unless the coroutine was stopped first.
	/// </summary>
	private IEnumerator ReviveCoroutine() {
		ReviveTimerText.text = 5.ToString();
		for (int i = 5; i >= 0; i--) {
			yield return new WaitForSeconds(1f);
			ReviveTimerText.text = i.ToString();
		}
		ShowEndLevelPopup();
	}

	/// <summary>
	/// Eases over 60 frames, each frame moving 1/8 of the remaining gap. From 0 toward 1, the gap
	/// after 60 frames is 0.875^60, about 0.0003. Values above the main bar's maxValue fill it and
	/// spill into the second bar; with a maxValue of 1, a target of 1.4 eases the second bar toward
	/// 0.4.
	/// </summary>
	private IEnumerator HealthChange(float targetPercent) {
		for (int i = 0; i < 60; i++) {
			if (targetPercent > 1f) {
				HealthBar.value = HealthBar.maxValue;
				SecondHealthBar.gameObject.SetActive(true);
				float value = Mathf.Lerp(SecondHealthBar.value, targetPercent - HealthBar.maxValue, 0.125f);
				SecondHealthBar.value = value;
			}
			else {
				SecondHealthBar.gameObject.SetActive(false);
				SecondHealthBar.value = 0f;
				float value = Mathf.Lerp(HealthBar.value, targetPercent, 0.125f);
				HealthBar.value = value;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator CoinsChange(int targetAmount) {
		// The display format inserts spaces between digit groups, so they are stripped before
		// parsing the current amount.
		string numberValue = OverallCoins.text.Replace(" ", string.Empty);
		int currentAmount = int.Parse(numberValue);
		// Ten steps, each four frames apart. The step size is |target - current| * i / 10 with
		// integer division, so i = 0 does not move. Going from 0 to 100: i=1 gives 10, and i=2
		// gives 10 + 90*2/10 = 28.
		for (int i = 0; i < 10; i++) {
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			currentAmount = (int) Mathf.MoveTowards(currentAmount, targetAmount, Mathf.Abs(targetAmount - currentAmount) * i / 10);
			OverallCoins.text = string.Format("{0:### ### ##0}", currentAmount);
			// Each step restarts the pulse if it is playing, or starts it if nothing is playing,
			// so every step gets a visible pulse.
			if (OverallCoinsAnimation.IsPlaying("TopCoinPulse")) {
				OverallCoinsAnimation.Stop();
				OverallCoinsAnimation.Play("TopCoinPulse");
			}
			else if (!OverallCoinsAnimation.isPlaying) {
				OverallCoinsAnimation.Play("TopCoinPulse");
			}
		}
		// The stepped count can stop short. From 0 to 100 the steps reach 10, 28, 49, 69, 84, 93,
		// 97, 99 and 99, so this line writes the exact target.
		OverallCoins.text = string.Format("{0:### ### ##0}", targetAmount);
	}

	/// <summary>
	/// The outcome is handled in onCoinsAdShown, which pays out, detaches itself and saves.
	/// </summary>
	public void ShowCoinsAd() {
		PlayButtonSound();
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Reklama monet");
			UnityEngine.Analytics.Analytics.CustomEvent("Show coins Ad");
		}
		GetComponent<AdManager>().ShowEventedAd(onCoinsAdShown);
	}

	/// <summary>
	/// On Android or iOS, a rewarded ad is shown when one is loaded. Otherwise a loading overlay is
	/// shown while a video is requested, and ReviveVideoRequestCallback handles both the request
	/// result and the exit button. On other platforms the player revives at once without an ad.
	/// </summary>
	public void ShowReviveAd() {
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			if (GetComponent<AdManager>().isLoaded()) {
				Debug.Log("Showing revive Ad");
				HideLoadingCircle();
				EndLevelPopup.SetActive(false);
				Menu.SetActive(false);
				var blob = GameManager.Instance.spawnedBlob.GetComponent<BlobBehaviour>();
				// Resets the blob to its base mass before the revive.
				blob.SetMass(blob.BaseMass);
				GetComponent<AdManager>().ShowEventedAd(GameManager.Instance.OnRevive);
				if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
					Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Reklama revive");
				}
				if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
					Analytics.FlurryAndroid.LogEvent("Accept revive");
				}
				if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
					UnityEngine.Analytics.Analytics.CustomEvent("Accept revive");
				}
				// Sets the game's time scale to zero while the revive ad shows; this method does
				// not set it back.
				Time.timeScale = 0f;
			}
			else {
				Menu.SetActive(false);
				ShowLoadingCircle(new Vector2(0,0),ReviveVideoRequestCallback);
				GetComponent<AdManager>().RequestRewardedVideo(ReviveVideoRequestCallback);
				//Try to load Video
			}
		}
		else {
			Menu.SetActive(false);
			var blob = GameManager.Instance.spawnedBlob.GetComponent<BlobBehaviour>();
			blob.SetMass(blob.BaseMass);
			GameManager.Instance.OnRevive(true);
		}
		// The countdown is stopped on every path so it cannot open the end-level popup after a
		// revive attempt.
		if (RevivePopupCoroutine != null) {
			StopCoroutine(RevivePopupCoroutine);
		}
		ReviveScreen.SetActive(false);
	}

	/// <summary>
	/// With show true, a successfully started ad hands the UI restore to onChestAdViewed. If the ad
	/// cannot start, or show is false, the main page is restored here and the blob re-enabled with
	/// no mass added.
	/// </summary>
	public void ShowChestMassRefillAd(bool show) {
		PlayButtonSound();
		if (show) {
			if (GetComponent<AdManager>().ShowEventedAd(onChestAdViewed)) {
				Debug.Log("Showing Chest fire refill ad");
				if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
					Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Reklama sunduk");
					UnityEngine.Analytics.Analytics.CustomEvent("Show chest refill Ad");
				}
			}
			else {
				RefillPopup.SetActive(false);
				MainPage.SetActive(true);
				BottomPanel.SetActive(true);
				Menu.SetActive(false);
				GameManager.Instance.blob.enabled = true;
			}
		}
		else {
			RefillPopup.SetActive(false);
			MainPage.SetActive(true);
			BottomPanel.SetActive(true);
			Menu.SetActive(false);
			GameManager.Instance.blob.enabled = true;
		}
	}

	/// <summary>
	/// Detaches itself from the loading event first so later loads do not call it again. A true
	/// result shows the revive ad; a false result falls back to the end-level popup.
	/// </summary>
	public void ReviveVideoRequestCallback(bool result) {
		GetComponent<AdManager>().DetachLoadingEvent(ReviveVideoRequestCallback);
		HideLoadingCircle();
		if (result) {
			GetComponent<AdManager>().ShowEventedAd(GameManager.Instance.OnRevive);
			Menu.SetActive(false);
		}
		else {
			ShowEndLevelPopup();
		}
	}

	public void OpenFlakyVideoRequestCallback(bool result) {
	}

	/// <summary>
	/// The first watched coin ad while DailyAdWatched is false pays 999 and switches the button
	/// label to 100. Later ads pay 100. A skipped ad pays nothing. Either way the handler detaches
	/// itself and the game is saved.
	/// </summary>
	public void onCoinsAdShown(bool value) {
		if (value) {
			if (!GameManager.Instance.DailyAdWatched) {
				GameManager.Instance.AddMoney(999);
				GameManager.Instance.DailyAdWatched = true;
				UpdateCoinsButton(true);
			}
			else {
				GameManager.Instance.AddMoney(100);
			}
		}
		else {
			Debug.Log("You did not watch the ad!");
		}
		GetComponent<AdManager>().DetachEvent(onCoinsAdShown);
		GameManager.Instance.SaveGame();
	}

	/// <summary>
	/// Restores the main page whatever the result. Only a watched ad adds one BaseMass to the
	/// blob's current mass.
	/// </summary>
	public void onChestAdViewed(bool value) {
		Debug.Log("onChestAdVieved");
		GetComponent<AdManager>().DetachEvent(onChestAdViewed);
		RefillPopup.SetActive(false);
		MainPage.SetActive(true);
		BottomPanel.SetActive(true);
		Menu.SetActive(false);
		GameManager.Instance.blob.enabled = true;
		if (value) {
			// For example, a CurrentMass of 0.4 with a BaseMass of 1 becomes 1.4.
			GameManager.Instance.blob.CurrentMass += GameManager.Instance.blob.BaseMass;
		}
	}

	/// <summary>
	/// Scales each side source from its captured default, so a slider at 0 silences all of them and
	/// 1 restores the inspector volumes.
	/// </summary>
	public void onVolumeChange() {
		for (int i = 0; i < sideSources.Length; i++) {
			sideSources[i].volume = VolumeSlider.value * defaultMusicVolume[i];
		}
	}

	/// <summary>
	/// Applies the same scaling to the single camera sound source, using its DefaultSoundVolume.
	/// </summary>
	public void onSoundVolumeChange() {
		CameraControl.soundSource.volume = CameraControl.DefaultSoundVolume * SoundSlider.value;
	}

	/// <summary>
	/// Raises gameEvent, then kills the blob if its mass fell below 0.01 after that.
	/// </summary>
	public void OnChestButtonPressed() {
		if (gameEvent != null) {
			gameEvent.Invoke();
		}

		if (GameManager.Instance.blob.CurrentMass < 0.01f) {
			GameManager.Instance.blob.OnDie();
		}
	}

	/// <summary>
	/// The four methods starting here are diagnostic hooks that forward to AdManager's test
	/// requests and log its load state.
	/// </summary>
	public void RequestInterstitial() {
		GetComponent<AdManager>().RequestTestInterstitial();
	}

	public void RequestRewardedVideo() {
		GetComponent<AdManager>().RequestTestRewardedVideo();
	}

	public void DebugInterstitial() {
		Debug.Log("Interstitial is : " + GetComponent<AdManager>().interstitialIsLoaded());
	}

	public void DebugRewardedVideo() {
		Debug.Log("Rewarded video is : " + GetComponent<AdManager>().isLoaded());
	}

	public void ShowInterstitial() {
		GetComponent<AdManager>().ShowInterstitial();
	}

	public void ShowRewardedVideo() {
		// Shows an interstitial after the rewarded ad reports back, whatever the result.
		GetComponent<AdManager>().ShowEventedAd(value => ShowInterstitial());
	}

	/// <summary>
	/// Unity's Mathf.Sign returns 1 for zero, so a gesture with no horizontal movement switches
	/// forward.
	/// </summary>
	private void RecieveEnvironmentGesture(Gesture gest) {
		if (Mathf.Sign(gest.Direction.x) > 0)
			SwitchEnvironmentOutlook(1);
		else
			SwitchEnvironmentOutlook(-1);
	}

	/// <summary>
	/// These four social handlers each play the click sound, grant the matching GameManager
	/// achievement and log an event.
	/// </summary>
	public void FacebookShare() {
		PlayButtonSound();
		GameManager.Instance.GET_FACEBOOK_ACHIEVEMENT();
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("Facebook follow");
		}
	}

	public void GenericShare() {
		PlayButtonSound();
		GameManager.Instance.GET_SHARE_ACHIEVEMENT();
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("Generic share");
		}
	}

	public void TwitterShare() {
		PlayButtonSound();
		GameManager.Instance.GET_TWITTER_ACHIEVEMENT();
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("Twitter follow");
		}
	}

	public void YoutubeShare() {
		PlayButtonSound();
		GameManager.Instance.GET_YOUTUBE_ACHIEVEMENT();
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("Youtube follow");
		}
	}

	/// <summary>
	/// Obtains the localized share text by adding a Text and a UILocalization to this object for a
	/// moment. It replaces the "1000" placeholder in that text with the score, grouped in threes,
	/// then removes both components before opening the native share sheet.
	/// </summary>
	public void HighScoreShare(float score) {
		var shareText = new ShareSheet();
		Text contentText = gameObject.AddComponent<Text>();
		var localizedText = gameObject.AddComponent<UILocalization>();
		localizedText.Key = "UI/EndLevel/ShareText";
		string contentValue = contentText.text;
		var score2 = String.Format("{0:### ###}", score);
		contentValue = contentValue.Replace("1000", score2);
		Debug.Log(contentValue);
		shareText.Text = contentValue;
		shareText.URL = "http://link.example/share";
		Destroy(localizedText);
		Destroy(contentText);
		NPBinding.UI.SetPopoverPointAtLastTouchPosition();
		NPBinding.Sharing.ShowView(shareText, FinishedSharingHighScore);
	}

	/// <summary>
	/// Pays 50 coins for any share result passed in.
	/// </summary>
	public void FinishedSharingHighScore(eShareResult _result) {
		GameManager.Instance.AddMoney(50);
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("HighScore share");
		}
	}

	public void OpenUrl(string url) {
		Application.OpenURL(url);
	}

	/// <summary>
	/// Moving between environments also counts as having seen the environment tutorial.
	/// </summary>
	public void SwitchEnvironmentOutlook(int plus) {
		PlayButtonSound();
		tutorialManager.EnvironmentTutorialWatched = true;
		GameManager.Instance.SwitchEnvironment(plus);
	}

	// Language Section
	public void SwitchLocalization(int offset) {
		PlayButtonSound();
		if (LocalizationService.Instance.GetLocalizationsAmount() == -1) {
			Debug.Log("error occured, no localizations were found");
			return;
		}
		LocalizationService.Instance.SelectedLocalization += offset;
		PlayerPrefs.SetInt("SelectedLocalization", LocalizationService.Instance.SelectedLocalization);
		PlayerPrefs.Save();
	}

	// Mode Section
	public void ChangeGameModeText(GameManager.GameMode mode) {
		switch (mode) {
			case GameManager.GameMode.Endless:
				EndlessModeText.SetActive(true);
				LevelsModeText.SetActive(false);
				break;
			case GameManager.GameMode.Levels:
				EndlessModeText.SetActive(false);
				LevelsModeText.SetActive(true);
				break;
			case GameManager.GameMode.Testing:
				EndlessModeText.SetActive(false);
				LevelsModeText.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Moves the mode index by offset and wraps it. In the Windows or macOS editor every enum entry
	/// is reachable. Elsewhere the last entry is excluded (the index stays at or below length - 2).
	/// Going past either end jumps to the opposite end rather than wrapping by the overshoot: with
	/// three names on device, offset +1 from index 1 gives 0, and -1 from 0 gives 1.
	/// </summary>
	public void ChangeGameMode(int offset) {
		PlayButtonSound();
		int gameModeIndex = (int) GameManager.Instance.gameMode;
		var gameModeNames = Enum.GetNames(typeof(GameManager.GameMode));
		int length = gameModeNames.Length;
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
			if (gameModeIndex + offset > length - 1)
				gameModeIndex = 0;
			else if (gameModeIndex + offset < 0)
				gameModeIndex = length - 1;
			else
				gameModeIndex += offset;
		}
		else {
			if (gameModeIndex + offset > length - 2)
				gameModeIndex = 0;
			else if (gameModeIndex + offset < 0)
				gameModeIndex = length - 2;
			else
				gameModeIndex += offset;
		}
		GameManager.Instance.gameMode = (GameManager.GameMode) gameModeIndex;
		ChangeGameModeText(GameManager.Instance.gameMode);
	}

	/// <summary>
	/// Sets the back key to return home. In Levels mode, with the menu showing and level select
	/// closed, the first press opens level select instead of starting; any other case restarts
	/// immediately and switches to the in-game HUD.
	/// </summary>
	public void RestartButton() {
		PlayButtonSound();
		var GM = GameManager.Instance;
		Debug.LogFormat("!GM.isEndless : {0} \nGM.isMenuShow : {1} \n!LevelSelectMenu.activeInHierarchy: {2}",
			!GM.isEndless, GM.isMenuShow, !LevelSelectMenu.activeSelf);
		backButtonCallback = PressHomeButton;
		if (GM.gameMode == GameManager.GameMode.Levels && GM.isMenuShow && !LevelSelectMenu.activeSelf) {
			ShowLevelSelectMenu();
			if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
				UnityEngine.Analytics.Analytics.CustomEvent("Press Level Select Menu");
			}
		}
		else {
			if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
				UnityEngine.Analytics.Analytics.CustomEvent("Press Endless");
			}
			GameManager.Instance.Restart();
			HealthBar.gameObject.SetActive(true);
			DeactivateButton();
			Menu.SetActive(false);
			HomeButton.SetActive(true);
			SettingsButton.SetActive(false);
			HideAllMenus();
		}
	}

	/// <summary>
	/// The environment screen keeps its button arrays from opening time, so the back lambda fades
	/// out the same buttons that were faded in.
	/// </summary>
	public void PressEnvironmentButton() {
		PlayButtonSound();
		DeactivateButton(EnvironmentButton);
		HideAllMenus();
		HomeButton.SetActive(true);
		SettingsButton.SetActive(false);
		var environmentScreenManager = GetComponent<EnvironmentScreenManager>();
		environmentScreenManager.UpdateScreen();
		EnvironmentMenu.SetActive(true);
		EnvironmentMenu.GetComponent<Animation>().Play("FadeInEnvironment");
		GameObject[] buttonsAnimations = environmentScreenManager.buttonsList.ToArray();
		for (int i = 0; i < buttonsAnimations.Length; i++) {
			buttonsAnimations[i].GetComponent<Animation>().Play("FadeInButton");
		}
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("Press Environment Menu");
		}
		// Subscribing must come after DeactivateButton and HideAllMenus, because DeactivateButton
		// clears every gesture handler.
		GestureSystem.SubscribeForGestures(RecieveEnvironmentGesture);
		backButtonCallback = () => {
			EnvironmentMenu.GetComponent<Animation>().Play("FadeOutEnvironment");
			for (int i = 0; i < buttonsAnimations.Length; i++) {
				buttonsAnimations[i].GetComponent<Animation>().Play("FadeOutButton");
			}
			DeactivateButton();
			SettingsButton.SetActive(true);
			HomeButton.SetActive(false);
			backButtonCallback = DefaultBackButtonAction;
		};
	}

	/// <summary>
	/// Follows the same open pattern as the environment screen, with swipe gestures routed to
	/// SkinManager for both the start and the end of a swipe.
	/// </summary>
	public void PressSkinsButton() {
		PlayButtonSound();
		DeactivateButton(SkinsButton);
		HideAllMenus();
		SettingsButton.SetActive(false);
		HomeButton.SetActive(true);
		SkinsMenu.SetActive(true);
		SkinsMenu.GetComponent<Animation>().Play("FadeInSkins");
		var skinManager = GetComponent<SkinManager>();
		skinManager.RefreshPreviewField(GameManager.Instance.SelectedSkinId);
		GameObject[] blobButtons = skinManager.blobButtons.ToArray();
		for (int i = 0; i < blobButtons.Length; i++) {
			blobButtons[i].GetComponent<Animation>().Play("FadeInButton");
		}
		GestureSystem.SubscribeForGestures(skinManager.RecieveFinishedGesture);
		GestureSystem.SubscriveForBeginGestures(skinManager.RecieveBeginningGesture);
		backButtonCallback = () => {
			SkinsMenu.GetComponent<Animation>().Play("FadeOutSkins");
			for (int i = 0; i < blobButtons.Length; i++) {
				blobButtons[i].GetComponent<Animation>().Play("FadeOutButton");
			}
			DeactivateButton();
			SettingsButton.SetActive(true);
			HomeButton.SetActive(false);
			backButtonCallback = DefaultBackButtonAction;
		};
	}

	public void PressAchievementsButton() {
		PlayButtonSound();
		DeactivateButton(AchievementsButton);
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("Press Achievements Menu");
		}
		// Only forwards to GooglePlayManaging. The button stays non-interactable until
		// DeactivateButton runs again.
		GetComponent<GooglePlayManaging>().OnShowAchievements();
	}

	public void PressLeaderboardButton() {
		PlayButtonSound();
		DeactivateButton(LeaderboardsButton);
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("Press Leaderboards Menu");
		}
		GetComponent<GooglePlayManaging>().OnShowLeaderBoard();
	}

	/// <summary>
	/// Returns every screen and popup to the main menu state. It clears gameEvent, restores the
	/// default back action, stops any revive countdown and resets ReviveCounter, so the next revive
	/// bonus starts again at +100.
	/// </summary>
	public void PressHomeButton() {
		PlayButtonSound();
		DeactivateButton();
		HomeButton.SetActive(false);
		SettingsButton.SetActive(true);
		GameManager.Instance.ShowMenu();
		Menu.SetActive(true);
		NextLevelScreen.SetActive(false);
		HideAllMenus();
		EndLevelPopup.SetActive(false);
		ExitPopup.SetActive(false);
		ReviveScreen.SetActive(false);
		RefillPopup.SetActive(false);
		MainPage.SetActive(true);
		BottomPanel.SetActive(true);
		gameEvent = null;
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("Press Home Button");
		}
		backButtonCallback = DefaultBackButtonAction;
		if (RevivePopupCoroutine != null) {
			StopCoroutine(RevivePopupCoroutine);
		}
		GameManager.Instance.ReviveCounter = 0;
	}

	/// <summary>
	/// Volume values are saved to PlayerPrefs when this screen closes, either through this back
	/// lambda or through HideAllMenus.
	/// </summary>
	public void PressSettingsButton() {
		PlayButtonSound();
		DeactivateButton();
		SettingsButton.SetActive(false);
		HomeButton.SetActive(true);
		HideAllMenus();
		Menu.SetActive(true);
		SettingsMenu.SetActive(true);
		SettingsMenu.GetComponent<Animation>().Play("FadeInSettings");
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("Press Settings Button");
		}
		backButtonCallback = () => {
			SettingsMenu.GetComponent<Animation>().Play("FadeOutSettings");
			SettingsButton.SetActive(true);
			HomeButton.SetActive(false);
			PlayerPrefs.SetFloat("MusicVolume", VolumeSlider.value);
			PlayerPrefs.SetFloat("SoundVolume", SoundSlider.value);
			PlayerPrefs.Save();
			backButtonCallback = DefaultBackButtonAction;
		};
	}

	/// <summary>
	/// Leaves backButtonCallback unchanged, so the back key keeps whatever action was set before.
	/// </summary>
	public void PressVKButton() {
		PlayButtonSound();
		DeactivateButton();
		Menu.SetActive(true);
		HideAllMenus();
		VKMenu.SetActive(true);
		SettingsButton.SetActive(false);
		HomeButton.SetActive(true);
	}

	public void PressStoreButton() {
		PlayButtonSound();
		DeactivateButton(StoreButton);
		HideAllMenus();
		Menu.SetActive(true);
		StoreMenu.SetActive(true);
		StoreMenu.GetComponent<Animation>().Play("FadeInStore");
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("Press Store Menu");
		}
		SettingsButton.SetActive(false);
		HomeButton.SetActive(true);
		backButtonCallback = () => {
			DeactivateButton();
			StoreMenu.GetComponent<Animation>().Play("FadeOutStore");
			SettingsButton.SetActive(true);
			HomeButton.SetActive(false);
			backButtonCallback = DefaultBackButtonAction;
		};
	}

	/// <summary>
	/// Replaces the skins screen with the upgrade screen and nests two back actions. The first back
	/// returns to skins and the second closes skins, after which the default back action returns.
	/// </summary>
	public void PressUpgradeButton(BlobValues blob) {
		PlayButtonSound();
		DeactivateButton(SkinsButton);
		Menu.SetActive(true);
		UpgradeMenu.SetActive(true);
		UpgradeMenu.GetComponent<Animation>().Play("FadeInUpgrade");
		SkinsMenu.GetComponent<Animation>().Play("FadeOutSkins");
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("Press Upgrades Menu");
		}
		var blobButtons = GetComponent<SkinManager>().blobButtons.ToArray();
		for (int i = 0; i < blobButtons.Length; i++) {
			blobButtons[i].GetComponent<Animation>().Play("FadeOutButton");
		}
		SettingsButton.SetActive(false);
		HomeButton.SetActive(true);
		GameManager.Instance.upgradeManager.RefreshUpgradesImages(blob);
		GameManager.Instance.upgradeManager.DragonImage.sprite = GetComponent<SkinManager>().selectedDragon.sprite;
		// The upgrade screen always opens with the Coin parameter selected.
		GameManager.Instance.upgradeManager.SelectUpgrade(StatsManager.ParameterType.Coin);
		backButtonCallback = () => {
			SkinsMenu.SetActive(true);
			SkinsMenu.GetComponent<Animation>().Play("FadeInSkins");
			UpgradeMenu.GetComponent<Animation>().Play("FadeOutUpgrades");
			for (int i = 0; i < blobButtons.Length; i++) {
				blobButtons[i].GetComponent<Animation>().Play("FadeInButton");
			}
			backButtonCallback = () => {
				for (int i = 0; i < blobButtons.Length; i++) {
					blobButtons[i].GetComponent<Animation>().Play("FadeOutButton");
				}
		
				SkinsMenu.GetComponent<Animation>().Play("FadeOutSkins");
				SettingsButton.SetActive(true);
				HomeButton.SetActive(false);
				DeactivateButton();
				backButtonCallback = DefaultBackButtonAction;
			};
		};
	}

	/// <summary>
	/// Opens over the current screen without calling HideAllMenus. Gestures are subscribed last,
	/// after DeactivateButton has cleared the old handlers.
	/// </summary>
	public void PressQuestMenuButton() {
		PlayButtonSound();
		DeactivateButton(SkinsButton);
		SettingsButton.SetActive(false);
		HomeButton.SetActive(true);
		questMenu.gameObject.SetActive(true);
		questMenu.GetComponent<Animation>().Play("FadeInQuests");
		questMenu.RefreshQuests();
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("Press Quest Menu");
		}
		backButtonCallback = () => {
			questMenu.GetComponent<Animation>().Play("FadeOutQuests");
			SettingsButton.SetActive(true);
			HomeButton.SetActive(false);
			DeactivateButton();
			backButtonCallback = DefaultBackButtonAction;
		};
		GestureSystem.SubscribeForGestures(questMenu.RecieveFinishedGesture);
		GestureSystem.SubscriveForBeginGestures(questMenu.RecieveBeginningGesture);
	}

	/// <summary>
	/// Toggles the exit popup, and draws it last among its siblings so it renders on top.
	/// </summary>
	private void DefaultBackButtonAction() {
		ExitPopup.SetActive(!ExitPopup.activeInHierarchy);
		ExitPopup.transform.SetAsLastSibling();
	}

	/// <summary>
	/// The level list is rebuilt by LevelScreenManager each time the screen opens.
	/// </summary>
	public void ShowLevelSelectMenu() {
		HideAllMenus();
		LevelSelectMenu.SetActive(true);
		SettingsButton.SetActive(false);
		HomeButton.SetActive(true);
		LevelSelectMenu.GetComponent<LevelScreenManager>().UpdateScreen();
	}

	public void ExitApp() {
		PlayButtonSound();
		if (SystemInfo.deviceUniqueIdentifier != "0123456789abcdef0123456789abcdef") {
			UnityEngine.Analytics.Analytics.CustomEvent("Press Exit App");
		}
		Application.Quit();
	}

	public void PlayButtonSound() {
		CameraControl.PlaySound(5, 1f);
	}

	// Deactivates all the activated buttons if they were not deactivated.
	// can take one parameter if we want for exclude one button from the list.
	private void DeactivateButton(Button selectedButton = null) {
		// Also clears every gesture handler, so any caller that wants gestures must subscribe
		// after this call.
		SkinsButton.interactable = true;
		EnvironmentButton.interactable = true;
		AchievementsButton.interactable = true;
		LeaderboardsButton.interactable = true;
		StoreButton.interactable = true;
		GestureSystem.ClearGestureEventHandlers();
		if (selectedButton != null) {
			selectedButton.interactable = false;
		}
	}

	/// <summary>
	/// Hides all the open menus
	/// Plays each open menu's fade-out animation while the menu is shown, otherwise disables the menus directly.
	/// Gets called when some buttons are activated, so every menu which gets opened is closed via this method
	///</summary>
	///<returns>void</returns>
	public void HideAllMenus() {
		if (Menu.activeInHierarchy) {
			if (SettingsMenu.activeInHierarchy) {
				SettingsMenu.GetComponent<Animation>().Play("FadeOutSettings");
				// Closing settings through this path also saves the volume values to PlayerPrefs.
				PlayerPrefs.SetFloat("MusicVolume", VolumeSlider.value);
				PlayerPrefs.SetFloat("SoundVolume", SoundSlider.value);
				PlayerPrefs.Save();
			}
			if (SkinsMenu.activeInHierarchy) {
				SkinsMenu.GetComponent<Animation>().Play("FadeOutSkins");
				GameObject[] buttonsAnimation = GetComponent<SkinManager>().blobButtons.ToArray();
				for (int i = 0; i < buttonsAnimation.Length; i++) {
					buttonsAnimation[i].GetComponent<Animation>().Play("FadeOutButton");
				}
			}
			if (StoreMenu.activeInHierarchy) {
				StoreMenu.GetComponent<Animation>().Play("FadeOutStore");
			}
			if (EnvironmentMenu.activeInHierarchy) {
				EnvironmentMenu.GetComponent<Animation>().Play("FadeOutEnvironment");
				GameObject[] buttonsAnimation = GetComponent<EnvironmentScreenManager>().buttonsList.ToArray();
				for (int i = 0; i < buttonsAnimation.Length; i++) {
					buttonsAnimation[i].GetComponent<Animation>().Play("FadeOutButton");
				}
			}
			if (UpgradeMenu.activeInHierarchy) {
				UpgradeMenu.GetComponent<Animation>().Play("FadeOutUpgrades");
			}
			if (questMenu.gameObject.activeInHierarchy) {
				questMenu.GetComponent<Animation>().Play("FadeOutQuests");
			}
		}
		else {
			// When Menu is inactive, the fade-out animations are not used, so the menus are
			// deactivated directly.
			SkinsMenu.SetActive(false);
			StoreMenu.SetActive(false);
			questMenu.gameObject.SetActive(false);
			EnvironmentMenu.SetActive(false);
			UpgradeMenu.SetActive(false);
			SettingsMenu.SetActive(false);
		}
		// These three are always deactivated directly, whichever branch ran above.
		VKMenu.SetActive(false);
		LevelSelectMenu.SetActive(false);
		NextLevelScreen.SetActive(false);
	}

	/// <summary>
	/// Calls GameManager.ShowMenu only when the menu is not already visible. It then stops the
	/// revive countdown and resets the HUD buttons and ReviveCounter.
	/// </summary>
	public void ShowMenu() {
		if (!Menu.activeInHierarchy) {
			GameManager.Instance.ShowMenu();
		}
		if (RevivePopupCoroutine != null) {
			StopCoroutine(RevivePopupCoroutine);
		}
		Menu.SetActive(true);
		SettingsButton.SetActive(true);
		HomeButton.SetActive(false);
		ReviveScreen.SetActive(false);
		NextLevelScreen.SetActive(false);
		StoreMenu.SetActive(false);
		SkinsButton.interactable = true;
		EnvironmentButton.interactable = true;
		GameManager.Instance.ReviveCounter = 0;
	}

	/// <summary>
	/// A non-null view returned by RateMyApp is moved under this transform and stretched to fill
	/// it.
	/// </summary>
	public void ShowAskForReviewMenu() {
		RateMyApp rateMyApp = NPBinding.Utility.RateMyApp;
		GameObject awesomeView = rateMyApp.AskForReview(GameManager.Instance.CurrentLevel,
			GameManager.Instance.ratedApp, GameManager.Instance.notNowPressed);
		if (awesomeView != null) {
			RectTransform AwesomeViewTransfrom = awesomeView.GetComponent<RectTransform>();
			AwesomeViewTransfrom.parent = transform;
			AwesomeViewTransfrom.localPosition = new Vector3(0, 0, 0);
			AwesomeViewTransfrom.offsetMin = new Vector2(0, 0);
			AwesomeViewTransfrom.offsetMax = new Vector2(0, 0);
		}
	}

	/// <summary>
	/// Builds the buy-skin tutorial and binds its ActiveButton slots. Slots 0, 2 and 3 are filled
	/// from this class; slots 1 and 4 come from the prefab. It does nothing once the tutorial is
	/// marked watched.
	/// </summary>
	public void InstantiateBuyFlakyTutorial() {
		if (tutorialManager.BuyFlakyTutorialWatched) {
			return;
		}

		// The skins scroll is reset to its leftmost position before the tutorial starts.
		SkinsScroll.horizontalNormalizedPosition = 0f;
		GameObject buyFlakyTutorialRef = Instantiate(tutorialManager.BuyFlakyTutorial, transform);
		buyFlakyTutorialRef.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0f, 0f);
		var tutorialProgress = buyFlakyTutorialRef.GetComponent<TutorialSlides>();
		tutorialProgress.ActiveButton[0] = SkinsButton;
		tutorialProgress.ActiveButton[0].onClick.AddListener(() => {
			Menu.SetActive(true);
			EndLevelPopup.SetActive(false);
			NextLevelScreen.SetActive(false);
			// RemoveAllListeners drops every listener added from code to SkinsButton, not only
			// this one.
			tutorialProgress.ActiveButton[0].onClick.RemoveAllListeners();
		});
		tutorialProgress.ActiveButton[1].onClick.AddListener(() => { GetComponent<SkinManager>().RepaintButton(1); });
		tutorialProgress.ActiveButton[2] = BuyButton;
		tutorialProgress.ActiveButton[3] = HomeButton.GetComponent<Button>();
		// The last slot marks the tutorial watched and restarts the game through RestartButton.
		tutorialProgress.ActiveButton[4].onClick.AddListener(() => {
			tutorialManager.BuyFlakyTutorialWatched = true;
			RestartButton();
			tutorialProgress.ActiveButton[4].onClick.RemoveAllListeners();
		});
	}

	/// <summary>
	/// Slot 1 becomes the home button. Pressing it also triggers the skins button once, then
	/// removes all code-added listeners from the home button.
	/// </summary>
	public void InstantiateWatchAdsTutorial() {
		if (tutorialManager.WatchAdsTutorialWatched) {
			return;
		}
		GameObject watchAdsTutorialRef = Instantiate(tutorialManager.WatchAdsTutorial, transform);
		watchAdsTutorialRef.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
		var tutorialProgress = watchAdsTutorialRef.GetComponent<TutorialSlides>();
		tutorialProgress.ActiveButton[0] = WatchAdsButton;
		tutorialProgress.ActiveButton[1] = HomeButton.GetComponent<Button>();
		tutorialProgress.ActiveButton[1].onClick.AddListener(() => {
			SkinsButton.onClick.Invoke();
			tutorialProgress.ActiveButton[1].onClick.RemoveAllListeners();
		});
	}

	[ContextMenu("Test Environment Tutorial")]
	public void InstantiateEnvironmentTutorial() {
		if (tutorialManager.EnvironmentTutorialWatched) {
			return;
		}
		tutorialManager.EnvironmentTutorialWatched = true;
	}

	//Display text on screen info.
	public void ShowOnScreenMessage(MessageType messageType, string message = null, float time = 2f) {
		string key = null;
		if (onScreenCoroutine != null) {
			StopCoroutine(onScreenCoroutine);
		}
		var Icon = OnScreenMessage.GetComponentInChildren<Image>(true).gameObject;
		Icon.SetActive(false);
		switch (messageType) {
			case MessageType.CurrentLevel:
				key = "UI/Menu/Challenges";
				break;
			case MessageType.NewRecord:
				key = "UI/Popups/New record";
				break;
			case MessageType.Clear:
				break;
			case MessageType.Coins:
				Icon.SetActive(true);
				Icon.GetComponent<Image>().sprite = coinsSprite;
				break;
			case MessageType.Quest:
				key = "UI/Quests/Locked";
				break;
		}
		onScreenCoroutine = StartCoroutine(OnScreenMessageCoroutine(key, message, time));
	}

	/// <summary>
	/// With a key, the localized text is used. For the quest-locked key, the "15" placeholder is
	/// replaced by message; for other keys, message is appended. Without a key, the text is just
	/// message, or empty.
	/// </summary>
	private IEnumerator OnScreenMessageCoroutine(string key, string message, float time) {
		var animation = OnScreenMessage.GetComponent<Animation>();
		var uiText = OnScreenMessage.GetComponentInChildren<UILocalization>(true);
		OnScreenMessage.SetActive(true);
		if (key != null) {
			uiText.Key = key;
			if ( key.Equals("UI/Quests/Locked")) {
				uiText.UiText.text = uiText.UiText.text.Replace("15", message);
			}
			else if ( message != null ) {
				uiText.UiText.text += message;
			}
		}
		else {
			uiText.UiText.text = string.Empty;
			if (message != null) {
				uiText.UiText.text += message;
			}
		}
		// Picks one of two animation variants, and the hide step uses the matching variant.
		int rnd = UnityEngine.Random.Range(0, 2);
		if (animation) {
			animation.Stop();
			if (rnd == 0) {
				animation.Play("ShowMessage");
			}
			else {
				animation.Play("ShowMessage2");
			}
		}
		yield return new WaitForSeconds(time);
		if (animation) {
			if (rnd == 0) {
				animation.Play("HideMessage");
			}
			else {
				animation.Play("HideMessage2");
			}
		}
		// The object stays active for a second wait of the same length after the hide animation
		// starts. With the default 2 seconds, a message is deactivated 4 seconds after it appears.
		yield return new WaitForSeconds(time);
		OnScreenMessage.SetActive(false);
	}
}
