// Stand-in for Google Mobile Ads (AdMob) rewarded video: an ad loads on the next frame; Show starts it, rewards the
// viewer and closes it (a test may have the next one closed early, unrewarded, or the next load fail).
using System;

namespace GoogleMobileAds.Api
{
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

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; internal set; }
        public double Amount { get; internal set; }
    }

    public class RewardBasedVideoAd
    {
        static readonly RewardBasedVideoAd s_instance = new RewardBasedVideoAd();
        static bool s_closeNextEarly;
        static bool s_failNextLoad;
        bool m_loaded;

        public static RewardBasedVideoAd Instance
        {
            get { return s_instance; }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        /// <summary> For tests: the viewer closes the next ad before its reward. </summary>
        public static void CloseNextAdEarly()
        {
            s_closeNextEarly = true;
        }

        /// <summary> For tests: the next load finds no ad. </summary>
        public static void FailNextLoad()
        {
            s_failNextLoad = true;
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            bool fail = s_failNextLoad;
            s_failNextLoad = false;
            UnityEngine.EngineLoop.NextFrame(delegate
            {
                if (fail)
                {
                    if (OnAdFailedToLoad != null)
                    {
                        OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                    }
                    return;
                }
                m_loaded = true;
                if (OnAdLoaded != null)
                {
                    OnAdLoaded(this, EventArgs.Empty);
                }
            });
        }

        public void Show()
        {
            if (!m_loaded)
            {
                return;
            }
            m_loaded = false;
            bool early = s_closeNextEarly;
            s_closeNextEarly = false;
            if (OnAdStarted != null)
            {
                OnAdStarted(this, EventArgs.Empty);
            }
            if (!early && OnAdRewarded != null)
            {
                OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
            }
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }
    }
}
