// Stand-in for the Google Mobile Ads SDK, not the SDK itself: no network and no ad server. A load
// succeeds at once (one without an ad unit id fails), and a shown ad plays through at once, saying
// so on standard output; only the members that Ads.cs calls.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public enum Gender
    {
        Unknown,
        Male,
        Female
    }

    public class AdRequest
    {
        // Targeting is the ad server's business; there is none to send it to.
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public Builder AddKeyword(string keyword) => this;
            public Builder SetGender(Gender gender) => this;
            public Builder SetBirthday(DateTime birthday) => this;
            public Builder TagForChildDirectedTreatment(bool tag) => this;
            public Builder AddExtra(string key, string value) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class BannerView
    {
        string mAdUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            mAdUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("ad: banner " + mAdUnitId + " loaded");
        }

        public void Show()
        {
            Console.WriteLine("ad: banner " + mAdUnitId + " shown");
        }

        public void Hide()
        {
            Console.WriteLine("ad: banner " + mAdUnitId + " hidden");
        }

        public void Destroy()
        {
            Console.WriteLine("ad: banner " + mAdUnitId + " destroyed");
        }
    }

    // What the stand-in's full-screen ads share: loaded from a load until the next show.
    public abstract class FullScreenAd
    {
        protected string mAdUnitId;
        protected bool mLoaded;

        public bool IsLoaded()
        {
            return mLoaded;
        }

        // Plays a loaded ad through at once; one that isn't loaded is not played.
        protected bool Play(string kind)
        {
            if (!mLoaded)
                return false;
            mLoaded = false;
            Console.WriteLine("ad: " + kind + " " + mAdUnitId + " shown");
            return true;
        }
    }

    public class InterstitialAd : FullScreenAd
    {
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            mAdUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            mLoaded = !string.IsNullOrEmpty(mAdUnitId);
        }

        public void Show()
        {
            if (Play("interstitial"))
                OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd : FullScreenAd
    {
        internal static RewardBasedVideoAd sInstance;
        public static RewardBasedVideoAd Instance => sInstance ??= new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdCompleted;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            mAdUnitId = adUnitId;
            mLoaded = !string.IsNullOrEmpty(adUnitId);
            if (mLoaded)
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "no ad unit id" });
        }

        public void Show()
        {
            if (!Play("rewarded video"))
                return;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdCompleted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
