/*
 * Plays online games against other clients run by the test through PhotonCloud: it lists rooms,
 * adds and removes players, raises events to the local client, and reads back what the local
 * client sent from SentEvents. The local client is the master when it has to create the room, and
 * a joiner when a prepared room is on the list. OpenOnline sets the room size and opens the
 * search. Data builds event payloads, and Sent returns the latest sent event with a given code.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using CHController;
using CHModel;
using Dotlands.Example;
using Xunit;

namespace Dotlands.Tests
{
    public class OnlineTests
    {
        private static Host OpenOnline(int playersPerGame = 2)
        {
            Host host = Play.FromMenu("StartMultiplayerGame", ("MaximumPlayersPerGame", playersPerGame));
            // The 0.2 s wait comes before the test reads PhotonNetwork.room.
            host.Wait(0.2f);
            return host;
        }

        private static Hashtable Data(string key, object value, string key2 = null, object value2 = null)
        {
            // The second pair is added only when key2 is given, so a one-pair payload holds a
            // single entry.
            Hashtable data = new Hashtable { { key, value } };
            if (key2 != null)
            {
                data[key2] = value2;
            }
            return data;
        }

        private static PhotonCloud.SentEvent Sent(CHEvent code)
        {
            // Last returns the most recent match. It throws when no event with that code was sent,
            // which fails the test.
            return PhotonCloud.SentEvents.Last(e => e.Code == (byte)code);
        }

        [Fact]
        public void MasterCreatesTheRoomStartsWhenFullAndWinsWhenTheOtherLeaves()
        {
            Host host = OpenOnline();
            // Alone in a new room, the local client is master and seat B searches, while the
            // search grid draws lines during the wait.
            Room room = PhotonNetwork.room;
            Assert.Equal(1, room.PlayerCount);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.True(Play.Game.SearchPanel.activeSelf);
            Assert.True(Play.Player('B').IsSearching);
            host.Wait(2);
            Assert.True(Host.LinesDrawn(Engine.Behaviours<CHSearchGrid>().Single()) > 0);

            // When a second player joins a two-player room, the master closes the room and fills
            // seat B from the player's properties. It then sends StartGame to the others only,
            // with A to move.
            PhotonPlayer mona = PhotonCloud.AddPlayer("Mona", Play.Properties("Mona", 2));
            host.Wait(0.1f);
            CHPlayer a = Play.Player('A'), b = Play.Player('B');
            Assert.Equal("Mona", b.Name);
            Assert.Equal(2, b.AvatarIndex);
            Assert.False(b.IsSearching);
            Assert.False(room.IsOpen);
            Assert.False(Play.Game.SearchPanel.activeSelf);
            Assert.True(a.HasTurn);
            Assert.Equal(ReceiverGroup.Others, Sent(CHEvent.StartGame).Options.Receivers);

            // A's tap is sent as PlayerMadeSelection with the tile index and edge, and
            // PlayerTurnStarted names the other player. After that, taps are disabled.
            host.Tap(0, 0, CHEdge.Top);
            Hashtable selection = (Hashtable)Sent(CHEvent.PlayerMadeSelection).Content;
            Assert.Equal(0, selection["tileIndex"]);
            Assert.Equal(CHEdge.Top, selection["edge"]);
            Assert.Equal(mona.ID, ((Hashtable)Sent(CHEvent.PlayerTurnStarted).Content)["playerIdentifier"]);
            host.Wait(0.1f);
            Assert.True(b.HasTurn);
            Assert.False(CHTile.UserInteractionEnabled);

            foreach (CHEdge edge in new[] { CHEdge.Top, CHEdge.Left, CHEdge.Bottom, CHEdge.Right })
            {
                // The remote player draws all four lines of tile 35, which is row 5, column 5
                // (5*6+5), then sends CloseTile with a score. The lines take the player's colour
                // and the box takes its fill colour.
                PhotonCloud.RaiseEvent(mona, (byte)CHEvent.PlayerMadeSelection, Data("tileIndex", 35, "edge", edge));
            }
            PhotonCloud.RaiseEvent(mona, (byte)CHEvent.CloseTile, Data("tileIndex", 35, "score", 1));
            CHTile box = Host.Board().TileAt(5, 5);
            Assert.Equal(b.Color, box.LineAtEdge(CHEdge.Right).Color);
            Assert.Equal(b.FillColor, box.Background.color);
            Assert.Equal(1, b.Score);

            host.Wait(0.1f);
            // When the only opponent leaves, its seat becomes unavailable and the game ends with
            // the local player ranked first and the win sound playing.
            PhotonCloud.RemovePlayer(mona);
            host.Wait(0.2f);
            Assert.False(b.IsAvailable);
            Assert.True(Play.Game.GOPanel.activeSelf);
            Assert.Equal(a.Name, Play.Game.GOPlayerScores[0].Name);
            Assert.Equal("GameWon", Play.Game.Audio.clip.name);
        }

        [Fact]
        public void JoinerTakesTheRoomsPlayersAndTheMastersTurnsThenQuits()
        {
            Host host = Play.Open("Menu");
            PhotonPlayer master = new PhotonPlayer("Mona", Play.Properties("Mona", 1));
            // The prepared room already has a master, so the local client joins it as a
            // non-master, and seat B takes the master's name and avatar right away.
            Room room = PhotonCloud.AddRoom("CHDL1234", 2, master);
            host.Click("PlayAsGuest");
            host.Click("StartMultiplayerGame");
            host.Wait(0.2f);
            Assert.Same(room, PhotonNetwork.room);
            Assert.False(PhotonNetwork.isMasterClient);
            CHPlayer a = Play.Player('A'), b = Play.Player('B');
            Assert.Equal("Mona", b.Name);
            Assert.Equal(1, b.AvatarIndex);
            Assert.False(b.IsSearching);

            // The joiner waits for the master's StartGame and PlayerTurnStarted. Selections from
            // the master draw in seat B's colour; tile 7 is row 1, column 1 (1*6+1).
            PhotonCloud.RaiseEvent(master, (byte)CHEvent.StartGame, Data("playerOrder", new[] { master.ID, PhotonNetwork.player.ID }));
            PhotonCloud.RaiseEvent(master, (byte)CHEvent.PlayerTurnStarted, Data("playerIdentifier", master.ID));
            host.Wait(0.1f);
            Assert.False(Play.Game.SearchPanel.activeSelf);
            Assert.True(b.HasTurn);
            Assert.False(CHTile.UserInteractionEnabled);
            PhotonCloud.RaiseEvent(master, (byte)CHEvent.PlayerMadeSelection, Data("tileIndex", 7, "edge", CHEdge.Left));
            Assert.Equal(b.Color, Host.Board().TileAt(1, 1).LineAtEdge(CHEdge.Left).Color);

            // Once the turn reaches the local player, its tap is followed by PlayerTurnEnded
            // carrying its own ID.
            PhotonCloud.RaiseEvent(master, (byte)CHEvent.PlayerTurnStarted, Data("playerIdentifier", PhotonNetwork.player.ID));
            Assert.True(a.HasTurn);
            host.Tap(2, 2, CHEdge.Top);
            Assert.Equal(PhotonNetwork.player.ID, ((Hashtable)Sent(CHEvent.PlayerTurnEnded).Content)["playerIdentifier"]);

            // Quitting disconnects and returns to the menu. The cloud removes the local player,
            // leaving the master alone in the room.
            host.Click("ShowQuitPanel");
            host.Click("QuitGame");
            Assert.Equal("Menu", Engine.SceneName);
            Assert.False(PhotonNetwork.connected);
            Assert.Equal(1, room.PlayerCount);
        }

        [Fact]
        public void APlayerWhoLeavesOnItsTurnLosesTheTurnMark()
        {
            Host host = Play.Open("Menu");
            PhotonPlayer master = new PhotonPlayer("Mona", Play.Properties("Mona", 1));
            PhotonPlayer leo = new PhotonPlayer("Leo", Play.Properties("Leo", 3));
            PhotonCloud.AddRoom("CHDL3456", 3, master, leo);
            host.Click("PlayAsGuest");
            host.Click("StartMultiplayerGame");
            host.Wait(0.2f);
            // The order puts the leaving player on turn. Its turn indicator is a private field
            // read by reflection, and after the player leaves the indicator must be hidden and the
            // seat unavailable.
            PhotonCloud.RaiseEvent(master, (byte)CHEvent.StartGame, Data("playerOrder", new[] { master.ID, leo.ID, PhotonNetwork.player.ID }));
            PhotonCloud.RaiseEvent(master, (byte)CHEvent.PlayerTurnStarted, Data("playerIdentifier", leo.ID));
            CHPlayer left = Host.Players().Single(p => p.Value.Name == "Leo").Value;
            Assert.True(left.HasTurn);
            PhotonCloud.RemovePlayer(leo);
            host.Wait(0.1f);
            Image turn = (Image)typeof(CHPlayer).GetField("TurnIndicator", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(left);
            Assert.False(left.IsAvailable);
            Assert.False(turn.gameObject.activeSelf);
        }

        [Fact]
        public void WhileWaitingSeatsFollowPlayersAndTheMasterMayStartEarly()
        {
            // With room size 3, seats fill in join order and the search text asks for one more
            // player. After NetworkRoomWaitDuration the master is offered an early start.
            Host host = OpenOnline(3);
            PhotonPlayer mona = PhotonCloud.AddPlayer("Mona", Play.Properties("Mona", 0));
            Assert.Equal("Mona", Play.Player('B').Name);
            Assert.True(Play.Player('C').IsSearching);
            Assert.Contains("one more player", Play.Game.SearchStartGameText.text);
            Animator search = Play.Game.SearchPanel.GetComponent<Animator>();
            host.Wait(CHRemoteSettings.NetworkRoomWaitDuration + 0.1f);
            Assert.True(search.GetBool("DisplayStartGame"));

            // A player who leaves during the wait empties its seat again and withdraws the
            // early-start offer.
            PhotonCloud.RemovePlayer(mona);
            Assert.True(Play.Player('B').IsSearching);
            Assert.False(search.GetBool("DisplayStartGame"));

            PhotonCloud.AddPlayer("Leo", Play.Properties("Leo", 3));
            // Starting early with two players closes the room and keeps only seats A and B, with
            // the later joiner in B.
            host.Click("StartGame");
            host.Wait(0.1f);
            Assert.False(PhotonNetwork.room.IsOpen);
            Assert.Equal(new[] { 'A', 'B' }, Host.Players().Select(p => p.Key));
            Assert.Equal("Leo", Play.Player('B').Name);
            Assert.True(Play.Player('A').HasTurn);
        }

        [Fact]
        public void APlayerWhoLeavesWhileWaitingIsLeftOutOfTheTurnOrder()
        {
            Host host = OpenOnline(4);
            PhotonPlayer mona = PhotonCloud.AddPlayer("Mona", Play.Properties("Mona", 0));
            PhotonPlayer leo = PhotonCloud.AddPlayer("Leo", Play.Properties("Leo", 3));
            // The order sent with StartGame lists only the players still in the room, local player
            // first, so the next turn goes to the remaining joiner.
            PhotonCloud.RemovePlayer(mona);
            host.Click("StartGame");
            int[] order = (int[])((Hashtable)Sent(CHEvent.StartGame).Content)["playerOrder"];
            Assert.Equal(new[] { PhotonNetwork.player.ID, leo.ID }, order);

            host.Wait(0.1f);
            host.Tap(0, 0, CHEdge.Top);
            Assert.Equal(leo.ID, ((Hashtable)Sent(CHEvent.PlayerTurnStarted).Content)["playerIdentifier"]);
        }

        [Fact]
        public void WhenTheMasterLeavesWhileWaitingTheJoinerBecomesMaster()
        {
            Host host = Play.Open("Menu");
            RemoteSettings.Values["MaximumPlayersPerGame"] = 3;
            RemoteSettings.ForceUpdate();
            PhotonPlayer master = new PhotonPlayer("Mona", Play.Properties("Mona", 1));
            PhotonCloud.AddRoom("CHDL2345", 3, master);
            host.Click("PlayAsGuest");
            host.Click("StartMultiplayerGame");
            host.Wait(0.2f);
            // When the master leaves, the cloud makes the lowest remaining ID master, which is the
            // local client. The order check then expects the new joiner's ID to be one above the
            // local ID.
            PhotonCloud.RemovePlayer(master);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.True(Play.Player('B').IsSearching);

            PhotonCloud.AddPlayer("Leo", Play.Properties("Leo", 3));
            host.Click("StartGame");
            int[] order = (int[])((Hashtable)Sent(CHEvent.StartGame).Content)["playerOrder"];
            Assert.Equal(new[] { PhotonNetwork.player.ID, PhotonNetwork.player.ID + 1 }, order);
        }

        [Fact]
        public void WhenNobodyJoinsAComputerPlayerPosesAsOnline()
        {
            Host host = Play.Open("Menu");
            // A short wait setting and two names let the computer fill-in take seat B. Each try
            // sleeps 500 ms of real time to pass the 0.5 s setting, then checks for a configured
            // name. Otherwise it quits and searches again, up to 30 times.
            RemoteSettings.Values["NetworkOfflinePlayerWaitDuration"] = 0.5f;
            RemoteSettings.Values["NetworkOfflinePlayerNames"] = "Ann:1;Bob:3";
            RemoteSettings.ForceUpdate();
            host.Click("PlayAsGuest");
            for (int i = 0; i < 30; i++)
            {
                host.Click("StartMultiplayerGame");
                host.Wait(0.2f);
                Assert.True(Play.Player('B').IsSearching);
                Thread.Sleep(500);
                host.Wait(0.2f);
                if (Play.Player('B').Name == "Ann" || Play.Player('B').Name == "Bob")
                {
                    break;
                }
                host.Click("ShowQuitPanel");
                host.Click("QuitGame");
            }
            CHPlayer b = Play.Player('B');
            // The fill-in keeps the avatar paired with its name and runs as a computer player in
            // Photon offline mode, and the game plays to the end with A moving first.
            Assert.Equal(b.Name == "Ann" ? 1 : 3, b.AvatarIndex);
            Assert.NotNull(b.GetComponent<CHOfflinePlayer>());
            Assert.True(PhotonNetwork.offlineMode);
            Assert.False(Play.Game.SearchPanel.activeSelf);
            Assert.True(Play.Player('A').HasTurn);
            Play.PlayToResults(host);
        }
    }
}
