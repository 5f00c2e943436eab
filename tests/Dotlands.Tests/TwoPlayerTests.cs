/*
 * Plays two-player games on one device through Play, covering turn order, scoring, the results
 * panel, sharing and the quit panel. Each test opens a fresh Gameplay scene, and Play.Open resets
 * the engine and preferences, so no state carries between tests.
 */
using System.Linq;
using UnityEngine;
using CHController;
using CHModel;
using Dotlands.Example;
using Xunit;

namespace Dotlands.Tests
{
    public class TwoPlayerTests
    {
        [Fact]
        public void TapsDrawInTurnAndClosingBoxesScoresAndKeepsTheTurn()
        {
            Host host = Play.Open("Gameplay");
            CHPlayer a = Play.Player('A'), b = Play.Player('B');
            Assert.True(a.HasTurn);

            host.Tap(0, 0, CHEdge.Top);
            Assert.Equal(a.Color, Host.Board().TileAt(0, 0).LineAtEdge(CHEdge.Top).Color);
            Assert.True(b.HasTurn);
            // B taps the line A already drew; the tap is ignored and the turn stays with B.
            host.Tap(0, 0, CHEdge.Top);
            Assert.True(b.HasTurn);
            host.Tap(0, 0, CHEdge.Left);
            Assert.Equal(b.Color, Host.Board().TileAt(0, 0).LineAtEdge(CHEdge.Left).Color);
            // From here taps alternate A, B, A, B and close nothing, so the turn comes back to A
            // with both top boxes three-sided.
            host.Tap(0, 1, CHEdge.Top);
            host.Tap(0, 1, CHEdge.Right);
            host.Tap(0, 1, CHEdge.Bottom);
            host.Tap(0, 0, CHEdge.Bottom);
            Assert.True(a.HasTurn);
            Assert.Equal(0, a.Score + b.Score);

            // The right edge of (0,0) is also the left edge of (0,1), so this one line closes both
            // boxes: A scores 2 and taps again.
            host.Tap(0, 0, CHEdge.Right);
            Assert.Equal(2, a.Score);
            Assert.True(a.HasTurn);
            Assert.Equal(a.FillColor, Host.Board().TileAt(0, 1).Background.color);
            Assert.True(Host.Board().TileAt(0, 0).Background.gameObject.activeSelf);
            // This line closes no box, so the turn passes to B.
            host.Tap(1, 0, CHEdge.Left);
            Assert.True(b.HasTurn);
        }

        [Fact]
        public void LastBoxShowsResultsWinnerFirstAndCountsTheGame()
        {
            Host host = Play.Open("Gameplay");
            Play.PlayToResults(host);
            CHPlayer a = Play.Player('A'), b = Play.Player('B');
            // On a tie, A counts as the winner.
            CHPlayer winner = a.Score >= b.Score ? a : b, loser = winner == a ? b : a;
            // Every box is scored exactly once, so the sum is the default board's box count.
            Assert.Equal(36, a.Score + b.Score);
            Assert.Equal(winner.Name, Play.Game.GOPlayerScores[0].Name);
            Assert.Equal(winner.Score.ToString(), Play.Game.GOPlayerScores[0].Score);
            Assert.Equal(loser.Name, Play.Game.GOPlayerScores[1].Name);
            // The sound follows the outcome for the local player A.
            Assert.Equal(winner == a ? "GameWon" : "GameLost", Play.Game.Audio.clip.name);
            Assert.Equal(1, CHPlayerPreferences.GamesPlayedSinceLastAd);
            Assert.False(Play.Game.QuitButton.gameObject.activeSelf);
        }

        [Fact]
        public void ShareResultsSharesTheLocalPlayersScore()
        {
            Host host = Play.Open("Gameplay");
            Play.PlayToResults(host);
            host.Click("ShareResults");
            Assert.Contains("I scored " + Play.Player('A').Score + " points.", Facebook.Unity.FB.SharedLink);
        }

        [Fact]
        public void QuitPanelPausesTouchesAndQuitGoesToTheMenu()
        {
            Host host = Play.Open("Gameplay");
            host.Click("ShowQuitPanel");
            // While the quit panel is showing, board taps are dropped.
            host.Tap(0, 0, CHEdge.Top);
            Assert.False(Play.Drawn(0, 0, CHEdge.Top));
            host.Click("HideQuitPanel");
            Assert.False(Play.Game.QuitPanel.activeSelf);
            host.Tap(0, 0, CHEdge.Top);
            Assert.True(Play.Drawn(0, 0, CHEdge.Top));

            host.Click("ShowQuitPanel");
            host.Click("QuitGame");
            Assert.Equal("Menu", Engine.SceneName);
        }
    }
}
