using UnityEngine;
using CHModel;
using Dotlands.Example;
using Xunit;

namespace Dotlands.Tests
{
    public class GridTests
    {
        [Fact]
        public void ConstructedTilesShareLinesAndCloseWhenAllFourAreDrawn()
        {
            Play.Open("Gameplay");
            CHGrid grid = Host.Board();
            Assert.Equal(36, grid.TileCount);
            CHTile tile = grid.TileAt(2, 3);
            Assert.Same(tile.LineAtEdge(CHEdge.Right), grid.TileAt(2, 4).LineAtEdge(CHEdge.Left));
            Assert.Same(tile.LineAtEdge(CHEdge.Bottom), grid.TileAt(3, 3).LineAtEdge(CHEdge.Top));
            Assert.Same(tile, grid.TileAt(2, 4).Left);
            Assert.Same(tile, grid.TileAt(3, 3).Top);

            CHTile right = tile.Right;
            for (CHEdge edge = CHEdge.Top; edge <= CHEdge.Left; edge++)
            {
                tile.MakeSelection(edge, Color.white);
                tile.EvaluateState();
                right.EvaluateState();
                Assert.Equal(edge == CHEdge.Left ? CHTileState.Closed : edge == CHEdge.Bottom ? CHTileState.CanClose : CHTileState.Open, tile.State);
            }
            Assert.Equal(1, right.NumberOfSelectedEdges);
            right.MakeSelection(CHEdge.Top, Color.white);
            right.EvaluateState();
            Assert.Equal(CHTileState.Open, right.State);
            right.MakeSelection(CHEdge.Bottom, Color.white);
            right.EvaluateState();
            Assert.Equal(CHTileState.CanClose, right.State);
        }
    }
}
