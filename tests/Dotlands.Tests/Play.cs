using System;
using System.Linq;
using ExitGames.Client.Photon;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using CHController;
using CHModel;
using Dotlands.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dotlands.Tests
{
    /// <summary>Opens a scene on a fresh engine through the example's scene code, as a first launch would.</summary>
    public static class Play
    {
        /// <summary>
        /// Resets every piece of static state (engine, prefs, cloud, Facebook, remote settings and
        /// purchases) before starting, so no test sees another's state. Tests share these statics,
        /// which is why parallel runs are disabled for the assembly.
        /// </summary>
        public static Host Open(string scene, CHGameMode mode = CHGameMode.TwoPlayers)
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            PhotonCloud.Reset();
            FB.LogOut();
            FB.Account = null;
            RemoteSettings.Values.Clear();
            UnityPurchasing.ClearPaid();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.platform = RuntimePlatform.Android;
            CHGameController.GameMode = mode;
            // A fixed screen size gives every test the same layout.
            UnityEngine.Screen.width = 1440;
            UnityEngine.Screen.height = 2960;
            Host host = new Host(false);
            host.Start(scene);
            return host;
        }

        /// <summary>Opens the menu, the remote-settings service answers with these values, then guest and this button.</summary>
        public static Host FromMenu(string button, params (string key, object value)[] settings)
        {
            Host host = Open("Menu");
            foreach ((string key, object value) in settings)
            {
                RemoteSettings.Values[key] = value;
            }
            // The values are stored first so that the forced update delivers them to the menu.
            RemoteSettings.ForceUpdate();
            host.Click("PlayAsGuest");
            host.Click(button);
            return host;
        }

        public static CHGameController Game
        {
            get { return CHGameController.Instance; }
        }

        public static CHMenuController Menu
        {
            get { return Engine.Behaviours<CHMenuController>().Single(); }
        }

        /// <summary>
        /// Single throws when the letter has no seat or matches more than one.
        /// </summary>
        public static CHPlayer Player(char letter)
        {
            return Host.Players().Single(p => p.Key == letter).Value;
        }

        public static bool Drawn(int row, int column, CHEdge edge)
        {
            return Host.Board().TileAt(row, column).LineAtEdge(edge).Selected;
        }

        /// <summary>Draws every line of the board that the filter doesn't leave open, as lines drawn elsewhere, then evaluates every box.</summary>
        public static void DrawAllBut(Func<int, int, CHEdge, bool> open)
        {
            // i counts lines, four per tile, with i / 4 as the tile and i % 4 as the edge. For
            // example, i = 27 on 6 columns is tile 6, row 1, column 0, edge 3. This relies on the
            // CHEdge values being 0 to 3.
            CHGrid grid = Host.Board();
            for (int i = 0; i < grid.TileCount * 4; i++)
            {
                if (!open(i / 4 / grid.Columns, i / 4 % grid.Columns, (CHEdge)(i % 4)))
                {
                    grid.MakeSelection(i / 4, (CHEdge)(i % 4), Color.white);
                }
            }
            // Tiles are evaluated only after every line is drawn, so a box closed by a neighbour's
            // line is still counted.
            for (int i = 0; i < grid.TileCount; i++)
            {
                grid.TileAt(i / grid.Columns, i % grid.Columns).EvaluateState();
            }
        }

        /// <summary>Taps the first line of the board not drawn yet, row by row.</summary>
        public static void TapOpenLine(Host host)
        {
            CHGrid grid = Host.Board();
            for (int r = 0; r < grid.Rows; r++)
            {
                for (int c = 0; c < grid.Columns; c++)
                {
                    foreach (CHEdge edge in new[] { CHEdge.Top, CHEdge.Left, CHEdge.Bottom, CHEdge.Right })
                    {
                        // An inner bottom or right edge is the same line as the next tile's top or
                        // left, which was already checked. So only outer bottom and right edges
                        // are taken here.
                        bool inner = (edge == CHEdge.Bottom && r < grid.Rows - 1) || (edge == CHEdge.Right && c < grid.Columns - 1);
                        if (!inner && !Drawn(r, c, edge))
                        {
                            host.Tap(r, c, edge);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>The local player (A; both on one device) taps open lines on its turns until the results show.</summary>
        public static void PlayToResults(Host host)
        {
            // The 5000 cap stops a stuck game from looping forever and lets the assertion below
            // fail instead. In TwoPlayers mode both seats are local, so any enabled turn is
            // tapped.
            for (int i = 0; i < 5000 && !Game.GOPanel.activeSelf; i++)
            {
                if (CHTile.UserInteractionEnabled && (Player('A').HasTurn || CHGameController.GameMode == CHGameMode.TwoPlayers))
                {
                    TapOpenLine(host);
                }
                else
                {
                    host.Wait(0.5f);
                }
            }
            Assert.True(Game.GOPanel.activeSelf, "the game did not end");
            host.Wait(0.1f);
        }

        // The properties a client of this game sets for itself: its player's, flat and under "playerProperties"
        public static Hashtable Properties(string name, int avatar)
        {
            // The same values appear both flat and nested under "playerProperties".
            Hashtable own = new Hashtable { { "name", name }, { "avatar", avatar }, { "fbidentifier", string.Empty }, { "score", 0 }, { "available", true }, { "turn", false } };
            Hashtable properties = new Hashtable { { "playerProperties", own } };
            foreach (var pair in own)
            {
                properties[pair.Key] = pair.Value;
            }
            return properties;
        }
    }
}
