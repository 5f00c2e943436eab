/*
 * Plays a self-running animation on a CHGrid. While the component is enabled, a coroutine
 * repeatedly marks a random free edge and colours the selection with the next Images entry in
 * rotation. It closes tiles that complete and calls Reset once no open tiles remain. Disabling
 * stops the coroutine, and enabling again resets the grid, rebuilds the tiles and starts over.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace CHModel
{
	public class CHSearchGrid : CHGrid
	{
		public Image[] Images;

		private int currentColorIndex;

		private void Awake()
		{
			base.Awake();
			currentColorIndex = 0;
		}

		private void Start()
		{
			base.Start();
		}

		private void OnEnable()
		{
			Reset();
			StartAnimation();
		}

		private void OnDisable()
		{
			StopAllCoroutines();
		}

		private void StartAnimation()
		{
			ConstructTiles();
			StartCoroutine(UpdateAnimation());
		}

		private IEnumerator UpdateAnimation()
		{
			// A static setting, so it turns off user interaction for every CHTile.
			CHTile.UserInteractionEnabled = false;

			yield return new WaitForSecondsRealtime(1f);

			while (HasOpenTiles)
			{
				CHTile tile = null;
				CHLine line = null;
				CHEdge edge = CHEdge.Top;

				int tileCount = TileCount;

				int tileIndex = -1;

				// Up to tileCount random draws, which may repeat. The first open tile found ends
				// the search even if no free edge was drawn for it, in which case nothing is
				// marked this round.
				for (int i = 0; i < tileCount; i++)
				{
					int index = UnityEngine.Random.Range(0, tileCount);
					int column = index % Columns;
					int row = index / Columns;

					tile = TileAt(row, column);
					
					if (!tile || tile.State == CHTileState.Closed)
					{
						tile = null;
						continue;
					}

					tileIndex = tile.Index;

					for (int j = 0; j < 4; j++)
					{
						int edgeInt = UnityEngine.Random.Range(0, 4);
						line = tile.LineAtEdge((CHEdge)edgeInt);

						if (!line || line.Selected)
						{
							line = null;
							continue;
						}

						edge = (CHEdge)edgeInt;

						if (line)
						{
							break;
						}
					}

					if (tile)
					{
						break;
					}
				}

				if (tile && line)
				{
					line.MarkSelection(true);
					yield return new WaitForSecondsRealtime(0.3f);

					// With Images empty the line is still marked but no selection is drawn. With
					// three images the index cycles 0, 1, 2, 0.
					if (currentColorIndex < Images.Length)
					{
						bool tileWasClosable = tile.State == CHTileState.CanClose;

						MakeSelection(tileIndex, edge, Images[currentColorIndex].color);
						tile.EvaluateState();

						// Only a tile that was CanClose before this edge and is Closed after it
						// gets painted and recorded.
						if (tileWasClosable && tile.State == CHTileState.Closed)
						{
							CloseTile(tileIndex, Images[currentColorIndex].color);
							TileHasClosed(tile);
						}

						CHTile[] neighbours = new CHTile[] { tile.Top, tile.Right, tile.Bottom, tile.Left };

						// The loop stops after the first neighbour that closes, so at most one
						// neighbour is painted per edge.
						foreach (CHTile neighbour in neighbours)
						{
							if (!neighbour || neighbour.State == CHTileState.Closed)
							{
								continue;
							}

							neighbour.EvaluateState();
							
							if (neighbour.State == CHTileState.Closed)
							{
								CloseTile(neighbour.Index, Images[currentColorIndex].color);
								TileHasClosed(neighbour);
								break;
							}
						}
					}

					currentColorIndex++;
					currentColorIndex = currentColorIndex >= Images.Length ? 0 : currentColorIndex;
				}

				yield return new WaitForSecondsRealtime(0.2f);

				// When the board is full, pauses, calls Reset, and pauses again before the loop
				// condition is checked.
				if (!HasOpenTiles)
				{
					yield return new WaitForSecondsRealtime(0.3f);

					Reset();

					yield return new WaitForSecondsRealtime(0.5f);
				}
			}
		}

		/// <summary>
		/// Records the index in the inherited closedTileIndices, skipping duplicates.
		/// </summary>
		private void TileHasClosed(CHTile tile)
		{
			if (!tile)
			{
				return;
			}

			if (!closedTileIndices.Contains(tile.Index))
			{
				closedTileIndices.Add(tile.Index);
			}
		}
	}
}
