// Stand-in of Google Mobile Ads (an ad service): no ad is fetched or drawn; each call prints what it does.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        /// <summary>No ad is fetched, so the test devices are not kept.</summary>
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        private readonly string unitId;
        public BannerView(string adUnitId, AdSize size, AdPosition position) { unitId = adUnitId; }
        public void LoadAd(AdRequest request) { Debug.Log("Ads: banner " + unitId + " loaded"); }
        public void Show() { Debug.Log("Ads: banner shown"); }
        public void Hide() { Debug.Log("Ads: banner hidden"); }
    }

    public class InterstitialAd
    {
        private readonly string unitId;
        private bool loaded;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { unitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Debug.Log("Ads: interstitial " + unitId + " loaded");
        }

        /// <summary>Shows a loaded ad once; the player closes it at once.</summary>
        public void Show()
        {
            if (!loaded)
            {
                Debug.Log("Ads: interstitial not loaded");
                return;
            }
            loaded = false;
            Debug.Log("Ads: interstitial shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Releases the ad: it is not shown any more.</summary>
        public void Destroy() { loaded = false; }
    }
}
