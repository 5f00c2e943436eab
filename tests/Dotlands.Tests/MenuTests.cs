/*
 * Runs the Menu scene through Host and checks login, profile, sound, the store link and the two
 * ways into Gameplay. Settings live in the static CHPlayerPreferences, so a test can change one
 * and call host.Start to reopen the menu with it applied. Network and account are set through
 * host.Run commands.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Facebook.Unity;
using GoogleMobileAds.Api;
using CHController;
using CHModel;
using Dotlands.Example;
using Xunit;

namespace Dotlands.Tests
{
    public class MenuTests
    {
        [Fact]
        public void OpeningShowsLoginSoundAsSavedNoRestoreBannerAndTallCanvas()
        {
            // The banner is hidden first, so the Showing check below proves that opening the menu
            // loads one again.
            CHAdController.Instance.HideBanner();
            Host host = Play.Open("Menu");
            CHMenuController menu = Play.Menu;
            Assert.True(menu.LoginPanel.activeSelf);
            Assert.False(menu.MenuPanel.activeSelf);
            Assert.True(menu.ButtonSoundOn.activeSelf);
            Assert.False(menu.ButtonSoundOff.activeSelf);
            MenuController layout = Engine.Behaviours<MenuController>().Single();
            Assert.False(layout.restore.activeSelf);
            Assert.Equal(130f, layout.holder.transform.localPosition.x);
            Assert.True(BannerView.Showing);
            Assert.True(menu.CanvasAnimator.WasTriggered("Tall"));

            // Reopening with sound off and a 1920-high screen shows the off button and skips the
            // Tall trigger that the taller screen received.
            CHPlayerPreferences.SoundEnabled = false;
            UnityEngine.Screen.height = 1920;
            host.Start("Menu");
            Assert.True(Play.Menu.ButtonSoundOff.activeSelf);
            Assert.False(Play.Menu.ButtonSoundOn.activeSelf);
            Assert.False(Play.Menu.CanvasAnimator.WasTriggered("Tall"));
        }

        [Fact]
        public void GuestNameIsSavedShownAndKeptWithoutLogin()
        {
            Host host = Play.Open("Menu");
            host.Click("PlayAsGuest");
            string name = CHPlayerPreferences.Name;
            // Guest names are Guest followed by four digits and are saved to preferences, so
            // reopening the menu skips login and shows the same name.
            Assert.Matches("^Guest[0-9]{4}$", name);
            Assert.Equal(name, Play.Menu.Name.text);
            Assert.False(Play.Menu.LoginPanel.activeSelf);
            Assert.True(Play.Menu.MenuPanel.activeSelf);

            host.Start("Menu");
            Assert.False(Play.Menu.LoginPanel.activeSelf);
            Assert.Equal(name, Play.Menu.Name.text);
        }

        [Fact]
        public void FacebookLoginTakesTheAccountsNameAndPicture()
        {
            Host host = Play.Open("Menu");
            // With no account set, the click leaves the login panel up. With an account but the
            // network off, the no-network panel shows as well.
            host.Click("FacebookLogin");
            Assert.True(Play.Menu.LoginPanel.activeSelf);
            host.Run("network off");
            host.Run("account Alice");
            host.Click("FacebookLogin");
            Assert.True(Play.Menu.NoNetworkPanel.activeSelf);
            Assert.True(Play.Menu.LoginPanel.activeSelf);

            host.Run("network on");
            // Cached files are deleted so that the final check proves the picture was saved again
            // by this login. The 0.1 s wait comes before the name and picture are checked.
            foreach (string cached in Directory.GetFiles(Application.persistentDataPath))
            {
                File.Delete(cached);
            }
            host.Click("FacebookLogin");
            host.Wait(0.1f);
            CHMenuController menu = Play.Menu;
            Assert.False(menu.LoginPanel.activeSelf);
            Assert.Equal("Alice", menu.Name.text);
            Assert.Equal("Alice", CHPlayerPreferences.Name);
            Assert.True(menu.ProfilePicture.gameObject.activeSelf);
            Assert.Equal(4, menu.ProfilePicture.sprite.texture.width);
            Assert.True(menu.ProfilePictureMask.enabled);
            Assert.NotEmpty(Directory.GetFiles(Application.persistentDataPath));
        }

        [Fact]
        public void ProfileSavesTypedNameAndValidAvatarOnly()
        {
            Host host = Play.Open("Menu");
            host.Click("PlayAsGuest");
            // Clearing the field shows that opening the profile refills it from the saved name.
            Play.Menu.NameInput.text = string.Empty;
            host.Click("WillDisplayProfile");
            Assert.Equal(CHPlayerPreferences.Name, Play.Menu.NameInput.text);
            host.Run("type Zed");
            host.Click("SelectAvatar2");
            host.Click("SaveProfile");
            Assert.Equal("Zed", CHPlayerPreferences.Name);
            Assert.Equal("Zed", Play.Menu.Name.text);
            Assert.Equal(2, CHPlayerPreferences.AvatarIndex);
            Assert.Equal("Avatar2", Play.Menu.ProfilePicture.sprite.name);

            // Avatar indexes 4 and -2 are rejected, so saving keeps avatar 2.
            Play.Menu.SelectAvatar(4);
            Play.Menu.SelectAvatar(-2);
            host.Click("SaveProfile");
            Assert.Equal(2, CHPlayerPreferences.AvatarIndex);
        }

        [Fact]
        public void SoundButtonsSaveTheSettingPauseMusicAndSilenceClicks()
        {
            Host host = Play.Open("Menu");
            host.Click("PlayAsGuest");
            AudioSource music = Engine.Behaviours<AudioSource>().Single(a => a.clip.name == "BackgroundMusic");
            AudioSource click = Engine.Behaviours<AudioSource>().Single(a => a.clip.name == "ButtonClick");
            Assert.True(music.isPlaying);
            // The click sound is stopped first, so later isPlaying checks show only whether a new
            // click started it.
            click.Stop();

            host.Click("DisableSound");
            Assert.False(CHPlayerPreferences.SoundEnabled);
            Assert.False(music.isPlaying);
            Assert.True(Play.Menu.ButtonSoundOff.activeSelf);
            Assert.False(Play.Menu.ButtonSoundOn.activeSelf);
            // With sound off, a button click plays nothing. After EnableSound, that same button's
            // click plays again.
            host.Click("WillDisplayProfile");
            Assert.False(click.isPlaying);

            host.Click("EnableSound");
            Assert.True(CHPlayerPreferences.SoundEnabled);
            Assert.True(music.isPlaying);
            Assert.True(Play.Menu.ButtonSoundOn.activeSelf);
            Assert.True(click.isPlaying);
        }

        [Fact]
        public void RateUsOpensThePlayStore()
        {
            Host host = Play.Open("Menu");
            // The store address comes from remote settings, so it is set and applied before the
            // button is pressed.
            RemoteSettings.Values["PlayStoreURL"] = "market://details?id=dotlands.test";
            RemoteSettings.ForceUpdate();
            host.Click("PlayAsGuest");
            host.Click("RateUs");
            Assert.Equal("market://details?id=dotlands.test", Application.OpenedURL);
        }

        [Fact]
        public void PlayAgainstTheComputerOpensGameplayWithTheLocalPlayersTurn()
        {
            Host host = Play.Open("Menu");
            host.Click("PlayAsGuest");
            host.Click("StartOfflineGame");
            Assert.Equal("Gameplay", Engine.SceneName);
            // Offline play runs in SinglePlayer mode. A takes the saved name and the first turn,
            // and tiles accept taps.
            Assert.Equal(CHGameMode.SinglePlayer, CHGameController.GameMode);
            Assert.Equal(CHPlayerPreferences.Name, Play.Player('A').Name);
            Assert.True(Play.Player('A').HasTurn);
            Assert.False(Play.Player('B').HasTurn);
            Assert.True(CHTile.UserInteractionEnabled);
        }

        [Fact]
        public void PlayOnlineNeedsTheNetwork()
        {
            Host host = Play.Open("Menu");
            host.Click("PlayAsGuest");
            // Without network the scene stays on Menu with its no-network panel. With network,
            // Gameplay opens in Multiplayer mode on the search panel.
            host.Run("network off");
            host.Click("StartMultiplayerGame");
            Assert.Equal("Menu", Engine.SceneName);
            Assert.True(Play.Menu.NoNetworkPanel.activeSelf);

            host.Run("network on");
            host.Click("StartMultiplayerGame");
            Assert.Equal("Gameplay", Engine.SceneName);
            Assert.Equal(CHGameMode.Multiplayer, CHGameController.GameMode);
            Assert.True(Play.Game.SearchPanel.activeSelf);
        }
    }
}
