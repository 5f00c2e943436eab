/*
 * Checks CHGrid and CHTile directly, without playing: how tiles are built and linked, how shared
 * lines and tile state follow selections, and how GetRandomOpenTile finds the last open line. Each
 * test opens Gameplay first so that a board and its tile prefab exist.
 */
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
            // Neighbours share one line object. Tile 2,3's right line is tile 2,4's left line, its
            // bottom is tile 3,3's top, and the neighbour links point back to it.
            Assert.Same(tile.LineAtEdge(CHEdge.Right), grid.TileAt(2, 4).LineAtEdge(CHEdge.Left));
            Assert.Same(tile.LineAtEdge(CHEdge.Bottom), grid.TileAt(3, 3).LineAtEdge(CHEdge.Top));
            Assert.Same(tile, grid.TileAt(2, 4).Left);
            Assert.Same(tile, grid.TileAt(3, 3).Top);

            CHTile right = tile.Right;
            // The loop draws Top, Right, Bottom and Left in enum order: three lines give CanClose
            // and four give Closed. Right is the shared line, so the neighbour starts with one
            // edge selected. Adding its top makes two (Open), and its bottom makes three
            // (CanClose).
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

        [Fact]
        public void ANonSquareGridFindsAndLinksTilesByRowAndColumn()
        {
            Play.Open("Gameplay");
            CHGrid grid = new GameObject("Grid").AddComponent<CHGrid>();
            grid.TilePrefab = Host.Board().TilePrefab;
            grid.Rows = 2;
            grid.Columns = 3;
            // A 2 by 3 grid numbers its tiles row by row, so row 1, column 2 is 1*3+2 = 5.
            grid.ConstructTiles();
            Assert.Equal(5, grid.TileAt(1, 2).Index);
            Assert.Same(grid.TileAt(0, 0), grid.TileAt(1, 0).Top);
            Assert.Same(grid.TileAt(1, 1), grid.TileAt(1, 2).Left);
        }

        [Fact]
        public void TheRandomOpenTileIsFoundWhenOnlyOneIsLeft()
        {
            Play.Open("Gameplay");
            Play.DrawAllBut((row, column, edge) => row == 5 && column == 5 && edge == CHEdge.Right);
            // With a single line left, ten random picks must each find tile 5,5 and its right
            // edge.
            for (int i = 0; i < 10; i++)
            {
                CHTile tile;
                CHEdge edge;
                Host.Board().GetRandomOpenTile(out tile, out edge);
                Assert.Same(Host.Board().TileAt(5, 5), tile);
                Assert.Equal(CHEdge.Right, edge);
            }
        }
    }
}
