/*
 * Keeps one lazily created instance that manages a banner and an interstitial from Google Mobile
 * Ads. Every request first checks whether the player has disabled ads. DisplayInterstitial shows
 * an ad only when one is loaded and enough games have passed. When that ad closes, an EventManager
 * event is raised and the next interstitial is requested.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using CHModel;

namespace CHController
{
  public class CHAdController
  {
    public const string InterstitialDidCloseEvent = "CHAdInterstitialDidCloseEvent";

    private const string kBannerAdUnitId = "ca-app-pub-3940256099942544/6300978111";
    private const string kInterstitialAdUnitId = "ca-app-pub-3940256099942544/1033173712";

    private BannerView bannerView = null;
    private InterstitialAd interstitial = null;

    private static CHAdController instance = null;
    public static CHAdController Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new CHAdController();
        }
        return instance;
      }
    }

    private CHAdController()
    {
    }

    public void RequestBanner()
    {
      if (CHPlayerPreferences.AdsDisabled)
      {
        return;
      }

      if (bannerView == null)
      {
        // The banner is created once; later calls only load a new ad into it.
        bannerView = new BannerView(kBannerAdUnitId, AdSize.SmartBanner, AdPosition.Bottom);
      }
      bannerView.LoadAd(new AdRequest.Builder().Build());
      Debug.Log("Banner ad requested.");
    }

    public void HideBanner()
    {
      if (bannerView != null)
      {
        bannerView.Hide();
      }
    }

    public void RequestInterstitial()
    {
      // A loaded interstitial still waiting to be shown is kept rather than replaced.
      if (CHPlayerPreferences.AdsDisabled || (interstitial != null && interstitial.IsLoaded()))
      {
        return;
      }

      interstitial = new InterstitialAd(kInterstitialAdUnitId);
      interstitial.OnAdClosed += HandleInterstitialClosed;
      interstitial.LoadAd(new AdRequest.Builder().Build());
      Debug.Log("Interstitial ad requested.");
    }

    public bool DisplayInterstitial()
    {
      if (CHPlayerPreferences.AdsDisabled || interstitial == null || !interstitial.IsLoaded())
      {
        return false;
      }

      // With an interval of 3, a count of 2 returns false and leaves the count unchanged; a count
      // of 3 shows the ad and resets the count to 0.
      if (CHPlayerPreferences.GamesPlayedSinceLastAd < CHRemoteSettings.InterstitialAdInterval)
      {
        return false;
      }

      CHPlayerPreferences.GamesPlayedSinceLastAd = 0;
      interstitial.Show();
      Debug.Log("Interstitial ad displayed.");
      return true;
    }

    private void HandleInterstitialClosed(object sender, EventArgs args)
    {
      Debug.Log("Interstitial ad closed.");
      // The close event is raised only while an EventManager exists.
      if (EventManager.IsAvailable)
      {
        EventManager.TriggerEvent(InterstitialDidCloseEvent);
      }
      RequestInterstitial();
    }
  }
}
