/*
 * Drives the main menu scene. Awake loads remote settings, sets up purchasing, shows the login or
 * menu panel and the sound buttons from stored preferences, and starts Facebook initialization.
 * Start then fills in the profile, creates the background music and requests ads. The button
 * handlers for login, guest play, sound, purchases, profile editing and game start all write
 * through to CHPlayerPreferences, which is the state shared across sessions. The profile picture
 * is either a locally chosen avatar sprite or a downloaded Facebook photo, and a chosen avatar
 * takes precedence over the photo.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CHModel;
using CHNetwork;

namespace CHController
{
    public class CHMenuController : MonoBehaviour
    {
        private AudioSource BackgroundMusic;

        public GameObject LoginPanel;
        public GameObject MenuPanel;

        public Animator CanvasAnimator;

        public GameObject ButtonSoundOff;
        public GameObject ButtonSoundOn;
        public Button ButtonNoAds;

        public Text Name;
        public InputField NameInput;
        public Image ProfilePicture;
        public Mask ProfilePictureMask;

        public GameObject NoNetworkPanel;
        public GameObject BackgroundMusicPrefab;

        /// <summary>
        /// -1 means no avatar is chosen, so the Facebook photo is shown instead. SelectAvatar sets
        /// this as a pending choice and only SaveProfile stores it. UpdateProfile reloads it from
        /// preferences, which drops any unsaved pick.
        /// </summary>
        private int selectedAvatar = -1;

        private void Awake()
        {
            // Read remote settings
            CHRemoteSettings.ReadRemoteSettings();
            // Setup purchase
            CHPurchaseController.Instance.Configure();
            // Handing the button to the purchase controller lets ProcessPurchase disable it once
            // the no-ads product is bought.
            CHPurchaseController.Instance.ButtonNoAds = ButtonNoAds;
            // Update login display
            if (!CHPlayerPreferences.DisplayLogin)
            {
                // A player who has already logged in or chosen guest play skips the login panel
                // and goes straight to the menu.
                HideLoginPanel();
            }
            // Update sound button
            bool soundEnabled = CHPlayerPreferences.SoundEnabled;
            // ButtonSoundOff is shown while sound is off and ButtonSoundOn while it is on.
            // DisableSound and EnableSound keep the same pairing.
            ButtonSoundOff.SetActive(!soundEnabled);
            ButtonSoundOn.SetActive(soundEnabled);
            // Update ad button
            if (CHPlayerPreferences.AdsDisabled && ButtonNoAds)
            {
                // The null check lets scenes that have no no-ads button skip this step.
                ButtonNoAds.interactable = false;
            }
            // Get facebook login state
            if (FB.IsInitialized)
            {
                RetrievePlayerDetails();
            }
            else
            {
                // FB.Init completes asynchronously. Player details are fetched only in its
                // callback, because RetrievePlayerDetails depends on FB.IsLoggedIn, which needs
                // the SDK to be initialized.
                FB.Init(() =>
                {
                    RetrievePlayerDetails();
                });
            }
        }

        private void Start()
        {
            // This runs after Awake, so the name and avatar come from stored preferences. A
            // Facebook first name requested in Awake may arrive later and overwrite Name.text.
            UpdateProfile();
            // The music object is created even when sound is off, so EnableSound later has a
            // source to play.
            BackgroundMusic = (Instantiate(BackgroundMusicPrefab) as GameObject).GetComponent<AudioSource>();
            if (CHPlayerPreferences.SoundEnabled)
            {
                BackgroundMusic.Play();
            }
            CHAdController adController = CHAdController.Instance;
            // Both a banner and an interstitial are requested through the shared ad controller
            // every time the menu starts.
            adController.RequestBanner();
            adController.RequestInterstitial();
        }

        public void FacebookLogin()
        {
            // If a Facebook session already exists, no new login is needed: details are refreshed
            // and the menu is shown.
            if (FB.IsLoggedIn)
            {
                RetrievePlayerDetails();
                HideLoginPanel();
            }
            else
            {
                CHNetworkUtilities networkUtilities = CHNetworkUtilities.Instance;
                // Without a network the login dialog is never opened. The no-network panel is
                // shown instead, if one is assigned.
                if (!networkUtilities.IsNetworkReachable())
                {
                    if (NoNetworkPanel)
                    {
                        NoNetworkPanel.SetActive(true);
                    }
                    return;
                }
                // Passing null asks for no explicit read permissions. The result arrives in the
                // callback.
                FB.LogInWithReadPermissions(null, (ILoginResult result) =>
                {
                    // After a cancelled or failed login, the login panel stays up and no
                    // preference changes.
                    if (result.Cancelled || result.Error != null)
                    {
                        Debug.LogWarning("Facebook login failed.");
                        return;
                    }
                    // Update preferences
                    CHPlayerPreferences.DisplayLogin = false;
                    CHPlayerPreferences.IsGuest = false;
                    // Clearing the name makes RetrievePlayerDetails fetch the Facebook first name.
                    // Resetting AvatarIndex to -1 lets the downloaded photo show, because that
                    // callback only applies the photo when AvatarIndex is below zero.
                    CHPlayerPreferences.Name = string.Empty;
                    CHPlayerPreferences.AvatarIndex = -1;
                    // Retrieve user details
                    RetrievePlayerDetails();
                    // Hide login panel
                    HideLoginPanel();
                });
            }
        }

        public void PlayAsGuest()
        {
            CHPlayerPreferences.IsGuest = true;
            CHPlayerPreferences.DisplayLogin = false;
            string playerName = CHPlayerPreferences.Name;
            // An existing name, for example from an earlier guest session, is kept. Only an empty
            // name gets a random one such as "Guest4821", and that also resets the avatar.
            if (playerName.Length == 0)
            {
                playerName = GetRandomName();
                CHPlayerPreferences.Name = playerName;
                CHPlayerPreferences.AvatarIndex = -1;
                Name.text = playerName;
                NameInput.text = playerName;
            }
            HideLoginPanel();
        }

        public void StartMultiplayerGame()
        {
            CHNetworkUtilities networkUtilities = CHNetworkUtilities.Instance;
            // Only multiplayer needs a reachable network. StartOfflineGame skips this check.
            if (!networkUtilities.IsNetworkReachable())
            {
                if (NoNetworkPanel)
                {
                    NoNetworkPanel.SetActive(true);
                }
                return;
            }
            // GameMode is a static on CHGameController, so it is still set after the scene load
            // that PlayGame starts.
            CHGameController.GameMode = CHGameMode.Multiplayer;
            this.PlayGame();
        }

        public void StartOfflineGame()
        {
            CHGameController.GameMode = CHGameMode.SinglePlayer;
            this.PlayGame();
        }

        public void DisableAds()
        {
            // The result comes back later through CHPurchaseController.ProcessPurchase, which
            // turns off ads and disables the button.
            CHPurchaseController.Instance.BuyProductNoAds();
        }

        public void RestorePurchase()
        {
            CHPurchaseController.Instance.RestoreAllPurchases();
        }

        public void DisableSound()
        {
            CHPlayerPreferences.SoundEnabled = false;
            // BackgroundMusic stays null until Start runs. The check covers a call made before
            // that.
            if (BackgroundMusic && BackgroundMusic.isPlaying)
            {
                BackgroundMusic.Pause();
            }
            ButtonSoundOff.SetActive(true);
            ButtonSoundOn.SetActive(false);
        }

        public void EnableSound()
        {
            CHPlayerPreferences.SoundEnabled = true;
            if (BackgroundMusic && !BackgroundMusic.isPlaying)
            {
                BackgroundMusic.Play();
            }
            ButtonSoundOff.SetActive(false);
            ButtonSoundOn.SetActive(true);
        }

        public void RateUs()
        {
            Application.OpenURL(CHRemoteSettings.PlayStoreURL);
        }

        public void SelectAvatar(int avatarIndex)
        {
            CHAvatar avatars = CHAvatar.Instance;
            // -1 is accepted and means "use the Facebook photo". 0 to Count-1 picks a sprite. Any
            // other index is ignored without changing the pending choice.
            if (avatarIndex < -1 || avatarIndex >= avatars.Count)
            {
                return;
            }
            selectedAvatar = avatarIndex;
            Debug.Log("Selected Avatar = " + avatarIndex);
        }

        /// <summary>
        /// Refilling the input from preferences before the profile view opens discards any text
        /// typed earlier and not saved.
        /// </summary>
        public void WillDisplayProfile()
        {
            NameInput.text = CHPlayerPreferences.Name;
        }

        public void SaveProfile()
        {
            Debug.Log("SaveProfile");
            CHPlayerPreferences.Name = NameInput.text;
            // Saving -1 brings back the Facebook photo, if logged in, on the UpdateProfile call
            // that follows.
            CHPlayerPreferences.AvatarIndex = selectedAvatar;
            UpdateProfile();
        }

        private void UpdateProfile()
        {
            CHAvatar avatars = CHAvatar.Instance;
            
            string name = CHPlayerPreferences.Name;
            Name.text = name;
            NameInput.text = name;

            selectedAvatar = CHPlayerPreferences.AvatarIndex;
            // The picture is hidden first, so it stays hidden when there is no valid avatar, no
            // Facebook session, or the download fails.
            ProfilePicture.gameObject.SetActive(false);
            if (selectedAvatar > -1 && selectedAvatar < avatars.Count)
            {
                ProfilePicture.gameObject.SetActive(true);
                ProfilePicture.sprite = avatars.AvatarAt(selectedAvatar);
                if (ProfilePictureMask)
                {
                    // The mask is switched off for local avatar sprites and switched on for
                    // Facebook photos.
                    ProfilePictureMask.enabled = false;
                }
            }
            else if (FB.IsLoggedIn)
            {
                CHNetworkUtilities networkUtilities = CHNetworkUtilities.Instance;
                // The download is asynchronous. The callback shows the picture only if a texture
                // arrived and ignores the error string.
                networkUtilities.DownloadFacebookUserProfilePicture(string.Empty, true, this, (string error, WWW response) =>
                {
                    if (response != null && response.texture)
                    {
                        ProfilePicture.gameObject.SetActive(true);
                        // The sprite covers the whole texture and has its pivot at the centre.
                        ProfilePicture.sprite = Sprite.Create(
                            response.texture,
                            new Rect(0, 0, response.texture.width, response.texture.height),
                            new Vector2(0.5f, 0.5f)
                        );
                        if (ProfilePictureMask)
                        {
                            ProfilePictureMask.enabled = true;
                        }
                    }
                });
            }
        }

        private string GetRandomName()
        {
            // The integer Range excludes its upper bound, so n runs from 1000 to 9999 and the name
            // always has four digits, for example "Guest1234".
            int n = UnityEngine.Random.Range(1000, 10000);
            return "Guest" + n;
        }

        /// <summary>
        /// Fires the animator's "ShowMenu" trigger, but only if an animator is assigned.
        /// </summary>
        private void DisplayMenu()
        {
            if (CanvasAnimator)
            {
                CanvasAnimator.SetTrigger("ShowMenu");
            }
        }

        private void PlayGame()
        {
            // Loading a scene by name requires a scene called "Gameplay" in the build's scene
            // list.
            SceneManager.LoadScene("Gameplay");
        }

        /// <summary>
        /// Swaps the login panel for the menu panel. Either panel may be unassigned.
        /// </summary>
        private void HideLoginPanel()
        {
            if (LoginPanel)
            {
                LoginPanel.SetActive(false);
            }
            if (MenuPanel)
            {
                MenuPanel.SetActive(true);
            }
        }

        private void RetrievePlayerDetails()
        {
            // Guests never get Facebook data, even while a Facebook session exists.
            if (!FB.IsLoggedIn || CHPlayerPreferences.IsGuest)
            {
                return;
            }

            CHNetworkUtilities networkUtilities = CHNetworkUtilities.Instance;
            networkUtilities.DownloadFacebookUserProfilePicture(string.Empty, true, this, (string error, WWW response) =>
            {
                // AvatarIndex is read when the download finishes, not when it starts, so an avatar
                // saved in the meantime wins over the photo.
                int avatarIndex = CHPlayerPreferences.AvatarIndex;
                if (response != null && response.texture && ProfilePicture && avatarIndex < 0)
                {
                    ProfilePicture.gameObject.SetActive(true);
                    ProfilePicture.sprite = Sprite.Create(
                        response.texture,
                        new Rect(0, 0, response.texture.width, response.texture.height),
                        new Vector2(0.5f, 0.5f)
                    );
                    if (ProfilePictureMask)
                    {
                        ProfilePictureMask.enabled = true;
                    }
                }
            });

            string name = CHPlayerPreferences.Name;
            // The name is fetched only when none is stored, so a name saved through SaveProfile is
            // never replaced.
            if (name.Length == 0)
            {
                string field = "first_name";
                string query = "me?fields=" + field;
                // Requests "me?fields=first_name" from the Graph API. On success the name is
                // stored and shown in both the label and the input field.
                FB.API(query, HttpMethod.GET, delegate (IGraphResult result) {
                    if (!result.Cancelled && result.ResultDictionary != null && result.ResultDictionary.ContainsKey(field))
                    {
                        name = result.ResultDictionary[field] as string;
                        CHPlayerPreferences.Name = name;
                        Name.text = name;
                        NameInput.text = name;
                    }
                    else
                    {
                        Debug.LogWarning("Failed to retrieve player name");
                    }
                }
                );
            }
        }
    }
}
