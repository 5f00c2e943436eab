/*
 * Plays games against the computer player through Host and checks its moves, turn timing, the
 * effect of remote settings, and restarting. ThreeLines readies a box one line short of closing by
 * drawing on the board directly, so the computer's next move can close it. Play.DrawAllBut fills
 * the board except for chosen lines. Waiting is done with host.Wait, and durations are measured
 * with Engine.Time.
 */
using System.Linq;
using UnityEngine;
using CHController;
using CHModel;
using Dotlands.Example;
using Xunit;

namespace Dotlands.Tests
{
    public class ComputerTests
    {
        // Three lines of a box drawn the way the grid draws a line from elsewhere
        private static CHTile ThreeLines(int row, int column)
        {
            CHTile tile = Host.Board().TileAt(row, column);
            foreach (CHEdge edge in new[] { CHEdge.Top, CHEdge.Left, CHEdge.Bottom })
            {
                Host.Board().MakeSelection(tile.Index, edge, Scenes.LineColors[0]);
            }
            // State is evaluated once, after all three lines are drawn; GridTests shows that three
            // drawn edges give CanClose.
            tile.EvaluateState();
            return tile;
        }

        [Fact]
        public void ComputerClosesBoxesFirstTimerRunsDownAndTheGameEnds()
        {
            Host host = Play.FromMenu("StartOfflineGame");
            CHPlayer a = Play.Player('A'), b = Play.Player('B');
            Assert.NotNull(b.GetComponent<CHOfflinePlayer>());
            host.Wait(5);
            Assert.InRange(a.Progress, 0.8f, 0.95f);

            CHTile box = ThreeLines(5, 5);
            // A's line at 0,0 closes nothing, so the turn passes to B. Within 12 s B closes box
            // 5,5 for one point and its fill colour. Six lines are then drawn: three from
            // ThreeLines, A's line, B's closing line and one more by B, who moves again before A
            // gets the turn.
            host.Tap(0, 0, CHEdge.Top);
            host.Wait(0.2f);
            Assert.True(b.HasTurn);
            host.Wait(12);
            Assert.True(a.HasTurn);
            Assert.Equal(1, b.Score);
            Assert.Equal(b.FillColor, box.Background.color);
            Assert.Equal(6, Host.LinesDrawn(Host.Board()));

            // A now draws nothing. The loop polls every half second until a seventh line appears
            // or 50 s pass. The line must appear 30 to 46 s later, when A's turn runs out, and 0.2
            // s after that B has the turn.
            float start = Engine.Time;
            while (Host.LinesDrawn(Host.Board()) == 6 && Engine.Time - start < 50)
            {
                host.Wait(0.5f);
            }
            Assert.Equal(7, Host.LinesDrawn(Host.Board()));
            Assert.InRange(Engine.Time - start, 30f, 46f);
            host.Wait(0.2f);
            Assert.True(b.HasTurn);

            Play.PlayToResults(host);
            // The results list puts the higher scorer first. On a tie, OrderByDescending keeps A
            // first.
            Assert.Equal(new[] { a, b }.OrderByDescending(p => p.Score).First().Name, Play.Game.GOPlayerScores[0].Name);
        }

        [Fact]
        public void ComputerTriesOtherBoxesWhenItsPicksHitDrawnLines()
        {
            Host host = Play.FromMenu("StartOfflineGame", ("OfflineDifficulty", 1));
            host.Tap(0, 0, CHEdge.Top);
            // Left open: the outer left and right lines, each its box's last, and the four lines of box 2,2
            Play.DrawAllBut((row, column, edge) => (column == 0 && edge == CHEdge.Left) || (column == 5 && edge == CHEdge.Right)
                || System.Math.Abs(row - 2) + System.Math.Abs(column - 2) <= 1);
            // The loop runs until B has 12 boxes, which matches the twelve boxes of columns 0 and
            // 5 that each lack only their outer line. It fails if more than 5.3 s pass without a
            // new line, so B must keep moving even when its picks hit lines that are already
            // drawn.
            int lines = Host.LinesDrawn(Host.Board());
            float last = Engine.Time;
            while (Play.Player('B').Score < 12)
            {
                Assert.InRange(Engine.Time - last, 0f, 5.3f);
                host.Wait(0.1f);
                if (Host.LinesDrawn(Host.Board()) > lines)
                {
                    lines = Host.LinesDrawn(Host.Board());
                    last = Engine.Time;
                }
            }
        }

        [Fact]
        public void RemoteSettingsApplyOnUpdateAndReachTheComputer()
        {
            // Remote values take effect through ForceUpdate. MaximumPlayersPerGame is clamped: 7
            // reads as 4 and 1 reads as 2. NetworkOfflinePlayerNames is parsed as name:avatar
            // pairs separated by semicolons.
            Host host = Play.Open("Menu");
            RemoteSettings.Values["MaximumPlayersPerGame"] = 7;
            RemoteSettings.Values["NetworkOfflinePlayerNames"] = "Ann:1;Bob:3";
            RemoteSettings.Values["OfflineDifficulty"] = 1;
            RemoteSettings.Values["PlayerTurnDuration"] = 30f;
            RemoteSettings.ForceUpdate();
            Assert.Equal(4, CHRemoteSettings.MaximumPlayersPerGame);
            Assert.Equal(30f, CHRemoteSettings.PlayerTurnDuration);
            Assert.Equal(new[] { "Ann", "Bob" }, CHRemoteSettings.NetworkOfflinePlayerNames.Select(p => p.Name));
            Assert.Equal(new[] { 1, 3 }, CHRemoteSettings.NetworkOfflinePlayerNames.Select(p => p.AvatarIndex));
            RemoteSettings.Values["MaximumPlayersPerGame"] = 1;
            RemoteSettings.ForceUpdate();
            Assert.Equal(2, CHRemoteSettings.MaximumPlayersPerGame);

            host.Click("PlayAsGuest");
            host.Click("StartOfflineGame");
            // The new game's turn manager uses PlayerTurnDuration, 30 here. Difficulty rises to 3
            // only after the game has started, yet the computer still closes the readied box
            // within 12 s, so the change reaches a computer that is already playing.
            Assert.Equal(30f, Engine.Behaviours<PunTurnManager>().Single().TurnDuration);
            CHTile box = ThreeLines(5, 5);
            RemoteSettings.Values["OfflineDifficulty"] = 3;
            RemoteSettings.ForceUpdate();
            host.Tap(0, 0, CHEdge.Top);
            host.Wait(12);
            Assert.Equal(1, Play.Player('B').Score);
            Assert.Equal(Play.Player('B').FillColor, box.Background.color);
        }

        [Fact]
        public void EasyComputerGameEnds()
        {
            // Even at difficulty 1 a whole game ends: all 36 tiles exist and none is left open.
            Host host = Play.FromMenu("StartOfflineGame", ("OfflineDifficulty", 1));
            Play.PlayToResults(host);
            Assert.Equal(36, Host.Board().TileCount);
            Assert.False(Host.Board().HasOpenTiles);
        }

        [Fact]
        public void PlayAgainStartsAFreshGameAgainstTheComputer()
        {
            Host host = Play.FromMenu("StartOfflineGame");
            Play.PlayToResults(host);
            // Whoever holds the turn when results show still holds it after a full turn duration
            // plus one second, so the timer stops passing turns after the game ends.
            CHPlayer holder = Play.Player('A').HasTurn ? Play.Player('A') : Play.Player('B');
            host.Wait(CHRemoteSettings.PlayerTurnDuration + 1);
            Assert.True(holder.HasTurn);
            host.Click("PlayAgain");
            // The 1.1 s wait covers an interstitial's one-second close, in case one shows.
            host.Wait(1.1f);
            Assert.False(Play.Game.GOPanel.activeSelf);
            Assert.Equal(0, Host.LinesDrawn(Host.Board()));
            Assert.Equal(0, Host.Board().TileAt(0, 0).NumberOfSelectedEdges);
            Assert.True(Play.Player('A').HasTurn);
            Assert.Equal(0, Play.Player('B').Score);
            Assert.NotNull(Play.Player('B').GetComponent<CHOfflinePlayer>());
            // A second full game shows that the restarted game can also end.
            Play.PlayToResults(host);
        }
    }
}
