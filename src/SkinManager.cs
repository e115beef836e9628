/*
 * Builds one selection button per blob skin across the scroll pages in skinList, shows the chosen
 * skin's details in a preview panel, and handles unlocking skins by coins, watched ads or
 * real-money purchase. Start takes the blob array from BlobManager and creates the buttons, and
 * each button's click calls RefreshPreviewField with its index. RefreshPreviewField fills the
 * preview and wires the single action button that fits the skin's state. Unlock handlers update
 * BlobManager and then call RepaintButton, which redraws both the grid button and the preview.
 * Swipes snap the skin scroll view to the nearest page through MoveRect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using AppsFlyerSDK;

public class SkinManager : MonoBehaviour 
{
	#region fields

	private BlobManager blobManager;
	
	public GameObject blobButtonPrefab;
	public ScrollRect SkinRect;
	public Image menuSkinButton;	// кнопка скинов
	public Transform[] skinList;
	public float ScrollLerpSpeed;
	private Coroutine moveRectCoroutine;
	public Sprite WaterResistanceSprite;
	public Sprite BlackholeResistanceSprite;

    [Header("Selected Dragon Values")]	
	public Image selectedDragon;
	public Text dragonName;
	public Text buyButtonCost;
	public Text buyWithMoneyButtonCost;
	public Text rewardButtonText;
	public GameObject SpecialSkillIcon;
	public Image dragonHighlight;
	public Image[] CoinBar;
	public Image FuelBar;
	public GameObject playButton;
	public GameObject buyButton;
	public GameObject adsButton;
	public GameObject moneyButton;
	public GameObject rewardButton;
	public Image backLight1;
	public Image backLight2;

	public Button StoreButton;
    public Transform border;
	
	private Color backLightColor;

    [Header("Blob Buttons Values")]
    private GameObject blobButton;	
	private Image    buttonBlobImage;
	private Text     buttonBlobCost;
	private Text     buttonBlobMoneyCost;
	private bool isAvilable;

	private Transform ads;
	private Text adsText;
	
	private GameObject[] blobs;

	[HideInInspector]
	public List<GameObject> blobButtons;

	/// <summary>
	/// Becomes true once InstantiateBlobButtons has built a button for each blob.
	/// </summary>
	public bool Ready = false;

    /// <summary>
    /// Holds the skin id across the wait for an ad to load, because the load callback receives only
    /// a bool.
    /// </summary>
    int SelectedSkinIdForAds = 0;

    #endregion

	void Start()
	{
		// blobs refers to BlobManager's own Blobs array, so ids here are BlobManager's blob
		// indices.
		blobManager = BlobManager.Instance;
		blobs = blobManager.Blobs;
		blobButtons = new List<GameObject>();
		InstantiateBlobButtons();
	}
//-------------------------------------------------------------------------------------------------------------
   private void InstantiateBlobButtons()
	{
		for (int i = 0; i < blobs.Length; i++)
		{
			CreateButton(blobs[i].GetComponent<BlobValues>(), i);
		}
		Ready = true;
	}

	private void CreateButton(BlobValues bValues, int id)
	{
		// Pages hold 12 buttons each, except that ids above 41 are shifted by six. Ids 36 to 41
		// fill page 3 alone, 42 to 53 go to page 4 ((42+6)/12 = 4, (53+6)/12 = 4), and 54 starts
		// page 5, so skinList needs an entry for every page reached.
		int k = id / 12;
		if (id > 41) k = (id + 6) / 12;
		blobButton = Instantiate(blobButtonPrefab, skinList[k]);
		GetBlobButtonFields(blobButton.transform);
		SetBlobButtonFields(bValues);
		blobButton.GetComponent<Button>().onClick.RemoveAllListeners();
		blobButton.GetComponent<Button>().onClick.AddListener(() => { RefreshPreviewField(id); });
		
		// Each button gets a legacy Animation with two clips: FadeInButton scales x and y from 0
		// to 1 over 0.25 s, and FadeOutButton scales them back to 0. playAutomatically is off, so
		// neither clip runs until it is played by name.
		Animation anim = blobButton.AddComponent<Animation>();
		anim.playAutomatically = false;
		
		AnimationClip clip1 = new AnimationClip();
		clip1.legacy = true;
		clip1.wrapMode = WrapMode.Once;
		clip1.name = "FadeInButton";
		Keyframe[] keys1 = new Keyframe[2];
		keys1[0] = new Keyframe(0.0f, 0f);
		keys1[1] = new Keyframe(0.25f, 1f);
		AnimationCurve curve1 = new AnimationCurve(keys1);
		clip1.SetCurve(string.Empty, typeof(Transform), "localScale.x", curve1);
		clip1.SetCurve(string.Empty, typeof(Transform), "localScale.y", curve1);
		anim.AddClip(clip1, clip1.name);
		
		AnimationClip clip2 = new AnimationClip();
		clip2.legacy = true;
		clip2.wrapMode = WrapMode.Once;
		clip2.name = "FadeOutButton";
		Keyframe[] keys2 = new Keyframe[2];
		keys2[0] = new Keyframe(0.0f, 1f);
		keys2[1] = new Keyframe(0.25f, 0f);
		AnimationCurve curve2 = new AnimationCurve(keys2);
		clip2.SetCurve(string.Empty, typeof(Transform), "localScale.x", curve2);
		clip2.SetCurve(string.Empty, typeof(Transform), "localScale.y", curve2);
		anim.AddClip(clip2, clip2.name);

		blobButtons.Add(blobButton);
	}
//-------------------------------------------------------------------------------------------------------------
   private void GetBlobButtonFields(Transform button)
    {
		buttonBlobImage = button.Find("sprite").GetComponent<Image>();
		buttonBlobCost = button.Find("cost").GetComponent<Text>();
		buttonBlobMoneyCost = button.Find("moneyCost").GetComponent<Text>();

		ads = button.Find("ads");
		adsText = ads.GetChild(0).GetComponent<Text>();
	}
//-------------------------------------------------------------------------------------------------------------
   private void SetBlobButtonFields(BlobValues bValues)
	{
		// Locked skins show their sprite darkened to 20% grey plus the one price badge chosen by
		// openType, while unlocked skins hide all three badges.
		buttonBlobImage.sprite = bValues.GetComponent<SpriteRenderer>().sprite;

		if (bValues.isAvilable)						// if the skin is unlocked
		{
			buttonBlobImage.color = Color.white;
			ads.gameObject.SetActive(false);
			buttonBlobCost.gameObject.SetActive(false);
			buttonBlobMoneyCost.gameObject.SetActive(false);
		}
		else										// if the skin is locked
		{
			buttonBlobImage.color = new Color(0.2f, 0.2f, 0.2f);
			switch (bValues.openType)
			{
				case BlobValues.OpenType.Ads:
					ads.gameObject.SetActive(true);
					adsText.text = bValues.adsCount.ToString();
					break;
				case BlobValues.OpenType.Coin:
					buttonBlobCost.gameObject.SetActive(true);
					// Coin costs of 999999 or more are not prices but encode a day number as cost
					// − 1000000, so 1000007 shows as "day 7". Smaller costs are grouped with
					// spaces and zero-padded to at least three digits.
					if (bValues.cost < 999999)
						buttonBlobCost.text = string.Format("{0:### ### 000}", bValues.cost);
					else
						buttonBlobCost.text = string.Format("day {0}", bValues.cost - 1000000);
					break;
				case BlobValues.OpenType.Money:
					buttonBlobMoneyCost.gameObject.SetActive(true);
					buttonBlobMoneyCost.text = string.Format("{0:##0.##}$", bValues.moneyCost);
					buttonBlobMoneyCost.text = bValues.moneyCost.ToString() + "$";
					break;

				default:
					break;
			}

		}
	}
//-------------------------------------------------------------------------------------------------------------
   public void RefreshPreviewField(int id)
	{
        // The single border object is reparented under the selected button and centred on it,
        // which moves it off the previously selected one.
        border.SetParent(blobButtons[id].transform);
        border.GetComponent<RectTransform>().localPosition = Vector3.zero;

		BlobValues bValues = blobs[id].GetComponent<BlobValues>();

		selectedDragon.sprite = blobs[id].GetComponent<SpriteRenderer>().sprite;
		dragonName.text = bValues.blobName;

		dragonHighlight.color = bValues.hightlightColor;
		
		// Black-hole resistance takes priority over water resistance. The icon animates only when
		// it first appears; its sprite follows the selected skin.
		if (bValues.BaseBlackHoleResistance > 0)
		{		
			SpecialSkillIcon.transform.GetChild(0).GetComponent<Image>().sprite = BlackholeResistanceSprite;
			if (!SpecialSkillIcon.activeInHierarchy)
			{
				SpecialSkillIcon.SetActive(true);
				SpecialSkillIcon.GetComponent<Animation>().Play("PopUpIcon");
			}
		}
		else if (bValues.BaseWaterResistance > 0)
		{		
			SpecialSkillIcon.transform.GetChild(0).GetComponent<Image>().sprite = WaterResistanceSprite;
			if (!SpecialSkillIcon.activeInHierarchy)
			{
				SpecialSkillIcon.SetActive(true);
				SpecialSkillIcon.GetComponent<Animation>().Play("PopUpIcon");
			}
		}
		else if (SpecialSkillIcon.activeInHierarchy)
		{
			SpecialSkillIcon.GetComponent<Animation>().Play("PopOutIcon");
		}

		// The first CoinMultiplier bars are white and the rest grey, so with CoinMultiplier 2 bars
		// 0 and 1 light up.
		for (int i = 0; i < CoinBar.Length; i++) //отображение количества монет от скина
		{
			if (i < bValues.CoinMultiplier)
				CoinBar[i].color = new Color(1, 1, 1, 1);
			else
				CoinBar[i].color = new Color(0.5f, 0.5f, 0.5f, 1);
		}

		float MasMIN = 0.2f;
		// Mass 3 to 6 maps linearly onto a fill of 0.2 to 1, and results outside that range are
		// clamped. For example, mass 4.5 gives 0.8 × 1.5 / 3 + 0.2 = 0.6, and mass 2 gives about
		// −0.07, which clamps to 0.2.
		float barFillAmount = (0.8f) * (bValues.mass - 3) / (6 - 3) + MasMIN;
		barFillAmount = Mathf.Clamp(barFillAmount, MasMIN, 1);
		FuelBar.fillAmount = barFillAmount;
		
		// Selecting an unlocked skin makes it the active blob at once and copies its sprite onto
		// the menu's skin button.
		if (bValues.isAvilable)
		{
			ActivateButton(playButton);
			blobManager.ActivateBlob(id);

			menuSkinButton.sprite = selectedDragon.sprite; // buton skin 

			// Old listeners are removed before adding, so after many selections the play button
			// runs only the handler for the skin selected last. The ads, buy and money buttons
			// below follow the same pattern.
			playButton.GetComponent<Button>().onClick.RemoveAllListeners();
			playButton.GetComponent<Button>().onClick.AddListener(() => { GetComponent<MainInterfaceManager>().PressUpgradeButton(bValues); });
		}
		else
		{
			switch (bValues.openType)
			{
				case BlobValues.OpenType.Ads:		// open with ads
					ActivateButton(adsButton);
					adsButton.GetComponent<Button>().onClick.RemoveAllListeners();
					adsButton.GetComponent<Button>().onClick.AddListener(() => { ClickAdsButton(id); });
					break;
				case BlobValues.OpenType.Coin:		// open with coins
					if (bValues.cost < 999999)
					{
						buyButtonCost.text = string.Format(" {0:#### 000}", bValues.cost);
						ActivateButton(buyButton);
						buyButton.GetComponent<Button>().onClick.RemoveAllListeners();
						buyButton.GetComponent<Button>().onClick.AddListener(() => { ClickBuyButton(id); });
					}
					else
					{
						// Day-coded skins get the reward button showing the day number, and no
						// click handler is added to it here.
						rewardButtonText.text = string.Format("{0}", bValues.cost - 1000000);
						ActivateButton(rewardButton);
					}
					break;
				case BlobValues.OpenType.Money:		// open with money
					ActivateButton(moneyButton);
					buyWithMoneyButtonCost.text = bValues.moneyCost.ToString() + "$";
					moneyButton.GetComponent<Button>().onClick.RemoveAllListeners();
					moneyButton.GetComponent<Button>().onClick.AddListener(() => { ClickBuyWithMoneyButton(id); });
					break;
					
				default:
					break;
			}
		}

	}


	/// <summary>
	/// Hides all five action buttons, shows the requested one and tints both back lights with its
	/// Image colour, so the button must carry an Image.
	/// </summary>
	private void ActivateButton(GameObject button)
	{
		playButton.SetActive(false);
		buyButton.SetActive(false);
		adsButton.SetActive(false);
		moneyButton.SetActive(false);
		rewardButton.SetActive(false);
		
		button.SetActive(true);
		backLightColor = button.GetComponent<Image>().color;
		backLight1.color = backLightColor;
		backLight2.color = backLightColor;
	}

	private void ClickPlayButton(int id)
	{
		blobManager.ActivateBlob(id);
	}

	private void ClickAdsButton(int id)
	{
		AdManager adman = GetComponent<AdManager>();
        // If an ad is already loaded, it is shown straight away for this skin id. Otherwise the id
        // is saved, and a loading circle is shown while a rewarded video is requested, both
        // reporting back to OnPreloaderCloseOrFinish.
        if (adman.isLoaded())
        {
			// показать рекламку за активацию скина
            if (GetComponent<AdManager>().ShowSkinEventedAd(onAdFinishedWatching, id))
			{
				Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Reklama skin");
				Debug.Log("Asking admanager for a skin ad");
			}
            else
                Debug.Log("Can't ask admanager for a skin ad");
        }
        else
        {
            // don't have any loaded video ad
            MainInterfaceManager manager = GetComponent<MainInterfaceManager>();
            SelectedSkinIdForAds = id;
            manager.ShowLoadingCircle(new Vector2(0, 0), OnPreloaderCloseOrFinish);
            adman.RequestRewardedVideo(OnPreloaderCloseOrFinish);                               // перенаправляем метод на загрузку моего ивента OnPreloaderCloseOrFinish и гружу рекламку
            return;
        }
    }

    void OnPreloaderCloseOrFinish(bool result)   // это для колбеков на показ рекламы покупки скинов
    {
        // Detaches itself from the ad manager and hides the loading circle on both outcomes. Only
        // a true result goes on to show the skin ad for the saved id.
        GetComponent<AdManager>().DetachLoadingEvent(OnPreloaderCloseOrFinish);
        GetComponent<MainInterfaceManager>().HideLoadingCircle(null);

        if (result)
        {
            if (GetComponent<AdManager>().ShowSkinEventedAd(onAdFinishedWatching, SelectedSkinIdForAds))
            {
                Debug.Log("Asking admanager for a skin ad");
            }
            else
                Debug.Log("Can't ask admanager for a skin ad");
        }
    }

    private void ClickBuyWithMoneyButton(int id)
	{
		// Only three skins are sold for money, each through its own StoreManager purchase, and any
		// other id does nothing.
		if (id == 33) // if robodreagon is selected - buy it
			GetComponent<StoreManager>().BuyRoboDragon();
		if (id == 16)
			GetComponent<StoreManager>().BuyWatermeloDragon();
		if (id == 35)
			GetComponent<StoreManager>().BuyCrystalDragon();
		
	}

	private void ClickBuyButton(int id)
	{
		// SpendMoney decides affordability. On success the skin is unlocked, its button and
		// preview are redrawn, and purchase events are sent.
		if (GameManager.Instance.SpendMoney(blobs[id].GetComponent<BlobValues>().cost))
		{
			blobManager.MakeAvilable(id, true);
			RepaintButton(id);
			// Analytics are skipped when the device's unique identifier equals any of the three
			// listed values.
			if (!SystemInfo.deviceUniqueIdentifier.Equals("DEV_DEVICE_ID_1") &&
				!SystemInfo.deviceUniqueIdentifier.Equals("DEV_DEVICE_ID_2") &&
				!SystemInfo.deviceUniqueIdentifier.Equals("DEV_DEVICE_ID_3"))
			{
				string dragonName = blobs[id].GetComponent<BlobValues>().blobName;
				AppsFlyer.trackRichEvent("Buy dragon : " + dragonName, new Dictionary<string, string>());

				string eventName = "Buy dragon";
				Dictionary<string, object> param = new Dictionary<string, object>();
				param.Add("Name", dragonName);
				UnityEngine.Analytics.Analytics.CustomEvent(eventName, param);
			}
		}
		else
		{
			// A failed purchase opens the store by simulating a click on StoreButton.
			StoreButton.onClick.Invoke();
			int blobCost = blobManager.Blobs[id].GetComponent<BlobValues>().cost;
			// The watch-ads tutorial is shown once, only while unseen and only if 1000 more coins
			// would cover the cost. For example, 4200 coins against a 5000 cost gives 5200 ≥ 5000.
			if (!GetComponent<MainInterfaceManager>().tutorialManager.WatchAdsTutorialWatched && (GameManager.Instance.Coins + 1000) >= blobCost)
			{
				GameManager.Instance.DailyAdWatched = false;
				GetComponent<MainInterfaceManager>().InstantiateWatchAdsTutorial();
				GetComponent<MainInterfaceManager>().tutorialManager.WatchAdsTutorialWatched = true;
			}
		}
	}

    /// <summary>
    /// Refetches the scratch child references for this button, since they may still point at
    /// another button, before redrawing it. It then refreshes the preview so both match the skin's
    /// new state.
    /// </summary>
    public void RepaintButton(int id)
    {
        GetBlobButtonFields(blobButtons[id].transform);
        SetBlobButtonFields(blobs[id].GetComponent<BlobValues>());
        RefreshPreviewField(id);
    }

//-------------------------------------------------------------------------------------------------------------

	void onAdFinishedWatching(int id) {
        // ShowAds(id) is consulted once per finished ad, and a result of zero or less unlocks the
        // skin. Either way the button is repainted and this handler is detached.
        if (blobManager.ShowAds(id) <= 0) {
            blobManager.MakeAvilable(id, true);
        }

        RepaintButton(id);
        GetComponent<AdManager>().DetachSkinEvent(onAdFinishedWatching);
    }




	public void RecieveFinishedGesture(Gesture gest)
	{
		moveRectCoroutine = StartCoroutine(MoveRect(gest.Direction.x));
	}
	public void RecieveBeginningGesture()
	{
		if (moveRectCoroutine != null) StopCoroutine(moveRectCoroutine);
	}

	IEnumerator MoveRect(float direction)  // direction - по горизонтали
	{
		// Pages sit at evenly spaced stops i/(skinList.Length − 1), and the stop nearest the
		// position shifted 0.25 against the swipe sign wins, with ties keeping the lower index.
		// Example: with 5 pages the stops are 0, 0.25, 0.5, 0.75 and 1. From 0.6 with a negative
		// direction.x, 0.6 + 0.25 = 0.85, which is nearest 0.75, so the index is 3.
		float currentScrollPosition = SkinRect.horizontalNormalizedPosition + -Mathf.Sign(direction) * 0.25f;
		float distanceBetweenPositions = 1f / (skinList.Length - 1);
		int scrollPositionIndex = 0;
		float closestDistance = 1f;
		for (int i = 0; i < skinList.Length; i++)
		{
			if (Mathf.Abs(currentScrollPosition - i * distanceBetweenPositions) < closestDistance)
			{
				closestDistance = Mathf.Abs(currentScrollPosition - i * distanceBetweenPositions);
				scrollPositionIndex = i;
			}
		}
		// For five frames, inertia is damped by lerping velocity toward zero by 0.0025/distance,
		// with distance clamped to [0.01, 1]. Then, for 300 frames, the position moves toward the
		// chosen stop at ScrollLerpSpeed per second and stays there.
		for (int i = 0; i < 5; i++)
		{
			float distance = Mathf.Abs(SkinRect.horizontalNormalizedPosition - scrollPositionIndex * distanceBetweenPositions);
			distance = Mathf.Clamp(distance, 0.01f, 1);
			SkinRect.velocity = Vector2.Lerp(SkinRect.velocity, Vector2.zero, 0.0025f * (1 / distance)); // стоп инерции

			yield return new WaitForEndOfFrame();
		}
		for (int i = 0; i < 300; i++)
        {
			SkinRect.horizontalNormalizedPosition = Mathf.MoveTowards(SkinRect.horizontalNormalizedPosition, scrollPositionIndex * distanceBetweenPositions, ScrollLerpSpeed * Time.deltaTime);

			yield return new WaitForEndOfFrame();
		}
	}
}
