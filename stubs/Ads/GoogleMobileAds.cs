// Stand-in for the Google Mobile Ads network (GoogleMobileAds.Api): ads load at once, a banner shows and hides,
// and a shown interstitial closes a second later, as a player closing it would.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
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

    public class BannerView
    {
        /// <summary>Whether a banner is on the screen.</summary>
        public static bool Showing { get; private set; }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Showing = true;
        }

        public void Hide()
        {
            Showing = false;
        }
    }

    public class InterstitialAd
    {
        /// <summary>Whether an interstitial is on the screen.</summary>
        public static bool Showing { get; private set; }

        private bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Showing = true;
            GameObject go = new GameObject("InterstitialAd");
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.AddComponent<AdCloser>().StartCoroutine(Close(go));
        }

        private IEnumerator Close(GameObject go)
        {
            yield return new WaitForSecondsRealtime(1f);
            Showing = false;
            UnityEngine.Object.Destroy(go);
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }

        private class AdCloser : MonoBehaviour
        {
        }
    }
}
