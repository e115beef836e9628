/*
 * Wraps the mobile ads SDK for a Unity scene, loading and showing rewarded videos and
 * interstitials and passing their outcomes to game code through three events. Start initializes
 * the SDK, loads the shared rewarded video and subscribes to its callbacks, which OnDestroy
 * removes again. Callers pass a callback to a Show method, which attaches it only when an ad is
 * ready. When the ad rewards or closes, the handler invokes the matching event once and then
 * detaches every listener. The game clock is paused while a rewarded video plays, and each close
 * restarts loading so the next ad is ready.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Invoked with true after a reward and with false after a close or a failed load.
/// </summary>
public delegate void AdEvent(bool rewarded);
public delegate void SkinAdEvent(int skinId);
public delegate void LoadingEvent(bool loaded);



/// <summary>
/// Keeps a single interstitial at a time, and holds both pending listeners and the skin id between
/// the Show call and the SDK callback that fires later.
/// </summary>
public class AdManager : MonoBehaviour {

    //RewardBasedVideoAd reference
    private RewardBasedVideoAd rewardBasedVideo;
    private InterstitialAd interstitial;

    //An event invoked with the currently watched skin id when a skin ad's reward is taken
    public event SkinAdEvent skinAdEvent;
    //An event when an ad is finished, the boolean value is true if the reward is taken and false otherwise
    public event AdEvent adEvent;
    //An event when an ad is loaded , the  boolean value is true if the ad is loaded and false if the ad is NOT loaded
    public event LoadingEvent loadingEvent;

    //The currently watching skin ad's Id
    public int CurrentWatchingSkinId;

    // Use this for initialization
    void Start () {
        //Initialize the AdMob SDK with our AppId
        string appId = "YOUR_ADMOB_APP_ID";
        // The SDK is initialized before any ad object is used, so this runs ahead of the first
        // request.
        MobileAds.Initialize(appId);

        // Get singleton reward based video ad reference
        rewardBasedVideo = RewardBasedVideoAd.Instance;

        //Send an AdRequest to load an ad
        RequestRewardedVideo();

        //Subscribe to Events
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        // The handlers are attached after RequestRewardedVideo has been called, so each later load
        // or failure reaches them.
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
    }

    //Unsubscribe to Events
    private void OnDestroy()
    {
        // The rewarded video object is a shared instance that can outlive this component, so
        // removing the handlers stops it from calling into a destroyed object.
        rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
    }

    //Returns  true if the rewarded video is loaded
    public bool isLoaded() {
        return rewardBasedVideo.IsLoaded();
    }

    //Returns  true if the interstitial is loaded
    public bool interstitialIsLoaded() {
        // The null check is needed because no interstitial exists until one of the Request methods
        // has run.
        return interstitial != null && interstitial.IsLoaded();
    }

    //Requests a Test Rewarded Video
    public void RequestTestRewardedVideo() {
        string adUnitId = "ca-app-pub-3940256099942544/5224354917";
        AdRequest request = new AdRequest.Builder().Build();
        this.rewardBasedVideo.LoadAd(request, adUnitId);
    }


    /// <summary>
    /// Always destroys any current interstitial and builds a new one, even a loaded one, and then
    /// attaches handlers to the new object.
    /// </summary>
    public void RequestTestInterstitial()
    {
        string adUnitId = "ca-app-pub-3940256099942544/1033173712";
        if (this.interstitial != null)
        {
            this.interstitial.Destroy();
        }

        this.interstitial = new InterstitialAd(adUnitId);

        this.interstitial.OnAdClosed += HandleInterstitialClosed;
        this.interstitial.OnAdLoaded += HandleInterstitialLoaded;
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        this.interstitial.LoadAd(request);

    }

    /// <summary>
    /// An interstitial that is already loaded is kept and the method returns early. One that has
    /// not loaded is destroyed and replaced, so two instances never coexist.
    /// </summary>
    public void RequestInterstitial() {
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        if (interstitial != null)
        {
            if (!interstitial.IsLoaded())
                interstitial.Destroy();
            else
                return;
        }
        interstitial = new InterstitialAd(adUnitId);
        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        // Called when the ad is closed.
        interstitial.OnAdClosed += HandleInterstitialClosed;
        AdRequest request = new AdRequest.Builder().Build();
        //Load the interstitial wherever you wanna it
        this.interstitial.LoadAd(request);
    }

    //Request a real Rewarded video
    public void RequestRewardedVideo(LoadingEvent callBackOnFinishedRequestLoading = null)
    {
        // The callback stays on loadingEvent after the load finishes. It leaves only through
        // DetachLoadingEvent or the interstitial close handler, so repeated requests can stack
        // subscribers.
        if (callBackOnFinishedRequestLoading != null)
        {
            Debug.Log("Requesting rewarded video with callback : " + callBackOnFinishedRequestLoading.Method.Name);
            loadingEvent += callBackOnFinishedRequestLoading;
        }
        string adUnitId = "YOUR_REWARDED_AD_UNIT_ID";
        AdRequest request = new AdRequest.Builder().Build();
        this.rewardBasedVideo.LoadAd(request, adUnitId);
    }

    /// <summary>
    /// Only one skin id is stored, so a later call overwrites the id that the reward handler will
    /// pass to every skin listener.
    /// </summary>
    public void AttachSkinEvent(SkinAdEvent eventToAttach,int SkinId)
    {
        CurrentWatchingSkinId = SkinId;
        skinAdEvent += eventToAttach;
    }

    public void AttachEvent(AdEvent eventToAttach)
    {
        adEvent += eventToAttach;
    }


    //Detach an event from callbacks or the SkinAdEvent event
    public void DetachSkinEvent(SkinAdEvent eventToDetach)
    {
        skinAdEvent -= eventToDetach;
    }

    //Detach an event from callbacks or the AdEvent event
    public void DetachEvent(AdEvent eventToDetach)
    {
        adEvent -= eventToDetach;
    }

    //Detach an event from callbacks or the LoadingEvent event
    public void DetachLoadingEvent(LoadingEvent eventToDetach)
    {
        // Removing a handler that was never attached leaves the event unchanged.
        if (loadingEvent != null)
            loadingEvent -=    eventToDetach;        
    }

    //Show a skin ad event 
    public bool ShowSkinEventedAd(SkinAdEvent eventToAttach, int skinId)
    {
        // Listeners are attached only when the ad can be shown. On false the caller's callback
        // never runs, and a new load is started instead.
        if (rewardBasedVideo.IsLoaded())
        {
            Debug.Log("Ad is loaded, showing ad");
            AttachSkinEvent(eventToAttach, skinId);
            rewardBasedVideo.Show();
            return true;
        }
        else {
            Debug.Log("Ad is not loaded not showing ad");
            RequestRewardedVideo();
            return false;
        }
    }

    //Show an ad event 
    public bool ShowEventedAd(AdEvent eventToAttach)
    {
        // eventToAttach must be non-null here, because its method name is read for the log before
        // the callback is attached.
        if (rewardBasedVideo.IsLoaded())
        {
            Debug.Log("Ad is loaded, showing ad, callback func : " + eventToAttach.Method.Name);
            AttachEvent(eventToAttach);
            // On platforms other than Android and iOS no ad is shown, and the reward handler is
            // called directly with an empty Reward. Callers therefore get true, and the game is
            // saved, right away.
            if (Application.platform == RuntimePlatform.Android
                || Application.platform == RuntimePlatform.IPhonePlayer)
                rewardBasedVideo.Show();
            else
            {
                HandleRewardBasedVideoRewarded(this, new Reward());
            }
            return true;
        }
        else {
            Debug.Log("Ad is not loaded not showing ad");
            RequestRewardedVideo();
            return false;
        }
    }

    //Show an interstitial
    public void ShowInterstitial()
    {
        // A missing or unloaded interstitial starts a request instead, so a second call after
        // loading finishes will show it.
        if (interstitial != null && interstitial.IsLoaded())
        {
            Debug.Log("Ad is loaded, showing interstitial");
            interstitial.Show();
        }
        else
        {
            Debug.Log("Ad is not loaded, not showing Interstitial");
            RequestInterstitial();                
        }
    }


 

    void HandleInterstitialClosed(object sender, EventArgs args)
    {
        if (interstitial != null)
        {
            // The handlers are removed from the closed instance before RequestInterstitial can
            // replace it, so the old object no longer calls back.
            interstitial.OnAdClosed -= HandleInterstitialClosed;
            interstitial.OnAdLoaded -= HandleInterstitialLoaded;            
        }
        // GetInvocationList returns a copy of the subscriber array. Only the first loading
        // subscriber is removed, and the loop only logs.
        if (loadingEvent != null && loadingEvent.GetInvocationList().Length > 0)
        {
            var delegates = loadingEvent.GetInvocationList();
            if (delegates != null)
            {
                Debug.Log(delegates);
                Debug.Log(delegates.Length);
                for (int i = 0; i < delegates.Length; i++)
                {
                    if (delegates[i] != null)
                    {
                        Debug.Log(delegates[i]);
                    }
                    else
                    {
                        Debug.Log("delegates[i] is null");
                    }
                }
            }
            loadingEvent -= (LoadingEvent)delegates[0];            
        }
    }


    void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        if (loadingEvent != null)
        {
            Debug.Log("Loaded video with callbacks");
            // Every loading subscriber receives true, including callbacks that were attached for a
            // rewarded video request.
            loadingEvent(true);
        }
        else {
            Debug.Log("Loaded video without callbacks");
        }
    }

    //Called when requested an ad and is loaded
    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        if (loadingEvent != null)
        {
            Debug.Log("Loaded video with callbacks");
            loadingEvent(true);
        }
        MonoBehaviour.print("HandleRewardBasedVideoLoaded event received");
    }

    //Called when requested an ad , but failed to load
    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // A failed load sends false to pending ad listeners and loading listeners but does not
        // detach them, so they can fire again on a later event.
        MonoBehaviour.print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
        if (adEvent != null)
            adEvent(false);
        if (loadingEvent != null)
            loadingEvent(false);
    }

    //Called when an ad is opened
    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoOpened event received");
    }

    //Called when a requested ad is starting to show
    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoStarted event received");
        // Setting timeScale to 0 freezes time-based gameplay while the video plays.
        // HandleRewardBasedVideoClosed sets it back to 1.
        Time.timeScale = 0;
    }

    //Called when the ad is closed, detaches pending skin callbacks and notifies ad listeners with false
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // A new load starts right away so that the next Show call can succeed.
        if (!rewardBasedVideo.IsLoaded())
            RequestRewardedVideo();
        MonoBehaviour.print("HandleRewardBasedVideoClosed event received");
        // Skin listeners are removed without being invoked, so closing an ad that gave no reward
        // never unlocks the skin.
        if (skinAdEvent != null)
        {
            var delegates = skinAdEvent.GetInvocationList();
            if (delegates != null)
            {
                Debug.Log(delegates);
                Debug.Log(delegates.Length);
                for (int i = 0; i < delegates.Length; i++)
                {
                    if (delegates[i] != null)
                    {
                        Debug.Log(delegates[i]);
                        skinAdEvent -= (SkinAdEvent)delegates[i];                        
                    }
                    else
                    {
                        Debug.Log("delegates[i] is null");
                    }
                }
            }

        }

        if (adEvent != null)
        {
            // Listeners still attached here get false. If the rewarded handler ran first, it has
            // already detached them, so they are not told false after true.
            adEvent(false);
            // The event is checked again because a listener may have detached itself during the
            // invocation, leaving the event null.
            if (adEvent != null)
            {
                var delegates = adEvent.GetInvocationList();
                if (delegates != null)
                {
                    Debug.Log(delegates);
                    Debug.Log(delegates.Length);
                    for (int i = 0; i < delegates.Length; i++)
                    {
                        if (delegates[i] != null)
                        {
                            Debug.Log(delegates[i]);
                            adEvent -= (AdEvent)delegates[i];                            
                        }
                        else
                        {
                            Debug.Log("delegates[i] is null");
                        }
                    }
                }

            }

        }        
        Time.timeScale = 1;
    }

    //Called when the reward is granted, notifies and detaches skin and ad listeners, then saves the game
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Type and amount are only logged. Listeners get no reward value, just the stored skin id
        // or true.
        string type = args.Type;
        double amount = args.Amount;        
        if (skinAdEvent != null)
        {
            // Every skin listener receives the one stored CurrentWatchingSkinId. Iterating a copy
            // of the invocation list then detaches each one, so a reward is delivered once per
            // Show call.
            skinAdEvent(CurrentWatchingSkinId);
            if (skinAdEvent != null)
            {
                var delegates = skinAdEvent.GetInvocationList();
                if (delegates != null)
                {
                    Debug.Log(delegates);
                    Debug.Log(delegates.Length);
                    for (int i = 0; i < delegates.Length; i++)
                    {
                        if (delegates[i] != null)
                        {
                            Debug.Log(delegates[i]);
                            skinAdEvent -= (SkinAdEvent)delegates[i];                        
                        }
                        else
                        {
                            Debug.Log("delegates[i] is null");
                        }
                    }
                }
            }

        }
        if (adEvent != null)
        {
            adEvent(true);
            if (adEvent != null)
            {
                var delegates = adEvent.GetInvocationList();
                if (delegates != null)
                {
                    Debug.Log(delegates);
                    Debug.Log(delegates.Length);
                    for (int i = 0; i < delegates.Length; i++)
                    {
                        if (delegates[i] != null)
                        {
                            Debug.Log(delegates[i]);
                            adEvent -= (AdEvent)delegates[i];                            
                        }
                        else
                        {
                            Debug.Log("delegates[i] is null");
                        }
                    }
                }

            }

        }
        MonoBehaviour.print(
            "HandleRewardBasedVideoRewarded event received for "
            + amount.ToString() + " " + type);
        // Saving after the listeners have run keeps whatever they unlocked, and this also happens
        // on the direct desktop path.
        GameManager.Instance.SaveGame();
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLeftApplication event received");
    }
}
