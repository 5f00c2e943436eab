/*
 * Runs one dots-and-boxes style match in one of three modes: two players sharing the device
 * (TwoPlayers), one player against a computer-driven offline player (SinglePlayer), or any other
 * mode, which plays networked through the network controller. The GameUpdate coroutine is a
 * per-frame state machine on GameState, while user actions, tile-close events and network
 * callbacks change that state. Players live in a dictionary keyed by identifier, where negative
 * keys hold "searching" placeholder seats until real players fill them, and playerList holds the
 * turn order. In networked play the master client decides whose turn comes next. Each local action
 * is broadcast and also passed straight to OnNetworkEvent, so the sender runs the same handling as
 * everyone else.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using CHModel;
using CHNetwork;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace CHController
{
	/// <summary>
	/// Also receives room and player callbacks as INetworkDelegate, and turn-timer callbacks as
	/// IPunTurnManagerCallbacks, from the network controller.
	/// </summary>
	public class CHGameController : MonoBehaviour, INetworkDelegate, IPunTurnManagerCallbacks
	{
		/// <summary>
		/// Keys for the Hashtables carried by network events and by room and player properties.
		/// </summary>
		private const string KeyColor = "color";
		public const string KeyTileIndex = "tileIndex";
		private const string KeyEdge = "edge";
		public const string KeyPlayerIdentifier = "playerIdentifier";
		public const string KeyScore = "score";
		private const string KeyPlayerProperties = "playerProperties";
		private const string KeyPlayerOrder = "playerOrder";

		/// <summary>
		/// Static, so the chosen mode is shared by every instance; Start and Reset branch on it.
		/// </summary>
		public static CHGameMode GameMode = CHGameMode.TwoPlayers;

		/// <summary>
		/// Each value is cast to an index into AudioClips by PlayAudio, so the clip array must
		/// follow this declaration order.
		/// </summary>
		public enum CHAudio : byte
		{
			ButtonClick,
			PlayerJoined,
			PlayerLeft,
			PlayerTurn,
			GameWon,
			GameLost,
			TileClosed,
			PlayerSelection
		}

		public CHGameState GameState { get; set; }
		//identifier of the player for whom the turn is going to start now
		private int currentPlayerIdentifier;
		/// <summary>
		/// Indexes the dictionary directly, so it throws if currentPlayerIdentifier is not a
		/// current key.
		/// </summary>
		public CHPlayer CurrentPlayer { get { return players[currentPlayerIdentifier]; } }
		public int PlayerCount { get { return players.Count; } }

		private static CHGameController instance;
		/// <summary>
		/// Lazily looks up the first active controller in the scene; if none exists it logs an
		/// error and returns null.
		/// </summary>
		public static CHGameController Instance
		{
			get
			{
				if (!instance)
				{
					instance = FindObjectOfType(typeof(CHGameController)) as CHGameController;

					if (!instance)
						Debug.LogError("There needs to be one active CHGameController script on a GameObject in your scene.");
				}
				return instance;
			}
		}

		/// <summary>
		/// Overwritten in Awake from remote settings; sets the room capacity and how many
		/// placeholder seats are created.
		/// </summary>
		private int maximumPlayersPerGame = 2;
		/// <summary>
		/// Counts room-creation failures; OnNetworkCreateRoomFailed stops retrying once it reaches
		/// 5, and successful creation or Reset sets it back to zero.
		/// </summary>
		private byte networkOperationFailureCount;

		#region Inspector Properties

		[SerializeField]
		private CHGrid grid;
		[SerializeField]
		private List<GameObject> playerLocations;
		[SerializeField]
		private GameObject prefabPlayerLeft;
		[SerializeField]
		private GameObject prefabPlayerRight;

		#endregion

		/// <summary>
		/// In TwoPlayers mode the keys are 0 and 1. In the other modes the local player starts at
		/// key 0 and is re-keyed to its network identifier on joining, while placeholders use keys
		/// -1 to -(maximumPlayersPerGame - 1).
		/// </summary>
		private Dictionary<int, CHPlayer> players;
		/// <summary>
		/// Turn order used by PlayerTurnEnded. The master builds it as players join, and other
		/// clients rebuild it from the order sent with the StartGame event.
		/// </summary>
		private List<CHPlayer> playerList;
		/// <summary>
		/// Ranked by EvaluateResults and read by DisplayGameOverDialog.
		/// </summary>
		private List<CHPlayer> results;
		private CHPlayer localPlayer;

		//other player which account for remaining number of players
		private CHOfflinePlayer offlinePlayer;

		//application start time
		private DateTime startTime;
		[SerializeField]
		private CHNetworkController networkController;

		#region Visual Components

		public GameObject SearchPanel;
		public GameObject QuitPanel;
		public GameObject NoNetworkPanel;
		public GameObject DisconnectedPanel;

		public Text SearchStartGameText;

		public GameObject GOPanel;
		public CHPlayerScore[] GOPlayerScores;

		public AudioSource Audio;
		public AudioClip[] AudioClips;
		public AudioSource SearchAudio;

		public Button ShareButton;
		public Button QuitButton;

		#endregion

		// Init 
		private void Awake()
		{
			this.players = new Dictionary<int, CHPlayer>();
			this.playerList = new List<CHPlayer>();
			this.results = new List<CHPlayer>();
			this.localPlayer = null;
			this.offlinePlayer = null;
			this.startTime = DateTime.UtcNow;

			// Read here rather than in the field initializer so the value comes from remote
			// settings at runtime.
			this.maximumPlayersPerGame = CHRemoteSettings.MaximumPlayersPerGame;
		}

		private void Start()
		{
			// Creates the player objects before the mode branches, because AddOfflinePlayer and
			// CreateRoom need localPlayer and the placeholder seats.
			InitializePlayer();
			if (grid)
			{
				grid.ConstructTiles();
			}

			if (GameMode == CHGameMode.TwoPlayers)
			{
				GameState = CHGameState.StartGame;
			}
			else if (GameMode == CHGameMode.SinglePlayer)
			{
				GameState = CHGameState.EnterRoom;
				// The turn manager and listener are set up before AddOfflinePlayer, which creates
				// an offline room through the same controller.
				this.networkController.AddTurnManager(this);
				this.networkController.RegisterListener(this);
				AddOfflinePlayer();
			}
			else
			{
				this.networkController.AddTurnManager(this);
				GameState = CHGameState.EnterRoom;
				this.networkController.RegisterListener(this);
				// Only connects here; joining a room waits for OnNetworkReady.
				this.networkController.Connect();
				if (SearchPanel && !SearchPanel.activeSelf)
				{
					SearchPanel.SetActive(true);
					SetSearchAudioEnabled(true);
				}
			}

			// The state machine runs for the lifetime of this component.
			StartCoroutine(GameUpdate());
		}

		private void OnEnable()
		{
			// Must stay paired with the StopListening calls in OnDisable so handlers are not left
			// on a disabled controller.
			EventManager.TileEvents.StartListening(CHTile.DidCloseEvent, TileDidClose);
			EventManager.StartListening(CHAdController.InterstitialDidCloseEvent, InterstitialDidClose);
		}

		private void OnDisable()
		{
			EventManager.TileEvents.StopListening(CHTile.DidCloseEvent, TileDidClose);
			EventManager.StopListening(CHAdController.InterstitialDidCloseEvent, InterstitialDidClose);
		}

		// Update is called once per frame
		IEnumerator GameUpdate()
		{
			// Handles at most one state transition per frame, because each pass ends with yield
			// return null.
			while (true)
			{
				switch (GameState)
				{
					case CHGameState.StartGame:
						if (GameMode == CHGameMode.TwoPlayers)
						{
							// In shared-device play, player 0 always moves first.
							currentPlayerIdentifier = 0;
							CurrentPlayer.HasTurn = true;
							CHTile.UserInteractionEnabled = true;
						}

						if (SearchPanel && SearchPanel.activeSelf)
						{
							SearchPanel.SetActive(false);
							SetSearchAudioEnabled(false);
						}

						// Keys are collected first, because removing from the dictionary while
						// enumerating it would throw.
						List<int> list = new List<int>();
						foreach (int k in players.Keys)
						{
							CHPlayer p = players[k];
							if (p)
							{
								p.IsScoreVisible = true;
								if (p.IsSearching)
								{
									list.Add(k);
								}
							}
						}

						foreach (int k in list)
						{
							CHPlayer p = players[k];
							players.Remove(k);
							if (p && p.gameObject)
							{
								// Seats that are still searching when the game starts were never
								// filled, so their objects are destroyed.
								DestroyImmediate(p.gameObject);
							}
						}

						GameState = CHGameState.WaitForPlayerInput;
						break;
					case CHGameState.WaitForPlayers:
						// Only a lone player with no offline opponent can time out. For example,
						// with a wait duration of 30 and startTime set when the room was created,
						// the offline player is added on the first frame at least 30 seconds
						// later.
						if (!offlinePlayer && playerList.Count == 1)
						{
							DateTime now = DateTime.UtcNow;
							double timeElapsed = now.Subtract(startTime).TotalSeconds;
							if (timeElapsed >= CHRemoteSettings.NetworkOfflinePlayerWaitDuration)
							{
								AddOfflinePlayer();
							}
						}
						break;
					case CHGameState.WaitForPlayerInput:
						if (GameMode != CHGameMode.TwoPlayers && CurrentPlayer.HasTurn)
						{
							// Fraction of the turn left; for example, 6 of 15 seconds remaining
							// gives 0.4.
							float progress = networkController.TurnManager.RemainingSecondsInTurn
												/ networkController.TurnManager.TurnDuration;
							CurrentPlayer.Progress = progress;
						}
						break;
					case CHGameState.DisplayResults:
						// no-op
						break;
					case CHGameState.EvaluateGrid:
						// A match with fewer than two players, or without a grid, ends at once.
						if (!grid || PlayerCount < 2)
						{
							GameState = CHGameState.GameOver;
							break;
						}

						if (grid.HasOpenTiles)
						{
							GameState = CHGameState.WaitForPlayerInput;
						}
						else
						{
							if (GameMode == CHGameMode.TwoPlayers)
							{
								// Shared-device results are judged from player 0's point of view,
								// because localPlayer is the first player created.
								EvaluateResults(localPlayer.Identifier);
							}
							else
							{
								networkController.BroadcastEvent((byte)CHEvent.GameOver, null, true);
								// The same GameOver event is sent to the others and handled
								// locally, which moves to DisplayResults and then EvaluateResults.
								OnNetworkEvent((byte)CHEvent.GameOver, null, networkController.PlayerIdentifier);
							}
						}
						break;
					case CHGameState.PlayerWon:
						Debug.Log("Player Won!!!");
						DisplayGameOverDialog();
						PlayAudio(CHAudio.GameWon);
						GameState = CHGameState.GameOver;
						break;
                    case CHGameState.EqualScore:
                        Debug.Log("Game Draw!!!");
                        DisplayGameOverDialog();
                        PlayAudio(CHAudio.GameWon);
                        GameState = CHGameState.GameOver;
                        break;
                    case CHGameState.PlayerLost:
						Debug.Log("Player Lost!!!");
						DisplayGameOverDialog();
						PlayAudio(CHAudio.GameLost);
						GameState = CHGameState.GameOver;
						break;
					case CHGameState.GameOver:
						Debug.Log("Game Over");
						// GameOver is passed through once, then the loop idles in WaitForNewGame,
						// which has no case here.
						CHPlayerPreferences.GameDidFinish();
						GameState = CHGameState.WaitForNewGame;
						break;
				}

				yield return null;
			}
		}

		/// <summary>
		/// Shared-device play keeps the same player objects and only resets them. The other modes
		/// leave the room, destroy every player and rebuild the session from scratch.
		/// </summary>
		public void Reset()
		{
			currentPlayerIdentifier = 0;
			CHTile.UserInteractionEnabled = false;
			if (grid)
			{
				grid.Reset();
			}

			if (GOPanel)
			{
				GOPanel.SetActive(false);
			}

			if (QuitButton)
			{
				QuitButton.gameObject.SetActive(true);
			}

			if (GameMode == CHGameMode.TwoPlayers)
			{
				foreach (CHPlayer p in this.players.Values)
				{
					p.Reset();
				}

				GameState = CHGameState.StartGame;
			}
			else
			{
				networkOperationFailureCount = 0;
				networkController.LeaveRoom();
				offlinePlayer = null;
				playerList.Clear();
				results.Clear();
				foreach (CHPlayer p in this.players.Values)
				{
					if (p && p.gameObject)
					{
						DestroyImmediate(p.gameObject);
					}
				}
				players.Clear();

				// EnterRoom must be set before InitializePlayer and AddOfflinePlayer, because
				// CreateRoom and JoinRoom do nothing in any other state.
				GameState = CHGameState.EnterRoom;
				startTime = DateTime.UtcNow;
				InitializePlayer();

				if (GameMode == CHGameMode.SinglePlayer)
				{
					AddOfflinePlayer();
				}
				else
				{
					if (SearchPanel && !SearchPanel.activeSelf)
					{
						SearchPanel.SetActive(true);
						SetSearchAudioEnabled(true);
					}
					networkController.Connect();
					// Called directly after Connect; it only joins when GameState is still
					// EnterRoom.
					OnNetworkReady();
				}
			}
		}

		public void ShowQuitPanel()
		{
			if (!QuitPanel)
			{
				return;
			}

			// Turns tile input off while the panel is open; HideQuitPanel calls the matching
			// revert.
			CHTile.UpdateUserInteractionState(false);
			QuitPanel.SetActive(true);
		}

		public void HideQuitPanel()
		{
			if (!QuitPanel)
			{
				return;
			}

			CHTile.ReverteUserInteractionState();
			QuitPanel.SetActive(false);
		}

		public void QuitGame()
		{
			// Leaving and disconnecting apply only when a network controller session is in use,
			// which is every mode except TwoPlayers.
			if (GameMode != CHGameMode.TwoPlayers)
			{
				if (offlinePlayer)
				{
					GameState = CHGameState.PlayAgain;
				}
				networkController.LeaveRoom();
				networkController.Disconnect();
			}

			CHAdController.Instance.DisplayInterstitial();
			SceneManager.LoadScene("Menu");
		}

		public void PlayAgain()
		{
			CHNetworkUtilities networkUtilities = CHNetworkUtilities.Instance;
			// A reachable network is required in every mode, including shared-device play.
			if (!networkUtilities.IsNetworkReachable())
			{
				if (NoNetworkPanel)
				{
					NoNetworkPanel.SetActive(true);
				}
				return;
			}

			// PlayAgain tells InterstitialDidClose to run Reset once the ad closes; when no
			// interstitial is shown, Reset runs right away.
			GameState = CHGameState.PlayAgain;

			bool interstitial = CHAdController.Instance.DisplayInterstitial();
			if (!interstitial)
			{
				Reset();
			}
		}

		public void ShareResults()
		{
			// Without a local player the shared score is a random whole number from 20 to 59,
			// because the integer Random.Range excludes its upper bound.
			int score = (localPlayer != null) ? localPlayer.Score : UnityEngine.Random.Range(20, 60);
			string link = "https://games.example/g/dotlands.html";
			string imgURL = "https://games.example/img/blog-img-19.jpg";
			string title = "Dotlands";
			string msg = "I scored " + score + " points. I'm playing the famous childhood Dots game - DOTLANDS.\nDownload today and join me!";
			FB.ShareLink(new Uri(link), title, msg, new Uri(imgURL));
		}

		#region Game event listeners

		// Action Listeners

		public void PlayerDidMakeSelection(int selectedTileIndex, CHEdge selectedEdge)
        {
            // The selection sound plays in every mode and state, before the guard runs.
            PlayAudio(CHAudio.PlayerSelection);
            // Only broadcasts the move; the caller has already drawn it on the local grid, and
            // receivers ignore events they sent themselves.
            if (GameState != CHGameState.WaitForPlayerInput || GameMode == CHGameMode.TwoPlayers)
			{
				return;
			}

			Hashtable data = new Hashtable();
			data[KeyTileIndex] = selectedTileIndex;
			data[KeyEdge] = selectedEdge;

			networkController.BroadcastEvent((byte)CHEvent.PlayerMadeSelection, data, true);
		}

		/// <summary>
		/// Ends the current turn. Local play moves to the next index and lets EvaluateGrid run;
		/// networked play reports the turn's end so the master can choose who moves next.
		/// </summary>
		public void SwitchPlayer()
		{
			if (GameState != CHGameState.WaitForPlayerInput)
			{
				return;
			}

			if (GameMode == CHGameMode.TwoPlayers)
			{
				CurrentPlayer.HasTurn = false;
				int nextId = currentPlayerIdentifier + 1;
				// Wraps around; for example, with 2 players and current identifier 1, nextId is 2,
				// which is not below 2, so play returns to 0.
				currentPlayerIdentifier = (nextId >= PlayerCount) ? 0 : nextId;
				GameState = CHGameState.EvaluateGrid;
				CurrentPlayer.HasTurn = true;
			}
			else
			{
				CHTile.UserInteractionEnabled = false;

				Hashtable data = new Hashtable();
				data[KeyPlayerIdentifier] = networkController.PlayerIdentifier;
				// With an offline player both seats are on this device, so the ended turn is
				// reported for whoever currently holds it rather than for the network identity.
				if (offlinePlayer)
				{
					data[KeyPlayerIdentifier] = CurrentPlayer.Identifier;
				}

				networkController.BroadcastEvent((byte)CHEvent.PlayerTurnEnded, data, true);
				OnNetworkEvent((byte)CHEvent.PlayerTurnEnded, data, networkController.PlayerIdentifier);
			}
		}

        public void StartGame()
		{
			// Only the master client of a room still waiting for players can start a networked
			// game.
			if (GameMode == CHGameMode.TwoPlayers || GameState != CHGameState.WaitForPlayers || !networkController.IsMasterClient)
			{
				return;
			}

			networkController.CloseRoom();

			List<int> list = new List<int>();
			foreach (CHPlayer p in this.playerList)
			{
				list.Add(p.Identifier);
			}
			Hashtable data = new Hashtable();
			// Sends the master's turn order so every client fills playerList in the same sequence.
			data[KeyPlayerOrder] = list.ToArray();

			// Stops a pending start-game prompt from appearing after the game has begun.
			CancelInvoke("DisplayStartGamePanel");
			networkController.BroadcastEvent((byte)CHEvent.StartGame, data, true);
			OnNetworkEvent((byte)CHEvent.StartGame, data, networkController.PlayerIdentifier);
		}

		/// <summary>
		/// Plays a random move for the current player. An edge borders the chosen tile and may
		/// border one neighbour, so the chosen tile and all four neighbours are checked for
		/// closing. Closing any tile keeps the turn, so shouldSwitchTurn is false; it is true when
		/// nothing closes, no grid exists or no open tile is found.
		/// </summary>
		public void MakeRandomSelection(bool canPostEvents, out bool shouldSwitchTurn)
		{
			if (!grid)
			{
				shouldSwitchTurn = true;
				return;
			}

			bool switchTurn = true;
			CHTile tile = null;
			CHEdge edge;
			grid.GetRandomOpenTile(out tile, out edge);
			if (tile != null)
			{
				grid.MakeSelection(tile.Index, edge, CurrentPlayer.Color);
				// Posting is turned off for offline-player moves, which stay on this device.
				if (canPostEvents)
				{
                    PlayerDidMakeSelection(tile.Index, edge);
                }
				tile.EvaluateState();
				if (tile.State == CHTileState.Closed)
				{
					grid.CloseTile(tile.Index, CurrentPlayer.FillColor);
					if (canPostEvents)
					{
						TileDidClose(tile);
					}
					switchTurn = false;
				}

                CHTile[] neighbours = { tile.Top, tile.Right, tile.Bottom, tile.Left };
                foreach (CHTile neighbour in neighbours)
                {
                    // Missing neighbours at the grid edge and tiles that were already closed are
                    // skipped, so no tile is closed twice.
                    if (!neighbour || neighbour.State == CHTileState.Closed)
                    {
                        continue;
                    }
                    neighbour.EvaluateState();
                    if (neighbour.State == CHTileState.Closed)
                    {
                        grid.CloseTile(neighbour.Index, CurrentPlayer.FillColor);
                        if (canPostEvents)
                        {
                            TileDidClose(neighbour);
                        }
                        switchTurn = false;
                    }
                }
			}
			shouldSwitchTurn = switchTurn;
		}

		#endregion

		//EventManager Action Handler
		private void InterstitialDidClose()
		{
			// Reset runs only for a "play again" request; closing an ad at any other time does
			// nothing here.
			if (GameState == CHGameState.PlayAgain)
			{
				Reset();
			}
		}

		/// <summary>
		/// Creates the local player, then either a guest (shared-device play) or placeholder seats.
		/// Callers must empty players first, because the local player's key is taken from
		/// PlayerCount.
		/// </summary>
		private void InitializePlayer()
		{
			CHPlayer player = AddPlayer(CHPlayerPreferences.Name);
			if (player)
			{
				// players is empty at this point, so the local player gets identifier 0.
				player.Identifier = PlayerCount;
				this.players[player.Identifier] = player;
				this.localPlayer = player;

				player.AvatarIndex = CHPlayerPreferences.AvatarIndex;
				if (FB.IsLoggedIn)
				{
					player.FacebookIdentifier = AccessToken.CurrentAccessToken.UserId;
				}
			}

			if (GameMode == CHGameMode.TwoPlayers)
			{
				player = AddPlayer(string.Empty);	//Guest User
				if (player)
				{
					player.Identifier = PlayerCount;
					this.players[player.Identifier] = player;
				}
			}
			else
			{
				// For example, a maximum of 4 creates placeholders under keys -1, -2 and -3.
				for (int i = 1; i < this.maximumPlayersPerGame; i++)
				{
					player = AddPlayer(string.Empty);
					if (player)
					{
						player.Identifier = -i;	//Temporary identifier
						this.players[player.Identifier] = player;
						player.IsSearching = true;
					}
				}
			}
		}

		/// <summary>
		/// Called by name through Invoke and CancelInvoke, so renaming it breaks those string
		/// calls.
		/// </summary>
		void DisplayStartGamePanel()
		{
			if (!(SearchPanel && GameState == CHGameState.WaitForPlayers && SearchPanel.activeSelf))
			{
				return;
			}

			Animator animator = SearchPanel.GetComponent<Animator>();
			if (animator)
			{
				animator.SetBool("DisplayStartGame", true);
			}
		}

		void HideStartGamePanel()
		{
			if (!(SearchPanel && GameState == CHGameState.WaitForPlayers && SearchPanel.activeSelf))
			{
				return;
			}

			Animator animator = SearchPanel.GetComponent<Animator>();
			if (!animator || !animator.GetBool("DisplayStartGame"))
			{
				return;
			}

			animator.SetBool("DisplayStartGame", false);
		}

		private void DisplayGameOverDialog()
		{
			// Needs at least two score slots and two players; slots beyond the number of results
			// keep their old content.
			if (!GOPanel || GOPlayerScores.Length < 2 || PlayerCount < 2)
			{
				return;
			}

			for (int i = 0; i < GOPlayerScores.Length; ++i)
			{
				if (i < results.Count)
				{
					GOPlayerScores[i].Name = results[i].Name;
					GOPlayerScores[i].Score = string.Empty + results[i].Score;
					Image pic = results[i].Picture;
					// A profile picture is copied only when it exists and its object is active;
					// otherwise the slot's image is cleared.
					GOPlayerScores[i].ProfileImage = (pic != null) && pic.gameObject.activeSelf ? pic.sprite : null;
				}
			}

			GOPanel.SetActive(true);
			if (QuitButton)
			{
				QuitButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Only creates and styles the view object; callers assign the identifier and add it to
		/// players. Returns null when no slot is left for the current count.
		/// </summary>
		private CHPlayer AddPlayer(string name = "")
		{
			GameObject prefab = null, location = null;
			int count = PlayerCount;
			if (count < playerLocations.Count)
			{
				// Slots 0 and 3 use the left-facing prefab and all other slots use the
				// right-facing one.
				prefab = (count == 0 || count == 3) ? prefabPlayerLeft : prefabPlayerRight;
				location = playerLocations[count];
			}

			if (prefab == null || location == null)
			{
				return null;
			}

			if (name.Length == 0)
			{
				// Blank names become "Guest" followed by a random number from 1000 to 9999.
				int number = UnityEngine.Random.Range(1000, 10000);
				name = "Guest" + number;
			}

			GameObject go = Instantiate(prefab, location.transform.position, Quaternion.identity) as GameObject;
			go.transform.SetParent(location.transform);
			go.transform.localScale = Vector3.one;

			CHPlayerColors playerColors = location.GetComponent<CHPlayerColors>();
			CHPlayer player = go.GetComponent<CHPlayer>();
			player.Name = name;
			if (playerColors)
			{
				player.Color = playerColors.LineColor;
				player.FillColor = playerColors.FillColor;
			}

			return player;
		}

		/// <summary>
		/// Turns the session into an offline room containing a computer-controlled opponent. It
		/// disconnects, switches the controller to offline mode, creates a room, fills the first
		/// placeholder seat with the opponent, and then re-keys the local player to its offline
		/// identifier. Calling it again does nothing once offlinePlayer is set.
		/// </summary>
		private void AddOfflinePlayer()
		{
			if (offlinePlayer)	//already added
			{
				return;
			}

			bool onePlayerMode = (GameMode == CHGameMode.SinglePlayer);

			//stop updating current player
			GameState = CHGameState.PlayAgain;

			// Captured before going offline, so the local player's old key can be found and
			// re-keyed later.
			int localPlayerId = networkController.PlayerIdentifier;

			//go offline
			if (networkController.IsConnected)
			{
				networkController.Disconnect();
				// The listener is registered again after disconnecting, before the offline room is
				// created.
				networkController.RegisterListener(this);
			}
			networkController.OfflineMode = true;
			// CreateRoom only runs in EnterRoom, so the state is set just before the call.
			GameState = CHGameState.EnterRoom;
			playerList.Clear();
			CreateRoom(false, false);

			CHPlayer player = null;
			if (players.ContainsKey(-1))
			{
				player = players[-1];
				players.Remove(-1);
				player.IsSearching = false;
				// The opponent takes the identifier one above the local player's offline
				// identifier.
				player.Identifier = networkController.PlayerIdentifier + 1;
			}
			else
			{
				player = AddPlayer(string.Empty);	//Guest User
			}

			if (!player)
			{
				return;
			}

			players[player.Identifier] = player;

			if (!onePlayerMode)
			{
				PlayAudio(CHAudio.PlayerJoined);
				player.AvatarIndex = UnityEngine.Random.Range(0, CHAvatar.Instance.Count);
			}

			int dummyPlayers = CHRemoteSettings.NetworkOfflinePlayerNames.Count;
			if (dummyPlayers > 1 && !onePlayerMode)
			{
				// Picks a profile about two times in three. For example, with 4 names the index
				// runs from 0 to 5, and 4 and 5 keep the random guest name.
				int index = UnityEngine.Random.Range(0, (int)(dummyPlayers * 1.5));
				if (index < dummyPlayers)
				{
					CHOfflinePlayerProfile profile = CHRemoteSettings.NetworkOfflinePlayerNames[index];
					if (profile != null && profile.Name.Length > 0)
					{
						player.Name = profile.Name;
						player.AvatarIndex = profile.AvatarIndex;
					}
				}
			}

			offlinePlayer = player.gameObject.AddComponent<CHOfflinePlayer>();
			if (offlinePlayer)
			{
				offlinePlayer.Player = player;
				offlinePlayer.Grid = this.grid;
			}
			if (!playerList.Contains(player))
			{
				playerList.Add(player);
			}

			if (players.ContainsKey(localPlayerId))
			{
				player = players[localPlayerId];
				players.Remove(localPlayerId);
				player.Identifier = networkController.PlayerIdentifier;
				players[player.Identifier] = player;
			}

			// Two-seat rooms and single-player mode start at once. Larger rooms show a prompt
			// reporting |maximum - 2| open seats; for example, a maximum of 4 gives "2 more
			// players".
			if (maximumPlayersPerGame == 2 || onePlayerMode)
			{
				StartGame();
			}
			else if (SearchStartGameText)
			{
				if (!SearchStartGameText.gameObject.activeSelf)
				{
					Invoke("DisplayStartGamePanel", CHRemoteSettings.NetworkRoomWaitDuration);
				}

				int count = Mathf.Abs(maximumPlayersPerGame - 2);
				string text = "You can start the game or\nwait for ";
				text += count > 1 ? (count + " more players") : "one more player";
				text += " to join";
				SearchStartGameText.text = text;
			}
		}

		private void CreateRoom(bool markPrivate, bool joinIfExists = false)
		{
			if (GameState != CHGameState.EnterRoom || localPlayer == null)
			{
				return;
			}

			// Room names are "CHDL" followed by a random number from 1000 to 9999.
			string name = "CHDL";
			name += UnityEngine.Random.Range(1000, 10000);
			Hashtable properties = new Hashtable();
			properties[KeyPlayerProperties] = localPlayer.Properties;
			networkController.CreateRoom(name, (byte)maximumPlayersPerGame, markPrivate, localPlayer.Name,
											properties, joinIfExists);
		}

		/// <summary>
		/// The default empty name is passed through unchanged; if a join with an empty name fails,
		/// OnNetworkJoinRoomFailed creates a room instead.
		/// </summary>
		private void JoinRoom(string name = "")
		{
			if (GameState != CHGameState.EnterRoom || localPlayer == null)
			{
				return;
			}

			Hashtable properties = new Hashtable();
			properties[KeyPlayerProperties] = localPlayer.Properties;
			networkController.JoinRoom(name, localPlayer.Name, properties);
		}

		private void TileDidClose(CHTile tile)
		{
            // Tile events outside active play, and null tiles, are ignored.
            if (GameState != CHGameState.WaitForPlayerInput || !tile)
			{
				return;
			}

			if (GameMode != CHGameMode.TwoPlayers)
			{
				Hashtable data = new Hashtable();
				data[KeyTileIndex] = tile.Index;
				data[KeyScore] = CurrentPlayer.Score;
				networkController.BroadcastEvent((byte)CHEvent.CloseTile, data, true);
				OnNetworkEvent((byte)CHEvent.CloseTile, data,
					networkController.PlayerIdentifier);

				// Closing a tile earns another move, so the turn timer is restarted for the same
				// player.
				if (networkController.TurnManager)
				{
					networkController.TurnManager.BeginTurn();
				}
			}
			else
			{
				PlayAudio(CHAudio.TileClosed);
				// Shared-device play evaluates the grid on the next frame without switching
				// player.
				GameState = CHGameState.EvaluateGrid;
			}
		}

		/// <summary>
		/// Ranks players and sets PlayerWon or PlayerLost for localPlayerId. If that identifier is
		/// not among the players, GameState is left unchanged.
		/// </summary>
		private void EvaluateResults(int localPlayerId)
		{
			if (this.players == null || PlayerCount == 0)
			{
				return;
			}

			results = new List<CHPlayer>(this.players.Values);
			// Players still available rank above those who left. Within each group, higher scores
			// rank first, and equal scores compare as 1.
			results.Sort(delegate(CHPlayer first, CHPlayer second)
			{
				int comp = 0;	//equal score
				if (first.IsAvailable && second.IsAvailable)
				{
					comp = (first.Score <= second.Score) ? 1 : -1;
				}
				else if (first.IsAvailable)
				{
					comp = -1;	//only first player still available
				}
				else if (second.IsAvailable)
				{
					comp = 1;	//only second player still available
				}
				else
				{
					comp = (first.Score <= second.Score) ? 1 : -1;
				}

				return comp;
			});

			int playerPos = -1;
			for (int i = 0; i < results.Count; ++i)
			{
				if (results[i].Identifier == localPlayerId)
				{
					// A tie with the top score counts as a win. For example, if the top score is 5
					// and the local player also has 5 at index 1, the result is PlayerWon.
					bool won = (i == 0) || (results[i].Score == results[0].Score);
                    GameState = won ? CHGameState.PlayerWon : CHGameState.PlayerLost;
					playerPos = i;
					break;
				}
			}

			// A winner who is not first is moved to the front, so the game-over dialog lists the
			// local player first.
			if (GameState == CHGameState.PlayerWon && playerPos > 0)
			{
				CHPlayer player = results[playerPos];
				results.RemoveAt(playerPos);
				results.Insert(0, player);
			}
		}

		private void PlayAudio(CHAudio audio)
		{
			int len = AudioClips.Length;
			if (!Audio || len == 0 || !CHPlayerPreferences.SoundEnabled)
			{
				return;
			}

			// The enum's underlying byte value is the clip index; indexes outside the array are
			// ignored.
			int index = (byte)audio;
			if (index < 0 || index >= len)
			{
				return;
			}

			Audio.clip = AudioClips[index];
			Audio.Play();
		}

		void SetSearchAudioEnabled(bool enable)
		{
			// When sound is off this also skips stopping, so a loop that was already playing keeps
			// going.
			if (!SearchAudio || !CHPlayerPreferences.SoundEnabled)
			{
				return;
			}

			if (enable)
			{
				if (!SearchAudio.isPlaying)
				{
					SearchAudio.Play();
				}
			}
			else if (SearchAudio.isPlaying)
			{
				SearchAudio.Stop();
			}
		}

		#region INetworkDelegate

		public void OnNetworkReady()
		{
			Debug.Log("OnNetworkReady");
			if (GameState == CHGameState.EnterRoom)
			{
				JoinRoom();
			}
		}

		public void OnNetworkDisconnected()
		{
			Debug.LogWarning("OnNetworkDisconnected");

			// Compares by enum order: any state declared from PlayerWon onward counts as the game
			// having ended, so no panel is shown.
			if (GameState >= CHGameState.PlayerWon)	//player has exit
			{
				return;
			}

			CHTile.UserInteractionEnabled = false;

			// Losing the connection while waiting shows the no-network panel; during play it shows
			// the disconnected panel.
			GameObject panel = (GameState == CHGameState.WaitForPlayers) ? NoNetworkPanel : DisconnectedPanel;
			if (panel && !panel.activeSelf)
			{
				panel.SetActive(true);
			}
		}

		public void OnNetworkCreatedRoom(string roomName, int playerIdentifier)
		{
			Debug.Log("OnNetworkCreatedRoom " + roomName + " -- " + playerIdentifier);
			this.networkOperationFailureCount = 0;
			// The offline-opponent timeout counts from room creation.
			this.startTime = DateTime.UtcNow;
		}

		public void OnNetworkJoinedRoom(string roomName, int playerIdentifier)
		{
			Debug.Log("OnNetworkJoinedRoom " + roomName + " -- " + playerIdentifier + " PlayerCount = " + this.networkController.PlayersCount);

			// The local player is re-keyed from its initial key 0 to the network identifier.
			GameState = CHGameState.WaitForPlayers;
			if (this.localPlayer)
			{
				this.localPlayer.Identifier = playerIdentifier;
				this.localPlayer.IsAvailable = true;
				this.players.Remove(0);
				this.players[this.localPlayer.Identifier] = this.localPlayer;
				this.networkController.PlayerProperties = this.localPlayer.Properties;

				if (networkController.IsMasterClient)
				{
					// The master adds itself first, so it leads the turn order; other clients fill
					// playerList from the StartGame event.
					playerList.Add(this.localPlayer);
				}
			}

			//apply properties of all other players already in the room
			if (networkController.PlayersCount > 1)
			{
				networkController.EnumeratePlayers((identifier, name, properties) =>
				{
					if (playerIdentifier == identifier)
					{
						return;
					}

					CHPlayer p = null;
					if (this.players.ContainsKey(identifier))
					{
						p = this.players[identifier];
					}
					else	//search player
					{
						// Newcomers take the lowest-numbered free placeholder (-1 first). A new
						// view object is created only when no placeholder is left.
						for (int i = 1; i < this.maximumPlayersPerGame; i++)
						{
							if (this.players.ContainsKey(-i))
							{
								p = this.players[-i];
								this.players.Remove(-i);
								p.IsSearching = false;
								break;
							}
						}

						if (!p)
						{
							p = AddPlayer(name);
						}

						this.players[identifier] = p;
					}

					if (p && properties != null)
					{
						p.Properties = properties;
					}
				});

				PlayAudio(CHAudio.PlayerJoined);
			}
		}

		public void OnNetworkPlayerConnected(int playerIdentifier, bool isMasterClient)
		{
			Debug.Log("OnNetworkPlayerConnected. playerIdentifier - " + playerIdentifier + "  PlayerCount - " + networkController.PlayersCount);

			CHPlayer player = null;
			Tuple<string, Hashtable> playerTuple =
				this.networkController.GetPlayerProperties(playerIdentifier);
			if (this.players.ContainsKey(playerIdentifier))
			{
				player = this.players[playerIdentifier];
			}
			else	//search player
			{
				for (int i = 1; i < this.maximumPlayersPerGame; i++)
				{
					if (this.players.ContainsKey(-i))
					{
						player = this.players[-i];
						this.players.Remove(-i);
						player.IsSearching = false;
						break;
					}
				}

				if (!player)
				{
					player = AddPlayer(playerTuple.first);
				}

				if (player)
				{
					this.players[playerIdentifier] = player;
				}
			}

			Hashtable properties = playerTuple.second[KeyPlayerProperties] as Hashtable;
			if (player && properties != null)
			{
				player.Properties = properties;
				// The identifier is updated only when the player sent its properties.
				player.Identifier = playerIdentifier;
			}

			if (GameState == CHGameState.WaitForPlayers)
			{
				PlayAudio(CHAudio.PlayerJoined);
			}
			else
			{
				// Outside the waiting phase the joiner is only mapped; turn order and starting are
				// left alone.
				return;
			}

			if (!isMasterClient)
			{
				return;
			}

			if (player && !playerList.Contains(player))
			{
				playerList.Add(player);
			}

			// A full room starts the game. Otherwise the prompt shows the remaining seats; for
			// example, with a maximum of 4 and 3 present it says "one more player".
			if (this.networkController.PlayersCount == maximumPlayersPerGame)
			{
				StartGame();
			}
			else if (SearchStartGameText)
			{
				if (!SearchStartGameText.gameObject.activeSelf)
				{
					Invoke("DisplayStartGamePanel", CHRemoteSettings.NetworkRoomWaitDuration);
				}

				int count = Mathf.Abs(maximumPlayersPerGame - networkController.PlayersCount);
				string text = "You can start the game or\nwait for ";
				text += count > 1 ? (count + " more players") : "one more player";
				text += " to join";
				SearchStartGameText.text = text;
			}
		}

		public void OnNetworkPlayerDisconnected(int otherPlayerIdentifier)
		{
			Debug.Log("OnNetworkPlayerDisconnected");

			if (!this.players.ContainsKey(otherPlayerIdentifier))
			{
				return;
			}

			CHPlayer p = this.players[otherPlayerIdentifier];
			int playersCount = networkController.PlayersCount;
			// While waiting, the leaver's view goes back to the first free placeholder seat.
			// During play the view stays, but the player is marked unavailable so the turn order
			// skips them.
			if (GameState == CHGameState.WaitForPlayers)
			{
				this.players.Remove(otherPlayerIdentifier);
				playerList.Remove(p);

				//search player
				for (int i = 1; i < maximumPlayersPerGame; i++)
				{
					if (!this.players.ContainsKey(-i))
					{
						this.players[-i] = p;
						p.Reset();
						p.IsSearching = true;
						break;
					}
				}

				// When only the local player is left, the start-game prompt is cancelled and
				// hidden.
				if (playersCount == 1)
				{
					CancelInvoke("DisplayStartGamePanel");
					HideStartGamePanel();
				}
			}
			else if (GameState == CHGameState.StartGame || GameState == CHGameState.WaitForPlayerInput)
			{
				PlayAudio(CHAudio.PlayerLeft);
				// Only the master passes the turn on, and only when the leaver held it, so play
				// does not stall.
				if (networkController.IsMasterClient && p.HasTurn)
				{
					Hashtable data = new Hashtable();
					data[KeyPlayerIdentifier] = otherPlayerIdentifier;
					networkController.BroadcastEvent((byte)CHEvent.PlayerTurnEnded, data, true);
					OnNetworkEvent((byte)CHEvent.PlayerTurnEnded, data, networkController.PlayerIdentifier);
				}
				p.IsAvailable = false;
				if (playersCount == 1)
				{
					// With a single player left the match ends and results are evaluated.
					networkController.BroadcastEvent((byte)CHEvent.GameOver, null, true);
					OnNetworkEvent((byte)CHEvent.GameOver, null, networkController.PlayerIdentifier);
				}
			}
		}

		public void OnNetworkMasterClientSwitched(int newMasterClientIdentifier)
		{
			Debug.Log("OnNetworkMasterClientSwitched -- " + newMasterClientIdentifier);

			// A new master rebuilds the turn order from the room's player enumeration; this only
			// happens before the game starts.
			if (GameState == CHGameState.WaitForPlayers
				&& newMasterClientIdentifier == networkController.PlayerIdentifier)
			{
				playerList.Clear();
				networkController.EnumeratePlayers((identifier, name, properties) =>
				{
					if (players.ContainsKey(identifier))
					{
						playerList.Add(players[identifier]);
					}
				});
			}
		}

		/// <summary>
		/// Handles events from other clients and local calls; local calls pass this client's
		/// identifier as senderId, so the same code handles both.
		/// </summary>
		public void OnNetworkEvent(byte eventCode, object content, int senderId)
		{
			Debug.Log("OnNetworkEvent " + eventCode);

			Hashtable data;
			int senderIdentifier = -1;
			int localPlayerId = networkController.PlayerIdentifier;
			switch ((CHEvent)eventCode)
			{
			case CHEvent.StartGame:
				if (players.ContainsKey(senderId))
				{
					// The master sends StartGame, so its identifier becomes the current player
					// when known.
					this.currentPlayerIdentifier = senderId;
				}
				GameState = CHGameState.StartGame;
				// The master takes the first turn by announcing its own PlayerTurnStarted.
				if (networkController.IsMasterClient)
				{
					data = new Hashtable();
					data[KeyPlayerIdentifier] = localPlayerId;
					networkController.BroadcastEvent((byte)CHEvent.PlayerTurnStarted, data, true);
					OnNetworkEvent((byte)CHEvent.PlayerTurnStarted, data, localPlayerId);
				}
				else
				{
					data = content as Hashtable;
					if (data != null && data.ContainsKey(KeyPlayerOrder))
					{
						int[] order = (int[])data[KeyPlayerOrder];
						foreach (int o in order)
						{
							if (players.ContainsKey(o))
							{
								playerList.Add(players[o]);
							}
						}
					}
				}
				break;
			case CHEvent.PlayerTurnStarted:
				data = content as Hashtable;
				if (data == null)
				{
					break;
				}

				senderIdentifier = (int)data[KeyPlayerIdentifier];
				if (players.ContainsKey(senderIdentifier))
				{
					// The previous holder's turn and timer display are cleared before the new
					// holder's are set.
					CurrentPlayer.HasTurn = false;
					CurrentPlayer.Progress = 1;
					CurrentPlayer.IsProgressVisible = false;
					this.currentPlayerIdentifier = senderIdentifier;
					CurrentPlayer.HasTurn = true;
					CurrentPlayer.Progress = 1;
					CurrentPlayer.IsProgressVisible = true;

					// Only the client whose player holds the turn can touch tiles.
					CHTile.UserInteractionEnabled = (CurrentPlayer.Identifier == localPlayerId);
					if (networkController.TurnManager && CHTile.UserInteractionEnabled)
					{
						networkController.TurnManager.BeginTurn();
						PlayAudio(CHAudio.PlayerTurn);
					}

					// The offline opponent moves immediately and its turn timer is started on this
					// device.
					if (offlinePlayer && CurrentPlayer.Identifier == offlinePlayer.Player.Identifier)
					{
						offlinePlayer.MakeSelection();
						networkController.TurnManager.BeginTurn();
					}
				}
				else
				{
					Debug.LogError("Invalid player identifier for PlayerTurnStarted event");
				}
				break;
			case CHEvent.PlayerTurnEnded:
				data = content as Hashtable;
				// Only the master chooses the next player.
				if (!networkController.IsMasterClient || data == null)
				{
					break;
				}

				senderIdentifier = (int)data[KeyPlayerIdentifier];
				int len = this.playerList.Count;
				int current = -1;
				int nextId = -1;
				if (players.ContainsKey(senderIdentifier))
				{
					// If the sender is unknown or absent from playerList, current stays -1 and the
					// search starts at index 0.
					current = playerList.IndexOf(players[senderIdentifier]);
				}
				// Walks forward with wrap-around to the next available player, falling back to the
				// sender if nobody else is available. For example, with order [A, B, C], sender B
				// and C gone, the walk checks 2 (C, unavailable), then 0 (A), and picks A.
				while (nextId == -1)
				{
					current++;
					current = (current >= len) ? 0 : current;
					if (playerList[current].Identifier == senderIdentifier)
					{
						nextId = current;
					}
					else if (playerList[current].IsAvailable)
					{
						nextId = current;
					}
				}
				senderIdentifier = playerList[nextId].Identifier;

				if (players.ContainsKey(senderIdentifier))
				{
					Hashtable turnData = new Hashtable();
					turnData[KeyPlayerIdentifier] = senderIdentifier;
					networkController.BroadcastEvent((byte)CHEvent.PlayerTurnStarted, turnData, false);
				}
				else
				{
					Debug.LogError("Failed to identify next player.");
				}
				break;
			case CHEvent.PlayerMadeSelection:
				Hashtable choiceData = content as Hashtable;
				// A client's own selections are skipped, because they were drawn before
				// broadcasting.
				if (senderId == localPlayerId || choiceData == null || grid == null || !players.ContainsKey(senderId))
				{
					break;
				}

				int selectedTileIndex = (int)choiceData[KeyTileIndex];
				CHEdge selectedEdge = (CHEdge)choiceData[KeyEdge];
				Color color = players[senderId].Color;
				grid.MakeSelection(selectedTileIndex, selectedEdge, color);
				break;
			case CHEvent.CloseTile:
				Hashtable tileData = content as Hashtable;
				if (tileData == null || grid == null || !players.ContainsKey(senderId))
				{
					break;
				}

				// Remote closes are filled in the sender's colour and take the sender's reported
				// score; local closes were already applied.
				if (senderId != localPlayerId)
				{
					selectedTileIndex = (int)tileData[KeyTileIndex];
					Color fillColor = players[senderId].FillColor;
					grid.CloseTile(selectedTileIndex, fillColor);
					players[senderId].Score = (int)tileData[KeyScore];
				}

				PlayAudio(CHAudio.TileClosed);
				// Only the master moves to grid evaluation, so game-over detection happens once.
				if (networkController.IsMasterClient)
				{
					GameState = CHGameState.EvaluateGrid;
				}
				break;
			case CHEvent.UpdatePlayerScore:
				break;
			case CHEvent.GameOver:
				GameState = CHGameState.DisplayResults;
				CHTile.UserInteractionEnabled = false;
				// EvaluateResults replaces DisplayResults with PlayerWon or PlayerLost when the
				// local player is found.
				EvaluateResults(localPlayerId);
				break;
			}
		}

		public void OnNetworkCreateRoomFailed(string roomName, object[] codeAndMessages)
		{
			Debug.Log("OnNetworkCreateRoomFailed");
			networkOperationFailureCount++;

			//try creating a room again
			if (networkOperationFailureCount < 5)
			{
				CreateRoom(false, false);
			}
		}

		public void OnNetworkJoinRoomFailed(string roomName, object[] codeAndMessages)
		{
			Debug.Log("OnNetworkJoinRoomFailed Lobby=" + PhotonNetwork.lobby);

			if (GameState != CHGameState.EnterRoom)
			{
				Debug.Log("OnNetworkJoinRoomFailed when game state is " + GameState);
				return;
			}

			// Only failed joins without a room name fall back to creating a room.
			if (roomName.Length == 0)
			{
				//try creating a room again
				CreateRoom(false, false);
			}
		}

		/// <summary>
		/// This callback and the three that follow only log.
		/// </summary>
		public void OnTurnBegins(int turn)
		{
			Debug.Log("OnTurnBegins");
		}

		public void OnTurnCompleted(int turn)
		{
			Debug.Log("OnTurnCompleted");
		}

		public void OnPlayerMove(PhotonPlayer player, int turn, object move)
		{
			Debug.Log("OnPlayerMove");
		}

		public void OnPlayerFinished(PhotonPlayer player, int turn, object move)
		{
			Debug.Log("OnPlayerFinished");
		}

		/// <summary>
		/// When the timer runs out on a turn owned by this device (the local or offline player), a
		/// random move is played for it. The turn is passed on only if that move closed nothing.
		/// </summary>
		public void OnTurnTimeEnds(int turn)
		{
			Debug.Log("OnTurnTimeEnds");

			if (GameState != CHGameState.WaitForPlayerInput || !CurrentPlayer.HasTurn)
			{
				return;
			}

			int localPlayerId = networkController.PlayerIdentifier;
			int offlinePlayerId = -1;

			if (offlinePlayer && offlinePlayer.Player)
			{
				offlinePlayerId = offlinePlayer.Player.Identifier;
			}

			if (CurrentPlayer.Identifier != localPlayerId && CurrentPlayer.Identifier != offlinePlayerId)
			{
				return;
			}

			bool turnSwitch = true;
			// With an offline player present, the moves are not posted as events; without one,
			// they are broadcast like normal selections.
			MakeRandomSelection(offlinePlayer == null, out turnSwitch);
			if (turnSwitch)
			{
				Hashtable data = new Hashtable();
				data[KeyPlayerIdentifier] = CurrentPlayer.Identifier;
				networkController.BroadcastEvent((byte)CHEvent.PlayerTurnEnded, data, true);
				OnNetworkEvent((byte)CHEvent.PlayerTurnEnded, data, networkController.PlayerIdentifier);
			}
		}

		#endregion
	}
}
