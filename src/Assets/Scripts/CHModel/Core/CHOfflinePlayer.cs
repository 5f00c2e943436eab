/*
 * Drives a computer-controlled opponent for offline play. Tile events received through the
 * EventManager fill closableTiles. MakeSelection starts one MakeTurn coroutine that waits random
 * real-time delays, closes the collected tiles (except on Easy), picks a random free edge, and
 * then either switches the player or restarts this player's turn through CHGameController. Grid
 * and Player must be assigned, and Player must hold the turn, before anything happens. The
 * difficulty is read from CHRemoteSettings and read again whenever remote settings report updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace CHModel
{
	public class CHOfflinePlayer : MonoBehaviour
	{
		public CHGrid Grid { set; get; }

		public CHPlayer Player { set; get; }

		/// <summary>
		/// Tiles reported closable and not yet closed: TileDidBecomeClosable adds them, ignoring
		/// duplicates, and TileDidClose removes them.
		/// </summary>
		private List<CHTile> closableTiles;

		/// <summary>
		/// Stays Medium unless remote settings supply a value in the Easy..Hard range.
		/// </summary>
		private CHDifficulty difficulty = CHDifficulty.Medium;

		/// <summary>
		/// The list is created here because Unity runs Awake before OnEnable, which subscribes the
		/// handlers that use it.
		/// </summary>
		private void Awake()
		{
			closableTiles = new List<CHTile>();
			UpdateDifficultyLevel();
		}

		private void OnEnable()
		{
			EventManager.StartListening(CHRemoteSettings.HasUpdatesEvent, UpdateDifficultyLevel);
			
			CHTileEvent tileEvents = EventManager.TileEvents;
			tileEvents.StartListening(CHTile.DidBecomeClosableEvent, TileDidBecomeClosable);
			tileEvents.StartListening(CHTile.DidCloseEvent, TileDidClose);
		}

		private void OnDisable()
		{
			EventManager.StopListening(CHRemoteSettings.HasUpdatesEvent, UpdateDifficultyLevel);
			
			CHTileEvent tileEvents = EventManager.TileEvents;
			tileEvents.StopListening(CHTile.DidBecomeClosableEvent, TileDidBecomeClosable);
			tileEvents.StopListening(CHTile.DidCloseEvent, TileDidClose);
		}

		/// <summary>
		/// Stopping earlier coroutines first keeps at most one MakeTurn running on this component.
		/// </summary>
		public void MakeSelection()
		{
			if (!Grid || !Player || !Player.HasTurn)
			{
				return;
			}

			StopAllCoroutines();
			StartCoroutine(MakeTurn());
		}

		private IEnumerator MakeTurn()
		{
			if (!Grid || !Player)
			{
				yield break;
			}

			// On Easy this whole step is skipped, so available closes are left to the random move
			// below.
			if (difficulty != CHDifficulty.Easy)
			{
				float delayMin = CHRemoteSettings.NetworkOPBoxCloseDelayMin;
				float delayMax = CHRemoteSettings.NetworkOPBoxCloseDelayMax;
				float consecutiveDelayMin = CHRemoteSettings.NetworkOPConsecBoxCloseDelayMin;
				float consecutiveDelayMax = CHRemoteSettings.NetworkOPConsecBoxCloseDelayMax;

				if (closableTiles.Count > 0)
				{
					float delay = UnityEngine.Random.Range(delayMin, delayMax);
					yield return new WaitForSecondsRealtime(delay);
				}

				// Each pass takes the last element. CloseTile removes it through TileDidClose,
				// which is what ends the loop, and tiles the closable handler appends during the
				// waits are closed too.
				while (closableTiles.Count > 0)
				{
					CHTile closableTile = closableTiles[closableTiles.Count - 1];
					CloseTile(closableTile);

					float delay = UnityEngine.Random.Range(consecutiveDelayMin, consecutiveDelayMax);
					yield return new WaitForSecondsRealtime(delay);
				}
			}

			// Random pause of 0.5 to 5 s. The turn may pass during it, which the check below
			// catches.
			float waitTime = UnityEngine.Random.Range(0.5f, 5f);
			yield return new WaitForSecondsRealtime(waitTime);

			if (!Player.HasTurn)
			{
				yield break;
			}

			CHTile tile = null;
			CHLine line = null;
			CHEdge edge = CHEdge.Top;

			int tileCount = Grid.TileCount;

			// Each tile is visited once, starting at a random index and wrapping. For example,
			// with 9 tiles, 3 columns and start 7 the order is 7, 8, 0, 1 and so on, and index 7
			// maps to row 2, column 1. With zero tiles nothing is scanned and the fallback below
			// runs.
			int start = UnityEngine.Random.Range(0, tileCount);
			for (int i = 0; i < tileCount; i++)
			{
				int index = (start + i) % tileCount;
				int column = index % Grid.Columns;
				int row = index / Grid.Columns;

				tile = Grid.TileAt(row, column);

				if (!tile || tile.State == CHTileState.Closed)
				{
					tile = null;
					continue;
				}

				// Hard skips any tile that already has exactly two selected edges.
				if (difficulty == CHDifficulty.Hard && tile.NumberOfSelectedEdges == 2)
				{
					tile = null;
					continue;
				}

				// Four random edge draws that may repeat. If none of them hits a free line, line
				// stays null and the scan moves to the next tile.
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

				if (tile && line)
				{
					break;
				}
			}

			bool switchTurn = true;
			CHController.CHGameController gameController = CHController.CHGameController.Instance;

			if (tile && line)
			{
				SelectTileEdge(tile, edge);
			}
			else
			{
				// No free edge was found, so after 5 s the controller makes a random selection and
				// reports through switchTurn whether the turn should pass.
				yield return new WaitForSecondsRealtime(5f);
				gameController.MakeRandomSelection(false, out switchTurn);
			}

			// FindAll iterates over a new list, so CloseTile can remove entries from
			// closableTiles. Closing any tile here keeps the turn.
			foreach (CHTile closedTile in closableTiles.FindAll(t => t.State == CHTileState.Closed))
			{
				CloseTile(closedTile);
				switchTurn = false;
			}

			if (switchTurn)
			{
				gameController.SwitchPlayer();
			}
			else
			{
				// Keeping the turn is signalled as a PlayerTurnStarted event for this same player,
				// handed to the controller as if it came from the network.
				ExitGames.Client.Photon.Hashtable turn = new ExitGames.Client.Photon.Hashtable();
				turn[CHController.CHGameController.KeyPlayerIdentifier] = Player.Identifier;
				gameController.OnNetworkEvent((byte)CHController.CHEvent.PlayerTurnStarted, turn, Player.Identifier);
			}
		}

		/// <summary>
		/// A remote value that casts outside Easy..Hard is ignored and the current difficulty is
		/// kept.
		/// </summary>
		private void UpdateDifficultyLevel()
		{
			CHDifficulty diff = (CHDifficulty)CHRemoteSettings.OfflineDifficulty;

			if (diff >= CHDifficulty.Easy && diff <= CHDifficulty.Hard)
			{
				difficulty = diff;
			}
		}

		/// <summary>
		/// Missing or already selected lines are ignored. After the line is marked and the grid is
		/// told in the player's Color, the tile and its open neighbours are re-evaluated, because
		/// the line also borders the adjacent tile.
		/// </summary>
		private void SelectTileEdge(CHTile tile, CHEdge edge)
		{
			if (!tile)
			{
				return;
			}

			CHLine line = tile.LineAtEdge(edge);
			if (!line || line.Selected)
			{
				return;
			}

			line.MarkSelection(true);
			Grid.MakeSelection(tile.Index, edge, Player.Color);
			tile.EvaluateState();

			CHTile[] neighbours = new CHTile[] { tile.Top, tile.Right, tile.Bottom, tile.Left };

			foreach (CHTile neighbour in neighbours)
			{
				if (!neighbour || neighbour.State == CHTileState.Closed)
				{
					continue;
				}

				neighbour.EvaluateState();
			}
		}

		/// <summary>
		/// Drops the tile from closableTiles first and selects all its remaining free edges. It
		/// then adds one to the score and sends CloseTile with the tile index and the new score
		/// under this player's identifier.
		/// </summary>
		private void CloseTile(CHTile tile)
		{
			if (!tile)
			{
				return;
			}

			TileDidClose(tile);

			for (CHEdge edge = CHEdge.Top; edge <= CHEdge.Left; edge++)
			{
				CHLine line = tile.LineAtEdge(edge);

				if (!line || line.Selected)
				{
					continue;
				}

				SelectTileEdge(tile, edge);
			}

			Player.Score++;

			ExitGames.Client.Photon.Hashtable parameters = new ExitGames.Client.Photon.Hashtable();
			parameters[CHController.CHGameController.KeyTileIndex] = tile.Index;
			parameters[CHController.CHGameController.KeyScore] = Player.Score;

			CHController.CHGameController.Instance.OnNetworkEvent((byte)CHController.CHEvent.CloseTile, parameters, Player.Identifier);
		}

		private void TileDidBecomeClosable(CHTile tile)
		{
			if (!tile || closableTiles.Contains(tile))
			{
				return;
			}

			closableTiles.Add(tile);
		}

		private void TileDidClose(CHTile tile)
		{
			if (!tile || !closableTiles.Contains(tile))
			{
				return;
			}
			
			closableTiles.Remove(tile);
		}
	}
}
