// Stand-in for the Google Mobile Ads SDK (interstitial ads): an ad loads on the next frame and,
// shown, raises OnAdClosed on the frame loop.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public Builder AddExtra(string key, string value) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        bool loaded;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) => PlayerLoop.Post(() => loaded = true);
        public bool IsLoaded() => loaded;
        public void Destroy() => loaded = false;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            PlayerLoop.Post(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}
