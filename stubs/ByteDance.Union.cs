// Stand-in for the Pangle ad SDK (ByteDance.Union): there is no ad service here. A load answers at
// once with one ad that carries its slot; a show logs and answers as for a viewer who watches it;
// the player's close and dislike come from the example. Only a test's own call to
// SDK.FailNextAnswer makes the next answer an error.
using System.Collections.Generic;
using UnityEngine;

namespace ByteDance.Union
{
    public static class SDK
    {
        static bool fail;

        public static AdNative CreateAdNative() => new AdNative();

        public static void FailNextAnswer() => fail = true;

        internal static bool Fails()
        {
            bool answer = fail;
            fail = false;
            return answer;
        }
    }

    public enum AdOrientation { Horizontal }

    public sealed class AdSlot
    {
        internal string codeId, rewardName;
        internal float width, height;
        internal int rewardAmount;

        public sealed class Builder
        {
            readonly AdSlot slot = new AdSlot();

            public Builder SetCodeId(string codeId)
            {
                slot.codeId = codeId;
                return this;
            }

            public Builder SetExpressViewAcceptedSize(float width, float height)
            {
                slot.width = width;
                slot.height = height;
                return this;
            }

            public Builder SetRewardName(string rewardName)
            {
                slot.rewardName = rewardName;
                return this;
            }

            public Builder SetRewardAmount(int rewardAmount)
            {
                slot.rewardAmount = rewardAmount;
                return this;
            }

            /// <summary>
            /// These six setters ignore their argument and only return the builder, so the slot
            /// keeps no deep-link, image size, ad count, orientation, user ID or media extra. The
            /// SDK's builder stores each of these on the slot it builds.
            /// </summary>
            public Builder SetSupportDeepLink(bool support) => this;
            public Builder SetImageAcceptedSize(int width, int height) => this;
            public Builder SetAdCount(int count) => this;
            public Builder SetOrientation(AdOrientation orientation) => this;
            public Builder SetUserID(string userId) => this;
            public Builder SetMediaExtra(string mediaExtra) => this;

            public AdSlot Build() => slot;
        }
    }

    public sealed class AdNative
    {
        public void LoadExpressBannerAd(AdSlot adSlot, IExpressAdListener listener) => LoadExpressAd(adSlot, listener);

        public void LoadExpressInterstitialAd(AdSlot adSlot, IExpressAdListener listener) => LoadExpressAd(adSlot, listener);

        public void LoadRewardVideoAd(AdSlot adSlot, IRewardVideoAdListener listener)
        {
            if (SDK.Fails())
            {
                listener.OnError(-1, "load failed: " + adSlot.codeId);
                return;
            }
            Debug.Log("ad loaded: " + adSlot.codeId);
            listener.OnRewardVideoAdLoad(new RewardVideoAd(adSlot));
            listener.OnRewardVideoCached();
        }

        static void LoadExpressAd(AdSlot adSlot, IExpressAdListener listener)
        {
            if (SDK.Fails())
            {
                listener.OnError(-1, "load failed: " + adSlot.codeId);
                return;
            }
            var ad = new ExpressAd(adSlot);
            NativeAdManager.Instance().ads[ad.handle] = ad;
            Debug.Log("ad loaded: " + adSlot.codeId);
            listener.OnExpressAdLoad(new List<ExpressAd> { ad });
        }
    }

    public sealed class ExpressAd
    {
        static int handles;
        internal readonly AdSlot slot;

        internal ExpressAd(AdSlot slot)
        {
            this.slot = slot;
            handle = ++handles;
        }

        public int handle { get; }

        public void SetSlideIntervalTime(int intervalTime) { }

        public void SetDownloadListener(IAppDownloadListener listener) { }
    }

    public sealed class RewardVideoAd
    {
        readonly AdSlot slot;
        IRewardAdInteractionListener listener;

        internal RewardVideoAd(AdSlot slot)
        {
            this.slot = slot;
        }

        public void SetRewardAdInteractionListener(IRewardAdInteractionListener listener) => this.listener = listener;

        public void SetDownloadListener(IAppDownloadListener listener) { }

        public void ShowRewardVideoAd()
        {
            Debug.Log("reward video shown: " + slot.codeId);
            listener.OnAdShow();
            if (SDK.Fails())
            {
                listener.OnVideoError();
                return;
            }
            listener.OnVideoComplete();
            listener.OnRewardVerify(true, slot.rewardAmount, slot.rewardName);
            listener.OnAdClose();
        }
    }

    /// <summary>An express ad stays on screen until the player closes or dislikes it.</summary>
    public sealed class NativeAdManager
    {
        static readonly NativeAdManager instance = new NativeAdManager();
        internal readonly Dictionary<int, ExpressAd> ads = new Dictionary<int, ExpressAd>();
        readonly List<(ExpressAd ad, IExpressAdInteractionListener listener, IDislikeInteractionListener dislike)> shown =
            new List<(ExpressAd, IExpressAdInteractionListener, IDislikeInteractionListener)>();

        public static NativeAdManager Instance() => instance;

        public void ShowExpressBannerAd(AndroidJavaObject activity, int handle, IExpressAdInteractionListener listener, IDislikeInteractionListener dislikeInteractionListener) =>
            Show("banner shown: ", ads[handle], listener, dislikeInteractionListener);

        public void ShowExpressInterstitialAd(AndroidJavaObject activity, int handle, IExpressAdInteractionListener listener) =>
            Show("interstitial shown: ", ads[handle], listener, null);

        public void DestoryExpressAd(int handle)
        {
            ads.Remove(handle);
            shown.RemoveAll(s => s.ad.handle == handle);
        }

        /// <summary>Not the SDK's: the player closes every express ad on screen.</summary>
        public void Close()
        {
            var closing = shown.ToArray();
            shown.Clear();
            foreach (var s in closing) s.listener.OnAdClose(s.ad);
        }

        /// <summary>Not the SDK's: the player dislikes every express ad on screen that can be disliked.</summary>
        public void Dislike()
        {
            foreach (var s in shown.ToArray())
            {
                if (s.dislike == null) continue;
                shown.Remove(s);
                s.dislike.OnSelected(0, "not interested");
            }
        }

        void Show(string what, ExpressAd ad, IExpressAdInteractionListener listener, IDislikeInteractionListener dislike)
        {
            Debug.Log(what + ad.slot.codeId);
            listener.OnAdShow(ad);
            if (SDK.Fails())
            {
                listener.OnAdViewRenderError(ad, -1, "render failed");
                return;
            }
            listener.OnAdViewRenderSucc(ad, ad.slot.width, ad.slot.height);
            shown.Add((ad, listener, dislike));
        }
    }

    /// <summary>Stands for the Java dislike callback; there is no Java here.</summary>
    public sealed class DislikeInteractionCallback
    {
        public DislikeInteractionCallback(IDislikeInteractionListener listener) { }
    }

    public interface IExpressAdListener
    {
        void OnError(int code, string message);
        void OnExpressAdLoad(List<ExpressAd> ads);
    }

    public interface IRewardVideoAdListener
    {
        void OnError(int code, string message);
        void OnRewardVideoAdLoad(RewardVideoAd ad);
        void OnRewardVideoCached();
    }

    public interface IRewardAdInteractionListener
    {
        void OnAdShow();
        void OnAdClose();
        void OnVideoComplete();
        void OnVideoError();
        void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName);
    }

    public interface IExpressAdInteractionListener
    {
        void OnAdShow(ExpressAd ad);
        void OnAdViewRenderError(ExpressAd ad, int code, string message);
        void OnAdViewRenderSucc(ExpressAd ad, float width, float height);
        void OnAdClose(ExpressAd ad);
    }

    public interface IDislikeInteractionListener
    {
        void OnSelected(int index, string reason);
    }

    public interface IAppDownloadListener { }

    public sealed class FullScreenVideoAd { }

    public sealed class NativeAd { }

    public sealed class SplashAd { }

    public sealed class ExpressRewardVideoAd { }
}
