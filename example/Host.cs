/*
 * Drives the game without a device. Start registers the scene builders, loads a scene and runs a
 * first frame. Run turns a command line into a button press, text entry, touch, wait, or a change
 * of the Facebook account or network reachability, and returns a usage or failure message instead
 * of acting when the input doesn't fit. Every action advances the engine through Frame, which
 * steps it by FrameSeconds and, in real-time mode, also sleeps that long. Screen then reads the
 * loaded objects back as text: panels, game buttons, ads, sound, menu or gameplay details and a
 * drawn board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using GoogleMobileAds.Api;
using CHController;
using CHModel;

namespace Dotlands.Example
{
    /// <summary>
    /// Plays the engine's part: starts a scene, runs frames, turns the commands into button presses and touches,
    /// and prints the screen as text.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// One frame is a twentieth of a second. Wait rounds up to whole frames: 0.12 seconds runs
        /// three frames, at t = 0, 0.05 and 0.10.
        /// </summary>
        public const float FrameSeconds = 0.05f;

        /// <summary>
        /// Read only by Frame. False runs frames as fast as the engine allows.
        /// </summary>
        private readonly bool realTime;

        /// <param name="realTime">whether frames keep pace with the wall clock, as on a device</param>
        public Host(bool realTime)
        {
            this.realTime = realTime;
        }

        /// <summary>Opens the first scene: Gameplay alone opens the two-player mode, as pressing Play on it would.</summary>
        public void Start(string scene)
        {
            // Registration has to come first, so that LoadScene finds a builder for the name.
            Scenes.Register();
            Engine.LoadScene(scene);
            RemoteSettings.ForceUpdate();
            // The scene gets one frame to react before the first Screen call reads it.
            Frame();
        }

        /// <summary>Runs one command line and returns what it says when it can't be done, else null.</summary>
        public string Run(string line)
        {
            // A limit of 2 keeps spaces inside the argument, so "type Ann Lee" gives "type" and
            // "Ann Lee". Spaces left over after the first word are removed by the Trim on the next
            // line.
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
            // An empty or unknown first word falls to default and returns the usage message.
            switch (words.Length > 0 ? words[0] : string.Empty)
            {
                case "click":
                    return Click(argument);
                case "type":
                    // Text always goes to the first InputField the engine lists. No field at all
                    // is reported instead of failing.
                    InputField field = Engine.Behaviours<InputField>().FirstOrDefault();
                    if (field == null)
                    {
                        return "no text field on the screen";
                    }
                    field.text = argument;
                    Frame();
                    return null;
                case "tap":
                    string[] at = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    int row, column;
                    CHEdge edge;
                    // Exactly three words are needed. The edge is parsed ignoring case, and
                    // Enum.TryParse also accepts a number such as "2" for the edge.
                    if (at.Length != 3 || !int.TryParse(at[0], out row) || !int.TryParse(at[1], out column) || !Enum.TryParse(at[2], true, out edge))
                    {
                        return "tap ROW COL top|right|bottom|left";
                    }
                    return Tap(row, column, edge);
                case "wait":
                    float seconds;
                    // The invariant culture makes "0.5" parse the same on every machine locale.
                    if (!float.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                    {
                        return "wait SECONDS";
                    }
                    Wait(seconds);
                    return null;
                case "account":
                    FB.Account = argument.Length > 0 ? argument : null;
                    return null;
                case "network":
                    // Any argument other than exactly "off" makes the network reachable again.
                    Application.internetReachability = argument == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    return null;
                default:
                    return "commands: click NAME, type TEXT, tap ROW COL top|right|bottom|left, wait SECONDS, account NAME, network on|off";
            }
        }

        /// <summary>Presses the button on the screen named after the method it calls.</summary>
        public string Click(string name)
        {
            // Buttons are matched by GameObject name, which Scenes sets to the called method. When
            // two buttons share a name, such as QuitGame on both QuitPanel and GOPanel, the first
            // one listed wins.
            Button button = Engine.Behaviours<Button>().FirstOrDefault(b => b.name == name);
            if (button == null)
            {
                return "no button " + name + " on the screen";
            }
            if (!button.interactable)
            {
                return name + " is not interactable";
            }
            // This calls the listeners directly, so the press doesn't depend on a touch position
            // or the event system. Two frames then run so that the effects of the handler show up
            // in Screen.
            button.onClick.Invoke();
            Frame();
            Frame();
            return null;
        }

        /// <summary>Touches the middle of a line of the board's tile: a Began frame, then an Ended frame.</summary>
        public string Tap(int row, int column, CHEdge edge)
        {
            // A missing board gives a null tile, which the next check reports as an unknown tile.
            CHTile tile = Board() ? Board().TileAt(row, column) : null;
            // Column is checked here as well as through TileAt, so a column outside 0 to Columns-1
            // is refused.
            if (!tile || column < 0 || column >= Board().Columns)
            {
                return "no tile " + row + " " + column + " on the screen";
            }
            RectTransform rect = (RectTransform)tile.transform;
            float w = rect.sizeDelta.x, h = rect.sizeDelta.y;
            // These are offsets from the tile's top-left pivot (y grows upward, so downward is
            // negative), in the order top, right, bottom, left. They are indexed by the edge's
            // integer value. Example: a 100 by 100 tile at (200, 500) tapped on its right edge is
            // touched at (300, 450).
            Vector2[] middles = { new Vector2(w / 2, 0), new Vector2(w, -h / 2), new Vector2(w / 2, -h), new Vector2(0, -h / 2) };
            Vector2 point = new Vector2(rect.position.x + middles[(int)edge].x, rect.position.y + middles[(int)edge].y);
            // A tap is three frames: a Began touch, then an Ended touch at the same point.
            Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = point } };
            Frame();
            Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = point } };
            Frame();
            // Clearing the touches keeps later frames from seeing the Ended touch again.
            Input.touches = new Touch[0];
            Frame();
            return null;
        }

        public void Wait(float seconds)
        {
            for (float t = 0; t < seconds; t += FrameSeconds)
            {
                Frame();
            }
        }

        public void Frame()
        {
            Engine.RunFrame(FrameSeconds);
            if (realTime)
            {
                // 0.05 seconds becomes a 50 ms sleep, so frames keep roughly the device pace.
                Thread.Sleep((int)(FrameSeconds * 1000));
            }
        }

        /// <summary>The board of the game, not the search panel's.</summary>
        public static CHGrid Board()
        {
            // CHSearchGrid is also a CHGrid, so the search panel's grid is skipped explicitly.
            return Engine.Behaviours<CHGrid>().FirstOrDefault(g => !(g is CHSearchGrid));
        }

        /// <summary>The players in the order of their seats, with their letters A to D.</summary>
        public static List<KeyValuePair<char, CHPlayer>> Players()
        {
            List<KeyValuePair<char, CHPlayer>> players = new List<KeyValuePair<char, CHPlayer>>();
            foreach (CHPlayer player in Engine.Behaviours<CHPlayer>())
            {
                string seat = player.transform.parent != null ? player.transform.parent.name : string.Empty;
                // The seat letter comes from the last digit of the parent's name:
                // "PlayerLocation2" gives 'A' + 2 = 'C'. A player whose parent lacks that prefix
                // gets '?', which sorts before 'A'.
                char letter = seat.StartsWith("PlayerLocation") ? (char)('A' + seat[seat.Length - 1] - '0') : '?';
                players.Add(new KeyValuePair<char, CHPlayer>(letter, player));
            }
            return players.OrderBy(p => p.Key).ToList();
        }

        // The letter of the seat whose colours these are
        private static char Owner(Color color, Color[] colors)
        {
            // Matching is by exact colour equality against the array. Index 1 gives 'B', and a
            // colour that isn't listed gives '?'.
            int index = Array.IndexOf(colors, color);
            return index < 0 ? '?' : (char)('A' + index);
        }

        /// <summary>The screen as text.</summary>
        public string Screen()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine("== " + Engine.SceneName + " ==");
            // A panel is any object whose name ends in "Panel", unless it carries a Button.
            IEnumerable<string> panels = Engine.Behaviours<Transform>().Where(t => t.name.EndsWith("Panel") && t.GetComponent<Button>() == null).Select(t => t.name);
            s.AppendLine("Panels: " + string.Join(", ", panels));
            // Only buttons with a CHButton are listed, which leaves out the plain Buttons on the
            // tile dots.
            IEnumerable<string> buttons = Engine.Behaviours<Button>().Where(b => b.GetComponent<CHButton>() != null).Select(b => b.name + (b.interactable ? string.Empty : " (not interactable)"));
            // Distinct merges buttons that share a name, such as the two QuitGame buttons.
            s.AppendLine("Buttons: " + string.Join(", ", buttons.Distinct()));
            Animator canvas = Engine.Behaviours<Animator>().FirstOrDefault(a => a.name == "Canvas");
            if (canvas != null && canvas.WasTriggered("Tall"))
            {
                s.AppendLine("Canvas: Tall");
            }
            s.AppendLine("Ads: banner " + (BannerView.Showing ? "showing" : "hidden") + (InterstitialAd.Showing ? ", interstitial showing" : string.Empty)
                + "; games since last ad " + CHPlayerPreferences.GamesPlayedSinceLastAd);
            string sound = CHPlayerPreferences.SoundEnabled ? "on" : "off";
            AudioSource music = Engine.Behaviours<AudioSource>().FirstOrDefault(a => a.clip != null && a.clip.name == "BackgroundMusic");
            s.AppendLine("Sound: " + sound + (music != null && music.isPlaying ? ", music playing" : string.Empty));
            // Every scene other than Menu is described as gameplay.
            if (Engine.SceneName == "Menu")
            {
                MenuScreen(s);
            }
            else
            {
                GameplayScreen(s);
            }
            if (FB.SharedLink != null)
            {
                s.AppendLine("Shared: " + FB.SharedLink);
            }
            if (Application.OpenedURL != null)
            {
                s.AppendLine("Opened: " + Application.OpenedURL);
            }
            return s.ToString();
        }

        private static void MenuScreen(StringBuilder s)
        {
            CHMenuController menu = Engine.Behaviours<CHMenuController>().FirstOrDefault();
            if (menu == null)
            {
                return;
            }
            // Shows "none" while the picture is inactive or has no sprite, and "profile picture"
            // for a sprite with a null name.
            string picture = menu.ProfilePicture.gameObject.activeSelf && menu.ProfilePicture.sprite != null ? menu.ProfilePicture.sprite.name ?? "profile picture" : "none";
            s.AppendLine("Name: " + menu.Name.text + "; name field: " + menu.NameInput.text + "; picture: " + picture);
        }

        private static void GameplayScreen(StringBuilder s)
        {
            CHGameController game = Engine.Behaviours<CHGameController>().FirstOrDefault();
            if (game == null)
            {
                return;
            }
            s.AppendLine("Mode: " + CHGameController.GameMode + "; state: " + game.GameState);
            foreach (KeyValuePair<char, CHPlayer> pair in Players())
            {
                CHPlayer p = pair.Value;
                // Because of how the ternary groups, a searching player shows only "searching".
                // Other players get "left" if unavailable, plus TURN and, when visible, their
                // progress truncated to a percent (0.427 gives 42%).
                string state = p.IsSearching ? " searching" : (p.IsAvailable ? string.Empty : " left")
                    + (p.HasTurn ? " TURN" + (p.IsProgressVisible ? " " + (int)(p.Progress * 100) + "%" : string.Empty) : string.Empty);
                string avatar = p.Picture.gameObject.activeSelf && p.Picture.sprite != null ? " avatar " + p.Picture.sprite.name : string.Empty;
                s.AppendLine(pair.Key + " " + p.Name + (p.IsScoreVisible ? " score " + p.Score : string.Empty) + avatar + state);
            }
            if (game.GOPanel.activeSelf)
            {
                // Score rows with an empty name are skipped, so a two-player result lists two
                // entries.
                s.AppendLine("Results: " + string.Join(", ", game.GOPlayerScores.Where(r => r.Name.Length > 0).Select(r => r.Name + " " + r.Score)));
            }
            if (game.SearchPanel.activeSelf)
            {
                CHSearchGrid search = Engine.Behaviours<CHSearchGrid>().FirstOrDefault();
                s.AppendLine("Searching for players" + (search != null ? ", grid lines drawn: " + LinesDrawn(search) : string.Empty));
            }
            CHGrid grid = Board();
            // The board is drawn only once the grid has created tiles.
            if (grid != null && grid.TileCount > 0)
            {
                Board(s, grid);
            }
        }

        /// <summary>How many lines of the grid are drawn, a line two boxes share counted once.</summary>
        public static int LinesDrawn(CHGrid grid)
        {
            // The set holds each CHLine object once. A line reached from two tiles counts once
            // when both tiles hold the same object.
            HashSet<CHLine> lines = new HashSet<CHLine>();
            for (int i = 0; i < grid.TileCount; i++)
            {
                // Index i maps to row i / Columns and column i % Columns: with 3 columns, i = 4 is
                // row 1, column 1.
                CHTile tile = grid.TileAt(i / grid.Columns, i % grid.Columns);
                // Steps through the edge values from Top to Left inclusive, in enum order.
                for (CHEdge edge = CHEdge.Top; edge <= CHEdge.Left; edge++)
                {
                    if (tile.LineAtEdge(edge).Selected)
                    {
                        lines.Add(tile.LineAtEdge(edge));
                    }
                }
            }
            return lines.Count;
        }

        // Dots '+', a drawn line shows the letter of the player whose colour it has, a closed box that of its owner
        private static void Board(StringBuilder s, CHGrid grid)
        {
            s.Append("   ");
            for (int c = 0; c < grid.Columns; c++)
            {
                s.Append("  " + c + " ");
            }
            s.AppendLine();
            // There are Rows + 1 lines of dots. Each uses the top edges of tile row r, except the
            // last, which uses the bottom edges of the last row. With 2 rows: r = 0 and 1 use top
            // edges, r = 2 uses bottom edges.
            for (int r = 0; r <= grid.Rows; r++)
            {
                s.Append("   +");
                for (int c = 0; c < grid.Columns; c++)
                {
                    CHTile tile = grid.TileAt(Math.Min(r, grid.Rows - 1), c);
                    CHLine line = tile.LineAtEdge(r < grid.Rows ? CHEdge.Top : CHEdge.Bottom);
                    // A drawn line shows the lower-case letter of the seat whose LineColors entry
                    // it matches.
                    s.Append(line.Selected ? "-" + char.ToLower(Owner(line.Color, Scenes.LineColors)) + "-+" : "   +");
                }
                s.AppendLine();
                if (r == grid.Rows)
                {
                    break;
                }
                s.Append(" " + r + " ");
                // There are Columns + 1 vertical lines per row. The last one is the Right edge of
                // the last tile.
                for (int c = 0; c <= grid.Columns; c++)
                {
                    CHTile tile = grid.TileAt(r, Math.Min(c, grid.Columns - 1));
                    CHLine line = tile.LineAtEdge(c < grid.Columns ? CHEdge.Left : CHEdge.Right);
                    s.Append(line.Selected ? char.ToLower(Owner(line.Color, Scenes.LineColors)) : ' ');
                    if (c < grid.Columns)
                    {
                        // A box counts as closed while its Background is active. It shows the
                        // upper-case letter of the matching FillColors seat.
                        bool closed = tile.Background.gameObject.activeSelf;
                        s.Append(closed ? " " + Owner(tile.Background.color, Scenes.FillColors) + " " : "   ");
                    }
                }
                s.AppendLine();
            }
        }
    }
}
