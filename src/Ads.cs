/*
 * Wraps the Google Mobile Ads plugin in one long-lived component that loads and shows a rewarded
 * video, two interstitials and a bottom banner. Start picks the ad unit IDs, initializes the SDK
 * and then, with delays, creates each ad object and sends its first load request. Each Show method
 * needs its ad object to exist already: the rewarded and interstitial ones exist only after their
 * delayed initializers run, and the banner only after InitializeBanner. Closing an ad triggers a
 * new request, and finishing a rewarded video also calls into the active scene's menu or level
 * manager.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Ads : MonoBehaviour
{
    /// <summary>
    /// Set by Awake to the first Ads component, so other scripts can reach it as Ads.instance.
    /// </summary>
    public static Ads instance;

    /// <summary>
    /// Public so they can be set in the Inspector; Start overwrites some or all of them depending
    /// on ifTestAds.
    /// </summary>
    public string _App_ID;
    public string _Banner_ID;
    public string _Interstitial_SE_ID;
    public string _Interstitial_GP_ID;
    public string _Rewareded_ID;

    /// <summary>
    /// These ad objects are null until the delayed initializers scheduled in Start have run.
    /// </summary>
    private InterstitialAd _SE_Interstitial;
    private InterstitialAd _GP_Interstitial;
    private RewardBasedVideoAd _Rewarded_Ad;
    private BannerView bannerView;
    public bool ifTestAds;

    private void Awake()
    {        
        // A later copy, for example one in a reloaded scene, destroys its own GameObject, so the
        // first instance stays the one other scripts reach.
        if (instance!=null && instance!=this)
        {
            Destroy(this.gameObject);           
        }
        else
        {
            instance = this;            
        }

        DontDestroyOnLoad(gameObject);               
    }

    // Use this for initialization
    void Start()
    {

        // With ifTestAds, every ID is replaced, and the SE and GP interstitials share one unit ID.
        if (ifTestAds)
        {
            _App_ID = "ca-app-pub-3940256099942544~3347511713";
            _Banner_ID = "ca-app-pub-3940256099942544/6300978111";
            _Interstitial_SE_ID = "ca-app-pub-3940256099942544/1033173712";
            _Interstitial_GP_ID = "ca-app-pub-3940256099942544/1033173712";
            _Rewareded_ID = "ca-app-pub-3940256099942544/5224354917";

        }
        else
        {
            // Only three IDs are assigned here, so the banner and SE interstitial keep whatever
            // values were set in the Inspector.
            _App_ID = "YOUR_ADMOB_APP_ID";
            _Rewareded_ID = "YOUR_REWARDED_AD_UNIT_ID";
            _Interstitial_GP_ID = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        }

        // The SDK is initialized first; the rewarded setup follows 0.5 s later and both
        // interstitials 1 s later, so no ad object exists during those delays.
        MobileAds.Initialize(_App_ID);
        Invoke("Initialize_Rewarded",0.5f);
        Invoke("Initialize_GP_Interstitial", 1.0f);
        Invoke("Initialize_SE_Interstitial", 1.0f);
    }

    /// <summary>
    /// Takes the shared rewarded video object, subscribes every handler below to its events and
    /// then requests the first video.
    /// </summary>
    private void Initialize_Rewarded()
    {
        _Rewarded_Ad = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        _Rewarded_Ad.OnAdLoaded += HandleRewardBasedVideoLoaded;
        // Called when an ad request failed to load.
        _Rewarded_Ad.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        // Called when an ad is shown.
        _Rewarded_Ad.OnAdOpening += HandleRewardBasedVideoOpened;
        // Called when the ad starts to play.
        _Rewarded_Ad.OnAdStarted += HandleRewardBasedVideoStarted;
        // Called when the user should be rewarded for watching a video.
        _Rewarded_Ad.OnAdRewarded += HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        _Rewarded_Ad.OnAdClosed += HandleRewardBasedVideoClosed;
        // Called when the video has played to the end.
        _Rewarded_Ad.OnAdCompleted += HandleRewardBasedVideoComplete;
        // Called when the ad click caused the user to leave the application.
        _Rewarded_Ad.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

        RewardedAdRequest();
    }

    private void Initialize_SE_Interstitial()
    {
        // The interstitial object is bound to one unit ID here; later requests only pass the
        // AdRequest.
        _SE_Interstitial = new InterstitialAd(_Interstitial_SE_ID);
        _SE_Interstitial.OnAdClosed += HandleOn_SE_InterstitialClosed;
        Request_Interstitial_SE();
    }

    private void Initialize_GP_Interstitial()
    {
        _GP_Interstitial = new InterstitialAd(_Interstitial_GP_ID);
        _GP_Interstitial.OnAdClosed += HandleOn_GP_InterstitialClosed;
        Request_Interstitial_GP();
    }

    /// <summary>
    /// Builds a different request for test and live modes and loads it into the shared rewarded
    /// object; the closed and completed handlers call this again so a new video is loading after
    /// each one is shown.
    /// </summary>
    public void RewardedAdRequest()
    {
        if (ifTestAds)
        {
            AdRequest request = new AdRequest.Builder()
                    .AddTestDevice("SIMULATOR")
                    .AddTestDevice("0123456789ABCDEF0123456789ABCDEF")
                    .AddKeyword("game")
                    .SetGender(Gender.Male)
                    .SetBirthday(new System.DateTime(1985, 1, 1))
                    .TagForChildDirectedTreatment(false)
                    .AddExtra("color_bg", "9B30FF")
                    .Build();
            _Rewarded_Ad.LoadAd(request, _Rewareded_ID);
        }
        else
        {
            AdRequest request = new AdRequest.Builder()
                .AddTestDevice("YOUR_TEST_DEVICE_ID_1") // My Device
                .AddTestDevice("YOUR_TEST_DEVICE_ID_2") // HTC1
                .AddTestDevice("YOUR_TEST_DEVICE_ID_3") // DRX Pad Device
                .Build();
            // Load the RewardBasedVideo with our requests.            
            _Rewarded_Ad.LoadAd(request, _Rewareded_ID);
        }

    }

    /// <summary>
    /// Reports whether a rewarded video is ready to show. It calls into _Rewarded_Ad, so it needs
    /// Initialize_Rewarded to have run 0.5 s after Start; until then the field is null.
    /// </summary>
    public bool CheckRewardedVideoAvailability()
    {
        if (_Rewarded_Ad.IsLoaded())
        {
            return true;
        }
        return false;
    }

    public void Show_Rewarded_Video()
    {
        _Rewarded_Ad.Show();
    }

    /// <summary>
    /// Destroys any banner made by an earlier call before making a new one, so repeated calls keep
    /// a single banner at the bottom of the screen.
    /// </summary>
    public void InitializeBanner()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
        bannerView = new BannerView(_Banner_ID, AdSize.SmartBanner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();

        // Load the banner with the request.
        bannerView.LoadAd(request);
    }

    #region SIMPLE_INTERSTITIAL
    /// <summary>
    /// Sends a plain request with no extras; the closed handler calls this again so the SE
    /// interstitial reloads after each showing.
    /// </summary>
    public void Request_Interstitial_SE()
    {
        AdRequest request = new AdRequest.Builder().Build();
        _SE_Interstitial.LoadAd(request);
    }

    public void ShowInterstitial_SE()
    {
        Debug.Log("in the show simple");
        // If no ad is loaded yet, nothing is shown and the call only logs a message.
        if (_SE_Interstitial.IsLoaded())
        {
            Debug.Log("Loaded simple");
            _SE_Interstitial.Show();
        }
        else
        {
            Debug.Log("Didnt load yet simple");
        }
    }
    #endregion

    #region GAME_POINT_ADS

    /// <summary>
    /// Unlike the SE request, this one names test devices in both modes.
    /// </summary>
    public void Request_Interstitial_GP()
    {
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice("YOUR_TEST_DEVICE_ID_1") // My Device
            .AddTestDevice("YOUR_TEST_DEVICE_ID_2") // HTC1
            .AddTestDevice("YOUR_TEST_DEVICE_ID_3") // DRX Pad Device
            .Build();
        _GP_Interstitial.LoadAd(request);
    }

    public void ShowInterstitial_GP()
    {
        Debug.Log("in the show video");
        if (_GP_Interstitial.IsLoaded())
        {
            Debug.Log("Loaded video");
            _GP_Interstitial.Show();
        }
        else
        {
            Debug.Log("Didnt load yet video");
        }
    }

    #endregion

    /// <summary>
    /// Both methods need bannerView, which InitializeBanner creates; before that first call it is
    /// null.
    /// </summary>
    public void ShowBanner()
    {
        bannerView.Show();
    }

    public void HideBanner()
    {
        bannerView.Hide();
    }

    /// <summary>
    /// Reloads the SE interstitial once it is dismissed, so the next ShowInterstitial_SE can find a
    /// loaded ad.
    /// </summary>
    public void HandleOn_SE_InterstitialClosed(object sender, System.EventArgs args)
    {
        print("HandleOn_SE_InterstitialClosed event received");
        Request_Interstitial_SE();
    }

    public void HandleOn_GP_InterstitialClosed(object sender, System.EventArgs args)
    {
        print("HandleOn_GP_InterstitialClosed event received");
        Request_Interstitial_GP();
    }

    #region RewardedVideoAds

    public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        print(
             "HandleRewardBasedVideoFailedToLoad event received with message: "
                                 + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
        print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
        
        print("HandleRewardBasedVideoStarted event received");
    }

    /// <summary>
    /// Closing a rewarded video starts a new load, whether or not the video was completed.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        print("HandleRewardBasedVideoClosed event received");
        RewardedAdRequest();
    }

    /// <summary>
    /// Finishing the video starts a new load and then gives the in-game effect. The scene named
    /// Main resets the menu's level buttons through SIMainMenu; any other scene resets the undo
    /// count through SILevelManager. Both need that component on the main camera.
    /// </summary>
    public void HandleRewardBasedVideoComplete(object sender, System.EventArgs args)
    {
        print("HandleRewardBasedVideoComplete event received");
        Debug.Log("Rewarded Video Complete Called");
        RewardedAdRequest();

        if (SceneManager.GetActiveScene().name.Equals("Main"))
        {
            Camera.main.GetComponent<SIMainMenu>().InitializeLevelButton();
            
        }
        else
        {
            Camera.main.GetComponent<SILevelManager>().ResetUndoCount();            
        }
    }

    /// <summary>
    /// Only logs the reward type and amount; the game-side effect comes from
    /// HandleRewardBasedVideoComplete.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }
    #endregion
}
