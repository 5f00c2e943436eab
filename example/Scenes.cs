/*
 * Builds the Menu and Gameplay object trees by hand and hands the builders to Engine by name. Each
 * builder first calls Common for the canvas, event manager, avatars and shared click sound, then
 * creates the scene's controller. Public fields are filled directly, and non-public fields are
 * filled through reflection with Set. Every button made by Button carries an Image, a Button with
 * the given listener, and a CHButton holding the click sound. Each button is named after what it
 * calls, which is the name Host.Click matches. Tiles and players come from prefabs made with
 * Engine.CreatePrefab and filled out here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CHController;
using CHModel;
using CHNetwork;

namespace Dotlands.Example
{
    /// <summary>
    /// Builds the scenes "Menu" and "Gameplay" as the Unity scenes hold them: every serialized field the scripts read,
    /// and every button, named after the method it calls, wired to it.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Enum.GetNames lists names in the order of the enum values, so AudioClips[i] below is
        /// named after the i-th CHAudio value.
        /// </summary>
        public static readonly string[] AudioNames = Enum.GetNames(typeof(CHGameController.CHAudio));
        /// <summary>
        /// Index i is the seat PlayerLocation{i}. Host.Owner maps a colour back to a seat letter by
        /// its index, so both arrays must keep the same seat order and must not repeat a colour.
        /// </summary>
        public static readonly Color[] LineColors = { new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 0.9f), new Color(0.2f, 0.7f, 0.3f), new Color(0.9f, 0.6f, 0.1f) };
        public static readonly Color[] FillColors = { new Color(1f, 0.6f, 0.6f), new Color(0.6f, 0.7f, 1f), new Color(0.6f, 0.9f, 0.6f), new Color(1f, 0.8f, 0.5f) };

        public static void Register()
        {
            Engine.RegisterScene("Menu", BuildMenu);
            Engine.RegisterScene("Gameplay", BuildGameplay);
        }

        private static void BuildMenu()
        {
            AudioSource click = Common();

            GameObject menu = new GameObject("Menu");
            CHMenuController controller = menu.AddComponent<CHMenuController>();
            // At this point the Canvas from Common is the only object with an Animator, so it is
            // the one found.
            controller.CanvasAnimator = GameObject.FindObjectOfType(typeof(Animator)) as Animator;

            controller.LoginPanel = Child(menu, "LoginPanel");
            Button(controller.LoginPanel, "PlayAsGuest", click, controller.PlayAsGuest);
            Button(controller.LoginPanel, "FacebookLogin", click, controller.FacebookLogin);

            // The menu panel starts hidden while the login panel is active.
            controller.MenuPanel = Child(menu, "MenuPanel", false);
            GameObject panel = controller.MenuPanel;
            controller.Name = Child(panel, "Name").AddComponent<Text>();
            controller.NameInput = Child(panel, "NameInput").AddComponent<InputField>();
            controller.ProfilePicture = Child(panel, "ProfilePicture").AddComponent<Image>();
            controller.ProfilePictureMask = controller.ProfilePicture.gameObject.AddComponent<Mask>();
            Button(panel, "StartOfflineGame", click, controller.StartOfflineGame);
            Button(panel, "StartMultiplayerGame", click, controller.StartMultiplayerGame);
            controller.ButtonNoAds = Button(panel, "DisableAds", click, controller.DisableAds);
            Button(panel, "RateUs", click, controller.RateUs);
            controller.ButtonSoundOn = Button(panel, "DisableSound", click, controller.DisableSound).gameObject;
            controller.ButtonSoundOff = Button(panel, "EnableSound", click, controller.EnableSound).gameObject;
            Button(panel, "WillDisplayProfile", click, controller.WillDisplayProfile);
            // Starting at -1 makes five buttons, SelectAvatar-1 to SelectAvatar3. The copy into
            // index gives each lambda its own value rather than the final value of the loop
            // variable.
            for (int i = -1; i < CHAvatarCount; i++)
            {
                int index = i;
                Button(panel, "SelectAvatar" + i, click, () => controller.SelectAvatar(index));
            }
            Button(panel, "SaveProfile", click, controller.SaveProfile);

            MenuController layout = new GameObject("MenuController").AddComponent<MenuController>();
            // Holder sits inside the menu panel, and the restore-purchase button inside Holder.
            layout.holder = Child(panel, "Holder");
            layout.restore = Button(layout.holder, "RestorePurchase", click, controller.RestorePurchase).gameObject;

            controller.NoNetworkPanel = Child(menu, "NoNetworkPanel", false);
            controller.BackgroundMusicPrefab = Engine.CreatePrefab("BackgroundMusic");
            // The clip name BackgroundMusic is what Host.Screen looks for to report playing music.
            controller.BackgroundMusicPrefab.AddComponent<AudioSource>().clip = new AudioClip("BackgroundMusic");
        }

        private static void BuildGameplay()
        {
            AudioSource click = Common();
            // One tile prefab serves both the board and the search grid.
            GameObject tilePrefab = TilePrefab();

            CHNetworkController network = new GameObject("NetworkController").AddComponent<CHNetworkController>();

            GameObject board = new GameObject("Grid");
            CHGrid grid = board.AddComponent<CHGrid>();
            grid.TilePrefab = tilePrefab;

            GameObject controllerObject = new GameObject("GameController");
            CHGameController controller = controllerObject.AddComponent<CHGameController>();
            List<GameObject> locations = new List<GameObject>();
            // Four seats, PlayerLocation0 to PlayerLocation3. Each gets the line and fill colours
            // at its own index.
            for (int i = 0; i < 4; i++)
            {
                GameObject location = Child(controllerObject, "PlayerLocation" + i);
                CHPlayerColors colors = location.AddComponent<CHPlayerColors>();
                colors.LineColor = LineColors[i];
                colors.FillColor = FillColors[i];
                locations.Add(location);
            }
            // These private fields are set by name through Set, as the scene file would.
            Set(controller, "grid", grid);
            Set(controller, "playerLocations", locations);
            Set(controller, "prefabPlayerLeft", PlayerPrefab("PlayerLeft"));
            Set(controller, "prefabPlayerRight", PlayerPrefab("PlayerRight"));
            Set(controller, "networkController", network);

            controller.SearchPanel = Child(controllerObject, "SearchPanel", false);
            controller.SearchPanel.AddComponent<Animator>();
            controller.SearchAudio = controller.SearchPanel.AddComponent<AudioSource>();
            controller.SearchAudio.clip = new AudioClip("Search");
            GameObject searchBoard = Child(controller.SearchPanel, "SearchGrid");
            searchBoard.transform.localPosition = new Vector3(2000, 0, 0);
            CHSearchGrid searchGrid = searchBoard.AddComponent<CHSearchGrid>();
            // The search grid is fixed at 3 by 3, with one colour image per seat.
            searchGrid.Rows = 3;
            searchGrid.Columns = 3;
            searchGrid.TilePrefab = tilePrefab;
            searchGrid.Images = new Image[4];
            for (int i = 0; i < 4; i++)
            {
                searchGrid.Images[i] = Child(controller.SearchPanel, "SearchColor" + i).AddComponent<Image>();
                searchGrid.Images[i].color = LineColors[i];
            }
            controller.SearchStartGameText = Child(controller.SearchPanel, "SearchStartGameText", false).AddComponent<Text>();
            Button(controller.SearchPanel, "StartGame", click, controller.StartGame);

            controller.QuitPanel = Child(controllerObject, "QuitPanel", false);
            Button(controller.QuitPanel, "QuitGame", click, controller.QuitGame);
            Button(controller.QuitPanel, "HideQuitPanel", click, controller.HideQuitPanel);
            controller.NoNetworkPanel = Child(controllerObject, "NoNetworkPanel", false);
            controller.DisconnectedPanel = Child(controllerObject, "DisconnectedPanel", false);

            controller.GOPanel = Child(controllerObject, "GOPanel", false);
            controller.GOPlayerScores = new CHPlayerScore[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject row = Child(controller.GOPanel, "PlayerScore" + i);
                CHPlayerScore score = row.AddComponent<CHPlayerScore>();
                score.NameField = Child(row, "Name").AddComponent<Text>();
                score.ScoreField = Child(row, "Score").AddComponent<Text>();
                score.ProfilePicture = Child(row, "Picture").AddComponent<Image>();
                controller.GOPlayerScores[i] = score;
            }
            Button(controller.GOPanel, "PlayAgain", click, controller.PlayAgain);
            controller.ShareButton = Button(controller.GOPanel, "ShareResults", click, controller.ShareResults);
            Button(controller.GOPanel, "QuitGame", click, controller.QuitGame);
            // ShowQuitPanel sits directly on the controller object, outside any panel.
            controller.QuitButton = Button(controllerObject, "ShowQuitPanel", click, controller.ShowQuitPanel);

            controller.Audio = controllerObject.AddComponent<AudioSource>();
            controller.AudioClips = Array.ConvertAll(AudioNames, n => new AudioClip(n));
        }

        // What both scenes hold: the canvas, the event manager, the avatars and the click sound
        private static AudioSource Common()
        {
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Animator>();
            Set(canvas.AddComponent<CHCanvas>(), "trigger", string.Empty);
            new GameObject("EventManager").AddComponent<EventManager>();
            // CHAvatarCount sprites named Avatar0, Avatar1 and so on. Host prints these names for
            // profile pictures and avatars.
            Sprite[] avatars = new Sprite[CHAvatarCount];
            for (int i = 0; i < avatars.Length; i++)
            {
                avatars[i] = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
                avatars[i].name = "Avatar" + i;
            }
            Set(new GameObject("Avatars").AddComponent<CHAvatar>(), "avatars", avatars);
            AudioSource click = new GameObject("ClickAudio").AddComponent<AudioSource>();
            click.clip = new AudioClip("ButtonClick");
            return click;
        }

        /// <summary>
        /// Sets both the number of avatar sprites and the upper bound of the SelectAvatar buttons.
        /// </summary>
        private const int CHAvatarCount = 4;

        // A tile: pivot top left, a background, four dots and four lines (inactive until drawn)
        private static GameObject TilePrefab()
        {
            GameObject tile = Engine.CreatePrefab("Tile");
            // A 100 by 100 tile with its pivot at the top left. Host.Tap's edge offsets are
            // measured from this corner.
            tile.transform.sizeDelta = new Vector2(100, 100);
            tile.transform.pivot = new Vector2(0, 1);
            CHTile controller = tile.AddComponent<CHTile>();
            // The background starts inactive and becomes a closed box when activated, which is
            // what Host reads.
            controller.Background = Child(tile, "Background", false).AddComponent<Image>();
            Button[] dots = new Button[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject dot = Child(tile, "Dot" + (CHDotIndex)i);
                dot.AddComponent<Image>();
                dots[i] = dot.AddComponent<Button>();
            }
            CHLine[] lines = new CHLine[4];
            for (int i = 0; i < 4; i++)
            {
                // Each line is named after its edge and starts inactive until drawn. Its private
                // edge field records which side of the tile it is.
                GameObject line = Child(tile, "Line" + (CHEdge)i, false);
                Image image = line.AddComponent<Image>();
                lines[i] = line.AddComponent<CHLine>();
                Set(lines[i], "Image", image);
                Set(lines[i], "edge", (CHEdge)i);
            }
            Set(controller, "Dots", dots);
            Set(controller, "Lines", lines);
            return tile;
        }

        private static GameObject PlayerPrefab(string name)
        {
            GameObject player = Engine.CreatePrefab(name);
            CHPlayer controller = player.AddComponent<CHPlayer>();
            Set(controller, "NameField", Child(player, "Name").AddComponent<Text>());
            Set(controller, "ScoreField", Child(player, "Score").AddComponent<Text>());
            Set(controller, "ProgressIndicator", Child(player, "Progress").AddComponent<Image>());
            Set(controller, "TurnIndicator", Child(player, "Turn").AddComponent<Image>());
            // The quit and search indicators start hidden. The rest of the player's parts start
            // active.
            Set(controller, "QuitIndicator", Child(player, "Quit", false).AddComponent<Image>());
            GameObject search = Child(player, "Search", false);
            search.AddComponent<Animator>();
            Set(controller, "SearchIndicator", search.AddComponent<Image>());
            controller.Picture = Child(player, "Picture").AddComponent<Image>();
            controller.PictureMask = controller.Picture.gameObject.AddComponent<Mask>();
            return player;
        }

        private static GameObject Child(GameObject parent, string name, bool active = true)
        {
            GameObject go = new GameObject(name);
            // The object is parented before being activated or deactivated, so its active state is
            // set under its final parent.
            go.transform.SetParent(parent.transform);
            go.SetActive(active);
            return go;
        }

        private static Button Button(GameObject parent, string method, AudioSource click, UnityAction action)
        {
            GameObject go = Child(parent, method);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            button.onClick.AddListener(action);
            go.AddComponent<CHButton>().Audio = click;
            return button;
        }

        // A serialized field that the script keeps private, as the scene file sets it
        private static void Set(object target, string field, object value)
        {
            // GetField with these flags finds only non-public instance fields declared on or
            // visible from the object's runtime type. A name that isn't found makes GetField
            // return null, and SetValue then throws.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
