/*
 * Builds a Rows × Columns board of CHTile objects from a prefab, places them on a grid, and links
 * each one to its left and top neighbours. Tiles are stored row-major, so index = row * Columns +
 * column. Closed tiles are tracked by index, fed both by direct CloseTile calls and by the
 * tile-closed event received while the grid is enabled. HasOpenTiles compares that list with the
 * tile count. Awake must create the lists before ConstructTiles runs, and Reset reopens every
 * tile.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CHModel
{
  public class CHGrid : MonoBehaviour
  {
    private List<CHTile> tiles;
    /// <summary>
    /// Each closed tile index appears at most once here, which keeps the HasOpenTiles count
    /// comparison valid.
    /// </summary>
    protected List<int> closedTileIndices;

    public int Rows = 6;
    public int Columns = 6;
    public Vector2 Offset;
    public Vector2 Spacing;
    public GameObject TilePrefab;

    public int TileCount
    {
      get { return tiles.Count; }
    }

    public bool HasOpenTiles
    {
      get { return tiles.Count != closedTileIndices.Count; }
    }

    protected void Awake()
    {
      tiles = new List<CHTile>();
      closedTileIndices = new List<int>();
    }

    protected void Start()
    {
    }

    void OnEnable()
    {
      Debug.Log("Started listening to event " + CHTile.DidCloseEvent);
      // Subscribing in OnEnable and unsubscribing in OnDisable means a disabled grid ignores close
      // events.
      EventManager.TileEvents.StartListening(CHTile.DidCloseEvent, TileDidClose);
    }

    protected void OnDisable()
    {
      Debug.Log("Stopped listening to event " + CHTile.DidCloseEvent);
      EventManager.TileEvents.StopListening(CHTile.DidCloseEvent, TileDidClose);
    }

    public CHTile TileAt(int row, int column)
    {
      // A negative row or column gives null. An index not yet added also gives null, which
      // ConstructTiles relies on while tiles are still being built.
      int index = (row < 0 || column < 0) ? -1 : (row * Columns + column);
      return (index >= 0 && index < TileCount) ? tiles[index] : null;
    }

    public void ConstructTiles()
    {
      // Building happens only once. Later calls do nothing while tiles exist.
      if (tiles.Count > 0)
      {
        return;
      }

      // User interaction is switched off for the build and restored afterwards.
      CHTile.UpdateUserInteractionState(false);

      Vector2 tileSize = Vector2.zero;
      for (int r = 0; r < Rows; ++r)
      {
        for (int c = 0; c < Columns; ++c)
        {
          GameObject tileObject = (GameObject)GameObject.Instantiate(TilePrefab, gameObject.transform);
          RectTransform tileTransform = tileObject.GetComponent<RectTransform>();
          // The size is taken from the first instantiated tile and used for every position.
          if (tileSize == Vector2.zero)
          {
            tileSize = tileTransform.sizeDelta;
          }

          Vector3 position = Vector2.zero;
          // With tile size 100, spacing 10 and offset 5, column 2 gets x = 200 + 20 + 5 = 225. Row
          // 2 gets y = -225, because rows run downward.
          position.x = c * tileSize.x + c * Spacing.x + Offset.x;
          position.y = -(r * tileSize.y + r * Spacing.y + Offset.y);
          tileTransform.anchoredPosition = position;

          CHTile tileController = tileObject.GetComponent<CHTile>();
          if (tileController) {
            // The loop is row-major, so the left and top neighbours already exist. Each shared
            // edge is linked once, from the later tile.
            CHTile leftTile = TileAt(r, c - 1);
            if (leftTile) {
              tileController.LinkLeftTile(leftTile);
            }
            CHTile topTile = TileAt(r - 1, c);
            if (topTile) {
              tileController.LinkTopTile(topTile);
            }
            tiles.Add(tileController);
            // Index matches the row-major position that TileAt and GetRandomOpenTile use.
            tileController.Index = r * Columns + c;
          }
        }
      }

      // Sibling order is reversed so earlier tiles draw on top. With 36 tiles, tile 0 gets sibling
      // index 35 and tile 35 gets 0.
      int siblingIndex = TileCount;
      foreach (CHTile tile in tiles)
      {
        tile.gameObject.transform.SetSiblingIndex(--siblingIndex);
      }

      CHTile.ReverteUserInteractionState();
    }

    public void Reset()
    {
      if (TileCount == 0)
      {
        return;
      }
      foreach (CHTile tile in tiles)
      {
        tile.Reset();
      }
      closedTileIndices.Clear();
    }

    public void MakeSelection(int tileIndex, CHEdge edge, Color color)
    {
      int tileCount = TileCount;
      if (tileCount == 0 || (tileIndex < 0 || tileIndex >= tileCount))
      {
        return;
      }

      CHTile tile = tiles[tileIndex];
      tile.MakeSelection(edge, color);
    }

    public void CloseTile(int tileIndex, Color color)
    {
      int tileCount = TileCount;
      if (tileCount == 0 || (tileIndex < 0 || tileIndex >= tileCount))
      {
        return;
      }

      CHTile tile = tiles[tileIndex];
      tile.Close(color);
      // The index is recorded directly rather than through the event, so this works even while the
      // grid is disabled.
      tile.EvaluateState();
      TileDidClose(tile);
    }

    public void GetRandomOpenTile(out CHTile Tile, out CHEdge Edge)
    {
      CHTile tile = null;
      CHLine line = null;
      CHEdge edge = CHEdge.Top;

      int tileCount = TileCount;

      if (tileCount == 0)
      {
        Tile = null;
        Edge = CHEdge.Top;
        return;
      }

      // The scan starts at a random index and wraps around, visiting every tile once. With 36
      // tiles and start 30, the order is 30–35, then 0–29.
      int start = Random.Range(0, tileCount);
      for (int i = 0; i < tileCount; i++)
      {
        int index = (start + i) % tileCount;
        int row = index / Columns;
        int column = index % Columns;
        tile = TileAt(row, column);
        // Closed tiles and positions with no tile are skipped.
        if (!tile || tile.State == CHTileState.Closed)
        {
          tile = null;
          continue;
        }
        // Edges 0–3 are tried as CHEdge values in order, and the first line that is not selected
        // wins.
        for (int e = 0; e < 4; e++)
        {
          line = tile.LineAtEdge((CHEdge)e);
          if (!line || line.Selected)
          {
            line = null;
            continue;
          }
          edge = (CHEdge)e;
          if (line)
          {
            break;
          }
        }
        // The scan stops at the first tile that is not closed. Edge is the first free edge found,
        // or Top if there is none. If no open tile exists, Tile is null.
        if (tile)
        {
          break;
        }
      }

      Tile = tile;
      Edge = edge;
    }

    private void TileDidClose(CHTile tile)
    {
      if (!tile)
      {
        return;
      }
      // The Contains check stops one tile from being counted twice when both CloseTile and the
      // event report it.
      if (!closedTileIndices.Contains(tile.Index))
      {
        closedTileIndices.Add(tile.Index);
      }
    }
  }
}
