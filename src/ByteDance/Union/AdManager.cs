/*
 * Keeps one persistent object that preloads banner, interstitial and rewarded-video ads through
 * the ad SDK and shows them on request. Each frame, Update checks three pairs of static
 * loading/loaded flags and starts a load for any slot that is neither loading nor loaded. The SDK
 * listener classes flip those flags as loads succeed or fail, and as ads render-fail, close or pay
 * out. Show methods clear the loaded flag before showing, so the next Update queues a reload. A
 * request made before a slot is ready sets a pending flag, which the load callback consumes by
 * showing the ad at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using ByteDance.Union;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; Update reassigns it whenever it is null.
    /// </summary>
    public static AdManager Instance;

    public bool forreward = false;
    public bool IsPortrait = false;
    public bool IsMenuLoaded=false;
    public enum ChannelName
    {
        Fridaybox,
        TapGamesFever,
        Petmaster
    }
    public bool Hint = false;

    /// <summary>
    /// Static so the nested listener classes can change them without going through an instance.
    /// isLoaded/isLoading cover the rewarded video, the Cp pair the interstitial and the Ban pair
    /// the banner; Update reloads a slot only while both of its flags are false.
    /// </summary>
    private static bool isLoaded = false;
    private static bool isLoading = false;

    private static bool isLoadedCp = false;
    private static bool isLoadingCp = false;

    private static bool isLoadedBan = false;
    private static bool isLoadingBan = false;

    private static bool isLoadedSpl = false;
    private static bool isLoadingSpl = false;

    /// <summary>
    /// Pending show requests: set when a show is asked for before the ad has loaded, then cleared
    /// and acted on by the matching load callback.
    /// </summary>
    private static bool isClicked = false;
    private static bool isClickedBanner = false;
    public delegate void RewardedAdResult(bool isWatched);
    public static event RewardedAdResult AdResult;
    /// <summary>
    /// Fetched by SendBannerVideo and SendBannerAd; only a response body of exactly "1" leads to
    /// any ad being shown.
    /// </summary>
    public static string bgurl = "http://203.0.113.10:8080/ads/switch.php";
    /// <summary>
    /// Its response body is parsed as the next countdown length, in seconds.
    /// </summary>
    public static string timeurl = "http://203.0.113.10:8080/ads/timer.php";
    /// <summary>
    /// Seconds left before OkOpen opens; it counts down with Time.deltaTime, which is scaled, so
    /// while movement keeps Time.timeScale at 15 it runs fifteen times faster than real time.
    /// </summary>
    public float timer = 20f;
    public int count;
    private AdNative adNative;
    private RewardVideoAd rewardAd;

    private FullScreenVideoAd fullScreenVideoAd;
    private NativeAd bannerAd;
    private NativeAd intersititialAd;
    private SplashAd splashAd;
    private AndroidJavaObject mBannerAd;
    private AndroidJavaObject mIntersititialAd;
    private AndroidJavaObject activity;
    private AndroidJavaObject mNativeAdManager;
    /// <summary>
    /// Zero turns off every load, the countdown and every show request; any other value turns them
    /// on.
    /// </summary>
    public int PackageType1 = 3;

    //native express ad
    private ExpressAd mExpressFeedad;
    private ExpressAd mExpressBannerAd;
    private ExpressAd mExpressInterstitialAd;
    /// <summary>
    /// Gate for ShowBannerVideoBtAd: opened when the countdown reaches zero and closed again by
    /// that method, which lets the countdown resume from the newly fetched timer value.
    /// </summary>
    public bool OkOpen = false;
    /// <summary>
    /// Creates the SDK ad factory on first use, so the Load methods work even when Update runs
    /// before Start.
    /// </summary>
    private AdNative AdNative
    {
        get
        {
            if (adNative == null)
            {
                adNative = SDK.CreateAdNative();
            }
            return adNative;
        }
    }

    public static string bannerId = "YOUR_BANNER_CODE_ID";
    public static string chaPingId = "YOUR_INTERSTITIAL_CODE_ID";
    public static string videoId = "YOUR_REWARD_VIDEO_CODE_ID";



    // Use this for initialization
    void Awake()
    {
        // A second AdManager arriving with a later scene destroys its own object, so the first one
        // is the only one that lives across scene loads.
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
        if (adNative == null)
        {
            adNative = SDK.CreateAdNative();
        }
    }

    void Update()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        if (adNative == null)
        {
            adNative = SDK.CreateAdNative();
        }

        // The loading flag is set before each load call so that later frames do not start a second
        // load of the same slot while the SDK works.
        if (PackageType1 != 0)
        {
            if (!isLoading && !isLoaded)
            {
                isLoading = true;
                LoadExpressRewardAd();
            }

            if (!isLoadingCp && !isLoadedCp)
            {
                isLoadingCp = true;
                LoadExpressInterstitialAd();
            }

            if (!isLoadingBan && !isLoadedBan)
            {
                isLoadingBan = true;
                LoadExpressBannerAd();
            }
            if (!OkOpen)
            {
                timer -= Time.deltaTime;
            }
            // Once the countdown reaches zero the gate opens and a new length is fetched. For
            // example, a reply of 45 is stored in timer but counts down only after
            // ShowBannerVideoBtAd closes the gate.
            if (timer <= 0 && !OkOpen)
            {
                OkOpen = true;
                Instance.SendTimerA();
            }
        }
    }
    /// <summary>
    /// Waits for the request to finish, then stores its body as the next countdown. A body of
    /// "12.5" gives 12.5 seconds; an error or a body like "abc" gives 20.
    /// </summary>
    IEnumerator SendTimer(string _url)
    {
        WWW getData = new WWW(_url);
        yield return getData;
        if (getData.error != null)
        {
            Debug.Log(getData.error);
            timer = 20f;
        }
        else
        {
            // TryParse writes 0 into timer when it fails, so the reset to 20 is what stops the
            // gate from reopening on the very next frame.
            if (!float.TryParse(getData.text, out timer)) {
                timer = 20f;
            }
            
            Debug.Log(getData.text);
        }
    }
    public void SendTimerA()
    {
        StartCoroutine(SendTimer(timeurl));
    }
    /// <summary>
    /// Shows the loaded video, or records a pending request that OnRewardVideoAdLoad or
    /// OnRewardVideoCached fulfils once the load finishes.
    /// </summary>
    public void WatchRewardedVideoAd()
    {
        if (isLoaded && PackageType1 != 0)
        {
            ShowExpressRewardAd();
        }
        else
        {
            if (PackageType1 != 0)
            {
                isClicked = true;
            }
        }
    }
    /// <summary>
    /// No pending request is recorded here, so an interstitial asked for before it has loaded is
    /// skipped.
    /// </summary>
    public void ShowNormalAd()
    {
        if (isLoadedCp && PackageType1 != 0)
        {
            ShowExpressInterstitialAd();
        }
    }

    /// <summary>
    /// Same pattern as WatchRewardedVideoAd: the banner is shown now, or by ExpressAdListener as
    /// soon as it loads.
    /// </summary>
    public void ShowBannerAd()
    {
        if (isLoadedBan && PackageType1 != 0)
        {
            ShowExpressBannerAd();
        }
        else
        {
            if (PackageType1 != 0)
            {
                isClickedBanner = true;
            }
        }
    }

    /// <summary>
    /// Any body other than exactly "1", including "1" followed by a newline, shows nothing.
    /// </summary>
    IEnumerator SendBannerVideo(string _url)
    {
        WWW getData = new WWW(_url);
        yield return getData;
        if (getData.error != null)
        {
            Debug.Log(getData.error);
        }
        else
        {
            if (getData.text == "1")
            {
                ShowBannerAd();
                WatchRewardedVideoAd();
            }
            Debug.Log(getData.text);
        }
    }

    /// <summary>
    /// Banner-only version of SendBannerVideo, with the same exact-match rule.
    /// </summary>
    IEnumerator SendBannerAd(string _url)
    {
        WWW getData = new WWW(_url);
        yield return getData;
        if (getData.error != null)
        {
            Debug.Log(getData.error);
        }
        else
        {
            if (getData.text == "1")
            {
                ShowBannerAd();
         }
            Debug.Log(getData.text);
        }
    }
    /// <summary>
    /// Closing the gate right after starting the request means repeated calls before the next
    /// countdown expires start nothing.
    /// </summary>
    public void ShowBannerVideoBtAd()
    {
        if (OkOpen)
        {
            StartCoroutine(SendBannerVideo(bgurl));
            OkOpen = false;
        }
    }

    /// <summary>
    /// Not gated by OkOpen, so each call starts its own request.
    /// </summary>
    public void ShowBannerBtAd()
    {
        StartCoroutine(SendBannerAd(bgurl));
    }
    /// <summary>
    /// The listener's type value 1 routes the load result to the banner flags.
    /// </summary>
    public void LoadExpressBannerAd()
    {
        AdSlot adSlot = new AdSlot.Builder()
        .SetCodeId(bannerId)
        .SetExpressViewAcceptedSize(600, 45)//根据广告平台配置的尺寸传值 宽度Dp
        .SetSupportDeepLink(true)
        .SetImageAcceptedSize(1080, 1920)
        .SetAdCount(1)
        .SetOrientation(AdOrientation.Horizontal)
        .Build();

        AdNative.LoadExpressBannerAd(adSlot, new ExpressAdListener(this, 1));
    }

    public void LoadExpressInterstitialAd()
    {
        AdSlot adSlot = new AdSlot.Builder()
        .SetCodeId(chaPingId)
        .SetExpressViewAcceptedSize(300, 200)//根据广告平台配置的尺寸传值
        .SetSupportDeepLink(true)
        .SetAdCount(1)
        .SetImageAcceptedSize(1080, 1920)
        .Build();

        // Type 2 routes the result to the interstitial flags.
        AdNative.LoadExpressInterstitialAd(adSlot, new ExpressAdListener(this, 2));
    }

    public void LoadExpressRewardAd()
    {
        // The integer form of Random.Range excludes the upper bound, so the user ID suffix runs
        // from 1 to 9999.
        int num = Random.Range(1, 10000);
        AdSlot adSlot = new AdSlot.Builder()
        .SetCodeId(videoId)
        .SetSupportDeepLink(true)
        .SetImageAcceptedSize(1080, 1920)
        .SetRewardName("金币") // 奖励的名称
        .SetRewardAmount(50)//奖励的数量
        .SetUserID("YOUR_USER_ID_PREFIX" + num)
        .SetMediaExtra("media_extra")//附加参数
        .SetOrientation(AdOrientation.Horizontal)//视频播放方向
        .Build();

        AdNative.LoadRewardVideoAd(adSlot, new RewardVideoAdListener(this));
    }

    /// <summary>
    /// On error both flags are cleared so the next Update retries. On load the ad is stored and
    /// marked ready, and it is shown at once if a request is pending.
    /// </summary>
    private class RewardVideoAdListener : IRewardVideoAdListener
    {
        AdManager csj;
        public RewardVideoAdListener(AdManager csj)
        {
            this.csj = csj;
        }

        public void OnError(int code, string message)
        {
            isLoaded = false;
            isLoading = false;
        }

        public void OnRewardVideoAdLoad(RewardVideoAd ad)
        {
            ad.SetRewardAdInteractionListener(new RewardAdInteractionListener(csj));//设置交互监法听回调
            ad.SetDownloadListener(new AppDownloadListener(csj));

            csj.rewardAd = ad;
            isLoaded = true;
            isLoading = false;
            if (isClicked)
            {
                isClicked = false;
                csj.rewardAd.ShowRewardVideoAd();
            }
        }

        public void OnExpressRewardVideoAdLoad(ExpressRewardVideoAd ad)//新版模版渲染广告使用 
        {

        }

        /// <summary>
        /// Repeats the ready bookkeeping for the stored ad and attaches fresh listeners. If
        /// OnRewardVideoAdLoad has already shown the ad, isClicked is false by now and the ad is
        /// not shown a second time.
        /// </summary>
        public void OnRewardVideoCached()
        {
            var r = csj.rewardAd;
            if (r != null)
            {
                r.SetRewardAdInteractionListener(new RewardAdInteractionListener(csj));//设置交互监法听回调
                r.SetDownloadListener(new AppDownloadListener(csj));
                isLoaded = true;
                isLoading = false;
                if (isClicked)
                {
                    isClicked = false;
                    csj.rewardAd.ShowRewardVideoAd();
                }
            }
        }

    }
    class RewardAdInteractionListener : IRewardAdInteractionListener
    {
        private AdManager csj;
        public RewardAdInteractionListener(AdManager csj)
        {
            this.csj = csj;
        }
        public void OnAdShow()
        {
        }

        public void OnAdVideoBarClick()
        {
        }

        public void OnAdClose()
        {
        }

        public void OnVideoComplete()
        {
        }

        /// <summary>
        /// isLoading is already false here, so clearing isLoaded is enough for Update to start a
        /// fresh load.
        /// </summary>
        public void OnVideoError()
        {
            isLoaded = false;
        }

        /// <summary>
        /// A verified reward marks the video as used, so the next Update loads another.
        /// </summary>
        public void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName)
        {
            isLoaded = false;
        }
    }

    /// <summary>
    /// type picks which flag pair a result updates: 1 for the banner, 2 for the interstitial; any
    /// other value changes nothing.
    /// </summary>
    private class ExpressAdListener : IExpressAdListener
    {
        AdManager csj;
        int type;
        public ExpressAdListener(AdManager csj, int type)
        {
            this.csj = csj;
            this.type = type;
        }

        public void OnError(int code, string message)
        {
            switch (type)
            {
                case 1:
                    isLoadedBan = false;
                    isLoadingBan = false;
                    break;
                case 2:
                    isLoadedCp = false;
                    isLoadingCp = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the first ad in the list is kept. An empty list leaves isLoading true, so Update
        /// does not start another load for that slot.
        /// </summary>
        public void OnExpressAdLoad(List<ExpressAd> ads)
        {
            var adsEnumerator = ads.GetEnumerator();
            if (adsEnumerator.MoveNext())
            {
                switch (type)
                {
                    case 1:

                    csj.mExpressBannerAd = adsEnumerator.Current;
                    isLoadedBan = true;
                    isLoadingBan = false;
                  
                    // A banner requested while it was loading is shown now; the interstitial case
                    // has no pending request to serve.
                    if (isClickedBanner)
                    {
                        
                        isClickedBanner = false;
                        csj.ShowExpressBannerAd();
                    }
                        break;
                    case 2:
                        csj.mExpressInterstitialAd = adsEnumerator.Current;
                        isLoadedCp = true;
                        isLoadingCp = false;
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Render errors and closes clear both the banner and the interstitial loaded flags whatever
    /// type is, so either event makes Update reload every slot that is not already loading.
    /// </summary>
    private class ExpressAdInteractionListener : IExpressAdInteractionListener
    {
        AdManager csj;
        int type;
        public ExpressAdInteractionListener(AdManager csj, int type)
        {
            this.csj = csj;
            this.type = type;
        }

        public void OnAdClicked(ExpressAd ad)
        {
        }

        public void OnAdShow(ExpressAd ad)
        {
        }

        public void OnAdViewRenderError(ExpressAd ad, int code, string message)
        {
            isLoadedBan = false;
            isLoadedCp = false;
        }

        public void OnAdViewRenderSucc(ExpressAd ad, float width, float height)
        {
        }

        public void OnAdClose(ExpressAd ad)
        {
            isLoadedBan = false;
            isLoadedCp = false;
        }
    }

    private class ExpressAdDislikeCallback : IDislikeInteractionListener
    {
        AdManager csj;
        int type;
        public ExpressAdDislikeCallback(AdManager csj, int type)
        {
            this.csj = csj;
            this.type = type;
        }
        public void OnCancel()
        {
        }

        /// <summary>
        /// Only the banner (type 1) is destroyed and dropped; the next ShowExpressBannerAd finds it
        /// null and loads a new one instead of showing.
        /// </summary>
        public void OnSelected(int index, string reason)
        {
            switch (type)
            {
                case 1:
                    if (csj.mExpressBannerAd != null)
                    {
                        NativeAdManager.Instance().DestoryExpressAd(csj.mExpressBannerAd.handle);
                        csj.mExpressBannerAd = null;
                    }
                    break;
                default:
                    break;
            }
        }
    }

    //下载回调
    private class AppDownloadListener : IAppDownloadListener
    {
        /// <summary>
        /// Receives the SDK's download progress events; every handler is empty.
        /// </summary>
        AdManager csj;
        public AppDownloadListener(AdManager csj)
        {
            this.csj = csj;
        }

        public void OnIdle()
        {

        }

        public void OnDownloadActive(long totalBytes, long currBytes, string fileName, string appName)
        {

        }

        public void OnDownloadPaused(long totalBytes, long currBytes, string fileName, string appName)
        {

        }

        public void OnDownloadFailed(long totalBytes, long currBytes, string fileName, string appName)
        {

        }

        public void OnDownloadFinished(long totalBytes, string fileName, string appName)
        {
        }

        public void OnInstalled(string fileName, string appName)
        {
        }

    }

    /// <summary>
    /// Clears isLoaded first so the next Update queues a fresh load; the ad already held in
    /// rewardAd is the one shown here.
    /// </summary>
    public void ShowExpressRewardAd()
    {
        isLoaded = false;
        if (rewardAd == null)
        {
            LoadExpressRewardAd();
            return;
        }
        else
        {
            rewardAd.ShowRewardVideoAd();
        }
    }

    /// <summary>
    /// Shows the banner over the current Android activity. The type-1 listeners send close,
    /// render-error and dislike events back to the banner fields.
    /// </summary>
    public void ShowExpressBannerAd()
    {
        isLoadedBan = false;
            if (mExpressBannerAd == null)
            {
                LoadExpressBannerAd();
                return;
            }
            else
        {
            // The interval is in milliseconds: 30 * 1000 gives 30 seconds.
            mExpressBannerAd.SetSlideIntervalTime(30 * 1000);//设置轮播时间：30s
            ExpressAdInteractionListener interactionListener = new ExpressAdInteractionListener(this, 1);
            ExpressAdDislikeCallback dislikeInteractionListener = new ExpressAdDislikeCallback(this, 1);
            mExpressBannerAd.SetDownloadListener(new AppDownloadListener(this));
            NativeAdManager.Instance().ShowExpressBannerAd(GetActivity(), mExpressBannerAd.handle, interactionListener, dislikeInteractionListener);
        }
    }

    /// <summary>
    /// No dislike callback is passed here, so ExpressAdDislikeCallback only ever handles the
    /// banner.
    /// </summary>
    public void ShowExpressInterstitialAd()
    {
        isLoadedCp = false;
        if (mExpressInterstitialAd == null)
        {
            LoadExpressInterstitialAd();
            return;
        }
        else
        {
            ExpressAdInteractionListener interactionListener = new ExpressAdInteractionListener(this, 2);
            mExpressInterstitialAd.SetDownloadListener(new AppDownloadListener(this));
            NativeAdManager.Instance().ShowExpressInterstitialAd(GetActivity(), mExpressInterstitialAd.handle, interactionListener);
        }
    }

    /// <summary>
    /// Caches both the Unity activity and the Java-side manager on the first call; later calls
    /// return the cached manager without any JNI lookups.
    /// </summary>
    public AndroidJavaObject GetNativeAdManager()
    {
        if (mNativeAdManager != null)
        {
            return mNativeAdManager;
        }
        if (activity == null)
        {
            AndroidJavaClass playerJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            activity = playerJC.GetStatic<AndroidJavaObject>("currentActivity");
        }
        
        AndroidJavaClass managerJC = new AndroidJavaClass("com.bytedance.android.NativeAdManager");
        mNativeAdManager = managerJC.CallStatic<AndroidJavaObject>("getNativeAdManager");
        return mNativeAdManager;
    }

    /// <summary>
    /// Reads UnityPlayer.currentActivity once and keeps it; the Show methods pass it to the native
    /// manager.
    /// </summary>
    public AndroidJavaObject GetActivity()
    {
        if (activity == null)
        {
            AndroidJavaClass playerJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            activity = playerJC.GetStatic<AndroidJavaObject>("currentActivity");
        }
        return activity;
    }
}

namespace ByteDance.Union
{
    /// <summary>
    /// Wraps a Java dislike object. Each method forwards one call by its Java method name, so those
    /// names must match the Java side exactly.
    /// </summary>
    public sealed class AdDislike
    {

        private readonly AndroidJavaObject ad;

        internal AdDislike(AndroidJavaObject ad)
        {
            this.ad = ad;
        }
        /// <summary>
        /// 在用户选择广告标记为不喜欢的原因以后（点开X进一步选择），显示不喜欢弹出弹出框， 此方法是点击广告关闭按钮（X）时调用，需要在点击事件中调用此方法，注意不是点击关闭广告按钮。
        /// </summary>
        public void ShowDislikeDialog()
        {
            ad.Call("showDislikeDialog");
        }
        /// <summary>
        /// 设置不喜欢统一回调接口 ，用户选择不喜欢原因后，移除广告展示
        /// </summary>
        /// <param name="listener"></param>
        public void SetDislikeInteractionCallback(IDislikeInteractionListener listener)
        {
            // The C# listener is wrapped in a DislikeInteractionCallback, and that wrapper is what
            // the Java call receives.
            DislikeInteractionCallback callback = new DislikeInteractionCallback(listener);
            ad.Call("setDislikeInteractionCallback", callback);
        }
    }
}
