/*
 * Checks the game's behaviour around ads and the no-ads purchase: interstitials after a set number
 * of games, the banner, buying and restoring no-ads, and Play Again without network. Each test
 * opens a scene through Play and reads back the static preferences, the ads' static Showing flags
 * and the game's panels.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using GoogleMobileAds.Api;
using CHController;
using CHModel;
using Dotlands.Example;
using Xunit;

namespace Dotlands.Tests
{
    public class AdsTests
    {
        [Fact]
        public void InterstitialShowsEveryIntervalGamesAndTheGameResetsWhenItCloses()
        {
            // With InterstitialAdInterval at 2, the first Play Again only counts the game (counter
            // 1) and restarts at once. The second reaches the interval, so the ad shows, the
            // counter drops to 0 and the results panel stays up.
            Host host = Play.FromMenu("StartOfflineGame", ("InterstitialAdInterval", 2));
            Play.PlayToResults(host);
            host.Click("PlayAgain");
            Assert.False(InterstitialAd.Showing);
            Assert.False(Play.Game.GOPanel.activeSelf);
            Assert.Equal(1, CHPlayerPreferences.GamesPlayedSinceLastAd);

            Play.PlayToResults(host);
            host.Click("PlayAgain");
            Assert.True(InterstitialAd.Showing);
            Assert.Equal(0, CHPlayerPreferences.GamesPlayedSinceLastAd);
            Assert.True(Play.Game.GOPanel.activeSelf);
            // The interstitial closes itself a second after Show, so waiting 1.1 s lets OnAdClosed
            // fire. Only then is the panel hidden and an empty board dealt, with A to move.
            host.Wait(1.1f);
            Assert.False(InterstitialAd.Showing);
            Assert.False(Play.Game.GOPanel.activeSelf);
            Assert.Equal(0, Host.LinesDrawn(Host.Board()));
            Assert.True(Play.Player('A').HasTurn);
        }

        [Fact]
        public void NoAdsIsUnpaidUntilATestMarksItPaidThenAdsStop()
        {
            Host host = Play.Open("Menu");
            host.Click("PlayAsGuest");
            // Before MarkPaid the purchase does not complete, so ads stay on and the button stays
            // usable.
            host.Click("DisableAds");
            Assert.False(CHPlayerPreferences.AdsDisabled);
            Assert.True(Play.Menu.ButtonNoAds.interactable);
            Assert.True(BannerView.Showing);

            UnityPurchasing.MarkPaid("iap.noads");
            host.Click("DisableAds");
            Assert.True(CHPlayerPreferences.AdsDisabled);
            Assert.False(Play.Menu.ButtonNoAds.interactable);
            Assert.False(BannerView.Showing);

            host.Click("StartOfflineGame");
            Play.PlayToResults(host);
            host.Click("PlayAgain");
            Assert.False(InterstitialAd.Showing);
            Assert.False(Play.Game.GOPanel.activeSelf);
            // After returning to the menu, the banner stays hidden and the button disabled, so the
            // paid state outlasts the scene change.
            host.Click("ShowQuitPanel");
            host.Click("QuitGame");
            Assert.False(BannerView.Showing);
            Assert.False(Play.Menu.ButtonNoAds.interactable);
        }

        [Fact]
        public void RestoreBringsBackOwnedProductsOnAppleOnly()
        {
            Play.Open("Menu");
            UnityPurchasing.MarkPaid("iap.noads");
            // On the default platform restoring leaves ads on even though the product is paid.
            // After the platform is set to IPhonePlayer, the same call turns them off.
            Play.Menu.RestorePurchase();
            Assert.False(CHPlayerPreferences.AdsDisabled);

            Application.platform = RuntimePlatform.IPhonePlayer;
            Play.Menu.RestorePurchase();
            Assert.True(CHPlayerPreferences.AdsDisabled);
            Assert.False(Play.Menu.ButtonNoAds.interactable);
        }

        [Fact]
        public void PlayAgainWithoutNetworkShowsTheNoNetworkPanelOnly()
        {
            Host host = Play.FromMenu("StartOfflineGame");
            Play.PlayToResults(host);
            // With the network off, Play Again stops at the no-network panel. No interstitial
            // shows, the results panel stays up and the state stays WaitForNewGame.
            host.Run("network off");
            host.Click("PlayAgain");
            Assert.True(Play.Game.NoNetworkPanel.activeSelf);
            Assert.True(Play.Game.GOPanel.activeSelf);
            Assert.False(InterstitialAd.Showing);
            Assert.Equal(CHGameState.WaitForNewGame, Play.Game.GameState);
        }
    }
}
