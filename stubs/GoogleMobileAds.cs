// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): rewarded video and interstitial ads that load on the next frame; a video plays over the game until the next frame.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("MobileAds initialized: " + appId);
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class RewardBasedVideoAd
    {
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public static RewardBasedVideoAd Instance
        {
            get { return AdRunner.Get().RewardedVideo; }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            // Always loads on the next frame and ignores the ad unit. The SDK can raise
            // OnAdFailedToLoad, which this stub never does.
            AdRunner.Get().NextFrame(() =>
            {
                loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Rewarded video ad plays");
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
            // The video plays over the game and ends on the next frame, as the SDK's callbacks come after Show returns.
            AdRunner.Get().NextFrame(() =>
            {
                // A fixed reward of 1 "coins"; the SDK pays the reward set up for the ad unit.
                if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "coins", Amount = 1 });
                if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            });
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;
        bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            AdRunner.Get().NextFrame(() =>
            {
                if (destroyed) return;
                loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Interstitial ad plays: " + adUnitId);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
        }
    }

    // Hidden object of the running engine that holds the rewarded video and runs the loads.
    class AdRunner : MonoBehaviour
    {
        public readonly RewardBasedVideoAd RewardedVideo = new RewardBasedVideoAd();

        public static AdRunner Get()
        {
            return EngineHost.Service<AdRunner>("Ads");
        }

        public void NextFrame(Action action)
        {
            StartCoroutine(After(action));
        }

        IEnumerator After(Action action)
        {
            yield return null;
            action();
        }
    }
}
