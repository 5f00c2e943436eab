/*
 * Wraps PUN's static PhotonNetwork API for the game: connecting, creating, joining and closing
 * rooms, reading player properties, and sending custom events. Photon callbacks are forwarded to
 * one INetworkDelegate held through a WeakReference, so the controller does not keep its listener
 * alive. Callbacks are dropped once the listener is collected or Disconnect clears it. Room and
 * event methods return false or do nothing until IsConnected is true. In offline mode, broadcasts
 * are looped back to the local listener after a short real-time delay instead of going through
 * Photon.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using CHModel;

namespace CHNetwork
{
    public class CHNetworkController : Photon.PunBehaviour
    {
        /// <summary>
        /// True only while a listener is registered, has not been garbage collected and is still an
        /// INetworkDelegate; every callback checks this before forwarding.
        /// </summary>
        private bool IsListenerAlive
        {
            get
            {
                return listener != null && listener.IsAlive && listener.Target as INetworkDelegate != null;
            }
        }

        /// <summary>
        /// Last room name requested, kept so that failure callbacks can report which room failed;
        /// it is empty after a random join.
        /// </summary>
        private string RoomName { get; set; }

        public bool IsConnected
        {
            get
            {
                return PhotonNetwork.connected;
            }
        }

        public bool IsMasterClient
        {
            get
            {
                return IsConnected ? PhotonNetwork.isMasterClient : false;
            }
        }

        public PunTurnManager TurnManager
        {
            get
            {
                return turnManager;
            }
        }

        /// <summary>
        /// Outside a room this counts only the local player in offline mode, giving 1, and returns
        /// 0 otherwise.
        /// </summary>
        public int PlayersCount
        {
            get
            {
                // No player in room
                if(!IsConnected || PhotonNetwork.room == null) return OfflineMode ? 1 : 0;

                // Number of players inside the room
                return PhotonNetwork.room.PlayerCount;
            }
        }

        /// <summary>
        /// -1 stands for no connected local player; GetPlayerProperties uses the same value to mean
        /// the local player.
        /// </summary>
        public int PlayerIdentifier
        {
            get
            {
                return IsConnected && PhotonNetwork.player != null ? PhotonNetwork.player.ID : -1;
            }
        }

        public ExitGames.Client.Photon.Hashtable PlayerProperties
        {
            get
            {
                return IsConnected && PhotonNetwork.player != null ? PhotonNetwork.player.CustomProperties : null;
            }
            // A null table is ignored; a non-null table is applied to the local player's custom
            // properties.
            set
            {
                if(value != null)
                {
                    PhotonNetwork.player.SetCustomProperties(value);
                }
            }
        }

        public bool OfflineMode
        {
            get
            {
                return PhotonNetwork.offlineMode;
            }
            set
            {
                PhotonNetwork.offlineMode = value;
            }
        }

        public PhotonLogLevel LogLevel = PhotonLogLevel.Informational;
        private PunTurnManager turnManager;

        private WeakReference listener;

        /// <summary>
        /// autoJoinLobby is turned off here, so readiness is reported from OnConnectedToMaster
        /// rather than from OnJoinedLobby.
        /// </summary>
        private void Awake()
        {
            PhotonNetwork.logLevel = LogLevel;
            PhotonNetwork.autoJoinLobby = false;

            PhotonNetwork.BackgroundTimeout = CHRemoteSettings.NetworkTimeout;
        }

        private void Start()
        {

        }

        /// <summary>
        /// While enabled, the screen is kept awake and Photon custom events are routed to the
        /// listener. OnDisable undoes both, so the two methods must stay symmetric.
        /// </summary>
        private void OnEnable()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            PhotonNetwork.OnEventCall += this.OnPhotonNetworkEvent;
        }

        private void OnDisable()
        {
            PhotonNetwork.OnEventCall -= this.OnPhotonNetworkEvent;

            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        /// <summary>
        /// Does nothing when already connected. Otherwise it starts a connection with the game
        /// version from remote settings, and success is reported later through OnConnectedToMaster.
        /// </summary>
        public void Connect()
        {
            if(IsConnected)
            {
                return;
            }

            PhotonNetwork.ConnectUsingSettings(CHRemoteSettings.GameVersion);
            PhotonHandler.StopFallbackSendAckThread();
        }

        public void Disconnect()
        {
            if(!IsConnected)
            {
                return;
            }

            // The listener is cleared right after this call, so callbacks that arrive later are
            // not forwarded until RegisterListener is called again.
            PhotonNetwork.Disconnect();

            listener = null;
        }

        /// <summary>
        /// A null listener is ignored and the previous one is kept. Otherwise the new listener
        /// replaces any earlier one, since only one is held.
        /// </summary>
        public void RegisterListener(INetworkDelegate listener)
        {
            if(listener != null)
            {
                this.listener = new WeakReference(listener);
            }
        }

        /// <summary>
        /// The PunTurnManager is added to this GameObject only once; later calls return without
        /// changing its listener or duration.
        /// </summary>
        public void AddTurnManager(IPunTurnManagerCallbacks turnManagerDelegate)
        {
            if(turnManager)
            {
                return;
            }

            turnManager = gameObject.AddComponent<PunTurnManager>();

            if(turnManagerDelegate != null)
            {
                turnManager.TurnManagerListener = turnManagerDelegate;
            }

            turnManager.TurnDuration = CHRemoteSettings.PlayerTurnDuration;
        }

        /// <summary>
        /// Searches the room's current player list first, then falls back to PhotonPlayer.Find for
        /// players who are not in that list. Returns null when not connected or when no player
        /// matches.
        /// </summary>
        private PhotonPlayer FindPlayer(int identifier)
        {
            if(!IsConnected)
            {
                return null;
            }

            PhotonPlayer player = null;

            foreach(var element in PhotonNetwork.playerList)
            {
                if(element.ID == identifier)
                {
                    player = element;
                    break;
                }
            }

            // Look for the player in the list of players who might currently not be connected
            if(player == null)
            {
                player = PhotonPlayer.Find(identifier);
            }

            return player;
        }

        public Tuple<string, ExitGames.Client.Photon.Hashtable> GetPlayerProperties(int identifier = -1)
        {
            if(!IsConnected)
            {
                return null;
            }

            // Find the player based on the id
            PhotonPlayer player = null;
                
            // An identifier of -1, or the local player's own ID, selects the local player without
            // a search.
            if(PhotonNetwork.player != null && (identifier == -1 || identifier == PhotonNetwork.player.ID))
            {
                player = PhotonNetwork.player;
            }
            else
            {
                player = FindPlayer(identifier);
            }

            // Returns the nickname and custom properties as a pair, or null when no player
            // matches.
            return player == null ? null : new Tuple<string, ExitGames.Client.Photon.Hashtable>(player.NickName, player.CustomProperties);
        }

        /// <summary>
        /// Calls the action once per player in the room list, with ID, nickname and custom
        /// properties. Nothing is called without a connection or without players.
        /// </summary>
        public void EnumeratePlayers(CHNetworkPlayerEnumeratorAction action)
        {
            if(action == null || !IsConnected || PhotonNetwork.playerList.Length == 0)
            {
                return;
            }
            
            foreach(var player in PhotonNetwork.playerList)
            {
                action(player.ID, player.NickName, player.CustomProperties);
            }
        }

        /// <summary>
        /// Returns true once the create request is sent, not once the room exists; the outcome
        /// arrives through OnCreatedRoom or OnPhotonCreateRoomFailed. Empty names or a maximum
        /// below two players are rejected before anything changes. With joinIfExists, an existing
        /// room of that name is joined instead.
        /// </summary>
        public bool CreateRoom(string roomName, byte maxPlayers, bool markPrivate, string playerName, ExitGames.Client.Photon.Hashtable playerProperties, bool joinIfExists = false)
        {
            if(!IsConnected)
            {
                return false;
            }

            // Validate parameters
            if(roomName.Length == 0 || playerName.Length == 0 || maxPlayers < 2)
            {
                Debug.Log("Invalid input for CreateRom");
                return false;
            }

            // Set custom properties on the client
            PhotonNetwork.player.NickName = playerName;

            if(playerProperties != null)
            {
                PhotonNetwork.player.SetCustomProperties(playerProperties);
            }

            var roomOptions = new RoomOptions();

            // Maximum number of players that can connect
            roomOptions.MaxPlayers = maxPlayers;

            // Publicly visible room within the lobby
            roomOptions.IsVisible = !markPrivate;

            // Players can join the room
            roomOptions.IsOpen = true;

            // Store reference to the player visible room name
            RoomName = roomName;

            if(joinIfExists)
            {
                PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, null);
            }
            else
            {
                PhotonNetwork.CreateRoom(roomName, roomOptions, null);
            }

            return true;
        }

        /// <summary>
        /// As with CreateRoom, true only means the request was sent; results arrive through
        /// OnJoinedRoom or the join-failed callbacks. An empty roomName joins a random room, and a
        /// failure there is reported with an empty room name.
        /// </summary>
        public bool JoinRoom(string roomName, string playerName, ExitGames.Client.Photon.Hashtable playerProperties)
        {
            if(!IsConnected)
            {
                return false;
            }

            // Validate parameters
            if(playerName.Length == 0)
            {
                Debug.Log("Invalid input for JoinRoom");
                return false;
            }

            // Set custom properties on the client
            PhotonNetwork.player.NickName = playerName;

            if(playerProperties != null)
            {
                PhotonNetwork.player.SetCustomProperties(playerProperties);
            }

            // Connect the player
            if(roomName.Length > 0)
            {
                RoomName = roomName;
                PhotonNetwork.JoinRoom(roomName);
            }
            else
            {
                RoomName = string.Empty;
                PhotonNetwork.JoinRandomRoom();
            }

            return true;
        }

        /// <summary>
        /// Hides and locks the current room without making anyone leave it.
        /// </summary>
        public void CloseRoom()
        {
            // Validate parameters
            if(!IsConnected || PhotonNetwork.room == null)
            {
                return;
            }

            // Hide the room from the list of rooms
            PhotonNetwork.room.IsVisible = false;

            // Do not allow new players to join the room
            PhotonNetwork.room.IsOpen = false;
        }

        public void LeaveRoom()
        {
            if(!IsConnected || PhotonNetwork.room == null)
            {
                return;
            }

            PhotonNetwork.LeaveRoom(true);
        }

        /// <summary>
        /// Sends a reliable event to every player, or only to the others when excludeSender is
        /// true. In offline mode nothing goes through Photon: the event reaches the local listener
        /// after 0.1 seconds of real time, or is dropped when excludeSender is set, and true is
        /// still returned.
        /// </summary>
        public bool BroadcastEvent(byte eventCode, object content, bool excludeSender = false)
        {
            if(!IsConnected)
            {
                return false;
            }

            if (OfflineMode)
            {
                if(!excludeSender)
                {
                    StartCoroutine(RaiseOfflineEvent(eventCode, content, PlayerIdentifier, 0.1f));
                }
                return true;
            }

            var options = new RaiseEventOptions();

            options.Receivers = excludeSender ? ReceiverGroup.Others : ReceiverGroup.All;

            return PhotonNetwork.RaiseEvent(eventCode, content, true, options);
        }

        /// <summary>
        /// Targets specific actor IDs. An empty array, offline mode or no connection returns false
        /// without sending anything.
        /// </summary>
        public bool SendEvent(byte eventCode, object content, int[] players)
        {
            if(!IsConnected || OfflineMode || players.Length <= 0)
            {
                return false;
            }

            var options = new RaiseEventOptions();
            options.TargetActors = players;

            return PhotonNetwork.RaiseEvent(eventCode, content, true, options);
        }

        /// <summary>
        /// Delivers only to clients subscribed to the given interest group.
        /// </summary>
        public bool SendEvent(byte eventCode, object content, byte groupIdentifier)
        {
            if(!IsConnected || OfflineMode)
            {
                return false;
            }

            var options = new RaiseEventOptions();
            options.InterestGroup = groupIdentifier;

            return PhotonNetwork.RaiseEvent(eventCode, content, true, options);
        }

        /// <summary>
        /// Reports readiness here only when lobbies are not joined automatically, which Awake
        /// ensures; otherwise OnJoinedLobby reports it.
        /// </summary>
        public override void OnConnectedToMaster()
        {
            if (IsListenerAlive && !PhotonNetwork.autoJoinLobby)
            {
                (listener.Target as INetworkDelegate).OnNetworkReady();
            }
        }

        public override void OnJoinedLobby()
        {
            if (IsListenerAlive && PhotonNetwork.autoJoinLobby)
            {
                (listener.Target as INetworkDelegate).OnNetworkReady();
            }
        }

        public override void OnDisconnectedFromPhoton()
        {
            if (IsListenerAlive)
            {
                (listener.Target as INetworkDelegate).OnNetworkDisconnected();
            }
        }

        /// <summary>
        /// Also passes whether this client is the master client at the moment the other player
        /// joins.
        /// </summary>
        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            if (IsListenerAlive)
            {
                (listener.Target as INetworkDelegate).OnNetworkPlayerConnected(newPlayer.ID, PhotonNetwork.isMasterClient);
            }
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            if (IsListenerAlive)
            {
                (listener.Target as INetworkDelegate).OnNetworkPlayerDisconnected(otherPlayer.ID);
            }
        }

        public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            if (IsListenerAlive)
            {
                (listener.Target as INetworkDelegate).OnNetworkMasterClientSwitched(newMasterClient.ID);
            }
        }

        /// <summary>
        /// Handles both PhotonNetwork.OnEventCall and looped-back offline events, and passes the
        /// code, payload and sender ID on unchanged.
        /// </summary>
        private void OnPhotonNetworkEvent (byte eventcode, object content, int senderid)
        {
            if (IsListenerAlive)
            {
                (listener.Target as INetworkDelegate).OnNetworkEvent(eventcode, content, senderid);
            }
        }

        public override void OnCreatedRoom()
        {
            if (IsListenerAlive)
            {
                (listener.Target as INetworkDelegate).OnNetworkCreatedRoom(PhotonNetwork.room.Name, PhotonNetwork.player.ID);
            }
        }

        public override void OnJoinedRoom()
        {
            if (IsListenerAlive)
            {
                (listener.Target as INetworkDelegate).OnNetworkJoinedRoom(PhotonNetwork.room.Name, PhotonNetwork.player.ID);
            }
        }

        /// <summary>
        /// Failure callbacks pass RoomName, the name saved by the request, together with Photon's
        /// code and message array.
        /// </summary>
        public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            if (IsListenerAlive)
            {
                (listener.Target as INetworkDelegate).OnNetworkCreateRoomFailed(RoomName, codeAndMsg);
            }
        }

        /// <summary>
        /// Random and named join failures both map to OnNetworkJoinRoomFailed; for a random join,
        /// RoomName is empty.
        /// </summary>
        public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            if (IsListenerAlive)
            {
                (listener.Target as INetworkDelegate).OnNetworkJoinRoomFailed(RoomName, codeAndMsg);
            }
        }

        public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            if (IsListenerAlive)
            {
                (listener.Target as INetworkDelegate).OnNetworkJoinRoomFailed(RoomName, codeAndMsg);
            }
        }

        /// <summary>
        /// Waits in unscaled time, so delivery still happens while Time.timeScale is zero.
        /// </summary>
        private IEnumerator RaiseOfflineEvent(byte eventcode, object content, int senderid, float delay)
        {
            yield return new WaitForSecondsRealtime(delay);

            OnPhotonNetworkEvent(eventcode, content, senderid);
        }
    }
}
