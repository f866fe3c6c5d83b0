/*
 * Checks the ad layer through the game's simulated world, which runs frames, captures everything
 * logged to the console and serves the ad switch and timer from a local listener. Each test starts
 * a fresh run with World.Start, drives frames or calls by text commands, and counts log lines such
 * as "ad loaded: " or "banner shown". Reply bodies passed to Start decide whether the switch
 * allows the banner and what the timer returns.
 */
using ByteDance.Union;
using UnityEngine;
using Xunit;

public class AdTests
{
    /// <summary>
    /// Log prefixes for one load of each ad unit, so World.Count can tell loads of one unit from
    /// the others.
    /// </summary>
    const string banner = "ad loaded: YOUR_BANNER_CODE_ID", interstitial = "ad loaded: YOUR_INTERSTITIAL_CODE_ID", reward = "ad loaded: YOUR_REWARD_VIDEO_CODE_ID";

    [Fact]
    public void TheThreeAdsArePreloadedAndLoadAgainAfterAShowUnlessPackageTypeIsZero()
    {
        // A switch body of "0" keeps the banner hidden, so only loads and the interstitial appear
        // in the log.
        World.Start(1, "0");
        // Start preloads the banner, interstitial and reward video, one load each.
        Assert.Equal(3, World.Count("ad loaded: "));
        AdManager.Instance.ShowNormalAd();
        // With PackageType1 at 0, three frames after the show still leave just the preload, so the
        // count stays at 1.
        AdManager.Instance.PackageType1 = 0;
        World.Line("wait 3");
        Assert.Equal(1, World.Count(interstitial));
        // Once it is non-zero, a single frame brings a second interstitial load.
        AdManager.Instance.PackageType1 = 3;
        World.Line("wait 1");
        Assert.Equal(2, World.Count(interstitial));
    }

    [Fact]
    public void TheSwitchShowsTheBannerOnlyForABodyOfExactlyOne()
    {
        // Both "0" and "1\n" leave the banner hidden, so the reply must be exactly "1", with no
        // trailing newline.
        foreach (string body in new[] { "0", "1\n" })
        {
            World.Start(1, body);
            // Waits for all three switch requests of this start before checking that none of them
            // showed the banner.
            Assert.True(World.Until(() => World.switchAsked == 3));
            World.Line("wait 3");
            Assert.Equal(0, World.Count("banner shown"));
        }
        World.Start(1, "1");
        Assert.True(World.Until("banner shown: YOUR_BANNER_CODE_ID"));
    }

    [Fact]
    public void WithTheServerStoppedTheErrorIsLoggedAndPlayGoesOn()
    {
        World.Start(1);
        // Nothing listens on port 1 of the loopback, so the request fails with a refused
        // connection.
        AdManager.bgurl = "http://127.0.0.1:1/ads/switch.php";
        AdManager.Instance.ShowBannerBtAd();
        Assert.True(World.Until("refused"));
        // A block drag still moves group A from two blocks to one, so the failed request does not
        // stop play.
        World.Line("press 400 300");
        World.Line("move 5 0");
        Assert.Contains("groups=A:1 ", World.Line("wait 20"));
    }

    [Fact]
    public void TheTimerOpensThePairWhichAsksTheSwitchOnceAndShowsBannerAndRewardVideo()
    {
        World.Start(1);
        // After 70 frames the pair is open, and it asks the timer once and takes 30 from the
        // reply.
        World.Line("wait 70");
        Assert.True(AdManager.Instance.OkOpen);
        Assert.True(World.Until(() => World.timerAsked == 1 && AdManager.Instance.timer == 30));
        World.Until(() => World.switchAsked == 3);
        // Two calls add a single switch request (three from Start, then a fourth) and end with the
        // reward video shown and OkOpen cleared.
        AdManager.Instance.ShowBannerVideoBtAd();
        AdManager.Instance.ShowBannerVideoBtAd();
        Assert.True(World.Until("reward video shown: YOUR_REWARD_VIDEO_CODE_ID"));
        Assert.Equal(4, World.switchAsked);
        Assert.False(AdManager.Instance.OkOpen);
    }

    [Fact]
    public void TheTimerFallsBackToTwentyWhenTheReplyIsNoNumber()
    {
        World.Start(1, "1", "soon");
        // Zeroing the timer makes the next frame fetch it again, and the reply "soon" gives the
        // fallback of 20.
        AdManager.Instance.timer = 0;
        World.Line("wait 1");
        Assert.True(World.Until(() => World.timerAsked == 1 && AdManager.Instance.timer == 20));
    }

    [Fact]
    public void ARewardAskedForBeforeItLoadedIsShownWhenItLoads()
    {
        World.Start(1);
        AdManager.Instance.WatchRewardedVideoAd();
        SDK.FailNextAnswer();
        World.Line("wait 1");
        // Only the preload is counted so far, since the SDK answered the first request with an
        // error.
        Assert.Equal(1, World.Count(reward));
        AdManager.Instance.WatchRewardedVideoAd();
        World.Line("wait 1");
        // The second request leads to a second load, and both requests end in a show.
        Assert.Equal(2, World.Count(reward));
        Assert.Equal(2, World.Count("reward video shown: YOUR_REWARD_VIDEO_CODE_ID"));
    }

    [Fact]
    public void ARenderErrorOrAVideoErrorLeadsToANewLoad()
    {
        World.Start(1, "0");
        // An error answer to the banner shown with the interstitial brings one more banner load,
        // for two in all.
        SDK.FailNextAnswer();
        World.Line("call AdManager.ShowNormalAd");
        Assert.Equal(2, World.Count(banner));
        SDK.FailNextAnswer();
        World.Line("call AdManager.WatchRewardedVideoAd");
        Assert.Equal(2, World.Count(reward));
    }

    [Fact]
    public void TheInterstitialShowsAndClosingReloadsBothExpressAdsAndDislikingFreesTheBanner()
    {
        World.Start(1, "0");
        Assert.Contains("interstitial shown: YOUR_INTERSTITIAL_CODE_ID", World.Line("call AdManager.ShowNormalAd"));
        // Closing the interstitial reloads both the banner and the interstitial.
        string closed = World.Line("ad close");
        Assert.Contains(banner, closed);
        Assert.Contains(interstitial, closed);
        World.Line("call AdManager.ShowBannerAd");
        // After a dislike, the next ShowBannerAd only loads a banner and shows none.
        World.Line("ad dislike");
        string shown = World.Line("call AdManager.ShowBannerAd");
        Assert.Contains(banner, shown);
        Assert.DoesNotContain("banner shown", shown);
    }

    [Fact]
    public void ASecondAdManagerDestroysItselfAndTheFirstSurvivesSceneLoads()
    {
        World.Start(1);
        var first = AdManager.Instance;
        var second = new GameObject("AdManager").AddComponent<AdManager>();
        World.Line("wait 1");
        // A destroyed Unity object compares as false, so this checks that the duplicate removed
        // itself within one frame.
        Assert.False(second);
        // Reloading the scene keeps the first manager alive and still held by Instance.
        World.Line("call ui.restart");
        Assert.True(first);
        Assert.Same(first, AdManager.Instance);
    }

    [Fact]
    public void TheActivityAndTheJavaNativeAdManagerAreFetchedOnceThroughTheBridge()
    {
        World.Start(1);
        Assert.Contains("com.bytedance.android.NativeAdManager.getNativeAdManager()", World.Line("call AdManager.GetNativeAdManager"));
        // Repeated calls return the same object, so the bridge is asked only once.
        Assert.Same(AdManager.Instance.GetNativeAdManager(), AdManager.Instance.GetNativeAdManager());
        Assert.Equal("com.unity3d.player.UnityPlayer.currentActivity", AdManager.Instance.GetActivity().ToString());
        Assert.Same(AdManager.Instance.GetActivity(), AdManager.Instance.GetActivity());
    }

    [Fact]
    public void AdDislikeShowsTheDialogAndSetsTheCallbackThroughTheBridge()
    {
        World.Start(1);
        var dislike = new AdDislike(new AndroidJavaObject("com.bytedance.sdk.ExpressAd"));
        dislike.ShowDislikeDialog();
        dislike.SetDislikeInteractionCallback(null);
        // Both Java calls are logged in the order they were made.
        Assert.Contains("java: com.bytedance.sdk.ExpressAd.showDislikeDialog\njava: com.bytedance.sdk.ExpressAd.setDislikeInteractionCallback", World.output.ToString());
    }
}
