// Stand-in for the ad SDK's banner, interstitial and rewarded video ads: requests answered on later frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A load answers after two frames with OnAdLoaded, or with OnAdFailedToLoad for an empty ad
    /// unit id, and is dropped if a newer request or Destroy comes first. Showing a loaded ad uses
    /// it up and raises opening, any extra events, then closed on the frames that follow, all
    /// queued on the AdFrames object.
    /// </summary>
    public abstract class AdBase
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        internal bool Loaded;
        private int _request;
        private bool _destroyed;

        internal void Request(string adUnitId)
        {
            var request = ++_request;
            Loaded = false;
            AdFrames.Later(2, () =>
            {
                if (request != _request || _destroyed)
                {
                    return;
                }
                // Any non-empty ad unit id loads here, whereas the real SDK asks an ad server and
                // can fail when no ad is available.
                if (string.IsNullOrEmpty(adUnitId))
                {
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Invalid request: no ad unit id" });
                    return;
                }
                Loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        internal void Present(params Action[] whileOpen)
        {
            if (!Loaded || _destroyed)
            {
                return;
            }
            Loaded = false;
            Raise(1, () => OnAdOpening?.Invoke(this, EventArgs.Empty));
            for (var i = 0; i < whileOpen.Length; i++)
            {
                Raise(2 + i, whileOpen[i]);
            }
            Raise(2 + whileOpen.Length, () => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        internal void Release()
        {
            _destroyed = true;
            Loaded = false;
        }

        private void Raise(int frames, Action raise)
        {
            AdFrames.Later(frames, () =>
            {
                if (!_destroyed)
                {
                    raise();
                }
            });
        }
    }

    public class BannerView : AdBase
    {
        private readonly string _adUnitId;
        private bool _hidden;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            _adUnitId = adUnitId;
        }

        public bool IsShowing
        {
            get { return Loaded && !_hidden; }
        }

        public void LoadAd(AdRequest request)
        {
            Request(_adUnitId);
        }

        public void Show()
        {
            _hidden = false;
        }

        public void Hide()
        {
            _hidden = true;
        }

        public void Destroy()
        {
            Release();
        }
    }

    public class InterstitialAd : AdBase
    {
        private readonly string _adUnitId;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Request(_adUnitId);
        }

        public bool IsLoaded()
        {
            return Loaded;
        }

        public void Show()
        {
            Present();
        }

        public void Destroy()
        {
            Release();
        }
    }

    public class RewardBasedVideoAd : AdBase
    {
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        public static RewardBasedVideoAd Instance
        {
            get { return AdFrames.Current.Rewarded ??= new RewardBasedVideoAd(); }
        }

        private RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Request(adUnitId);
        }

        public bool IsLoaded()
        {
            return Loaded;
        }

        public void Show()
        {
            // The Reward passed here carries no type or amount, unlike the SDK's Reward.
            Present(() => OnAdStarted?.Invoke(this, EventArgs.Empty),
                () => OnAdRewarded?.Invoke(this, new Reward()));
        }
    }

    // One per scene: the rewarded singleton and the pending events go away with the scene.
    internal sealed class AdFrames : MonoBehaviour
    {
        private sealed class Pending
        {
            public float ScheduledAt;
            public int Frames;
            public Action Raise;
        }

        private static AdFrames _current;
        private readonly List<Pending> _pending = new List<Pending>();
        internal RewardBasedVideoAd Rewarded;

        internal static AdFrames Current
        {
            get
            {
                if (_current == null)
                {
                    var holder = new GameObject("[Ads]");
                    DontDestroyOnLoad(holder);
                    _current = holder.AddComponent<AdFrames>();
                }
                return _current;
            }
        }

        internal static void Later(int frames, Action raise)
        {
            Current._pending.Add(new Pending { ScheduledAt = Time.time, Frames = frames, Raise = raise });
        }

        private void Update()
        {
            foreach (var pending in _pending.ToArray())
            {
                if (pending.ScheduledAt != Time.time && --pending.Frames == 0)
                {
                    Engine.Invoke(pending.Raise);
                }
            }
            _pending.RemoveAll(pending => pending.Frames == 0);
        }
    }
}
