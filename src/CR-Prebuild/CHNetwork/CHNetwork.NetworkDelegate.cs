/*
 * Declares the callback contract the network layer uses to report readiness, player, room and
 * custom-event notifications, plus delegate types for download results and per-player enumeration.
 */
using System.Collections;
using UnityEngine;

namespace CHNetwork
{
	public delegate void CHNUDownloadCallback(string error, WWW response);

	/// <summary>
	/// Invoked once per player with its id, name and Photon property table.
	/// </summary>
	public delegate void CHNetworkPlayerEnumeratorAction(int identifier, string name, ExitGames.Client.Photon.Hashtable properties);

	public interface INetworkDelegate
	{
		/// Network Ready
		void OnNetworkReady();

		void OnNetworkDisconnected();

		void OnNetworkPlayerConnected(int playerIdentifier, bool isMasterClient);

		void OnNetworkPlayerDisconnected(int otherPlayerIdentifier);

		void OnNetworkMasterClientSwitched(int newMasterClientIdentifier);

        /// Rooms management

        void OnNetworkCreatedRoom(string roomName, int playerIdentifier);

        /// <summary>
        /// Delivers a raw event code and payload together with the sender's id.
        /// </summary>
        void OnNetworkEvent(byte eventCode, object content, int senderId);

		void OnNetworkJoinedRoom (string roomName, int playerIdentifier);

		void OnNetworkCreateRoomFailed (string roomName, object[] codeAndMessages);

		void OnNetworkJoinRoomFailed (string roomName, object[] codeAndMessages);
	}
}
