// Stand-in for the Photon PUN classic client (PhotonNetwork, PhotonPlayer, Room, options, Hashtable) talking to
// the Photon cloud in this process (PhotonCloud). Offline mode answers at once; online answers come on the next
// frame through PhotonHandler, as a server's would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out object value) ? value : null; }
            set { base[key] = value; }
        }
    }
}

public class PhotonPlayer
{
    public PhotonPlayer(string nickName, ExitGames.Client.Photon.Hashtable properties)
    {
        NickName = nickName;
        SetCustomProperties(properties);
    }

    public int ID { get; internal set; } = -1;

    public string NickName { get; set; }

    public ExitGames.Client.Photon.Hashtable CustomProperties { get; } = new ExitGames.Client.Photon.Hashtable();

    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        foreach (KeyValuePair<object, object> pair in propertiesToSet)
        {
            CustomProperties[pair.Key] = pair.Value;
        }
    }

    public static PhotonPlayer Find(int ID)
    {
        Room room = PhotonNetwork.room;
        return room == null ? null : room.players.FirstOrDefault(p => p.ID == ID);
    }
}

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterClientId;
    internal int lastActorId;

    public Room(string name, byte maxPlayers)
    {
        Name = name;
        MaxPlayers = maxPlayers;
    }

    public string Name { get; private set; }
    public byte MaxPlayers { get; private set; }
    public bool IsOpen { get; set; } = true;
    public bool IsVisible { get; set; } = true;

    public int PlayerCount
    {
        get { return players.Count; }
    }

    internal void Add(PhotonPlayer player)
    {
        player.ID = ++lastActorId;
        players.Add(player);
        if (players.Count == 1)
        {
            masterClientId = player.ID;
        }
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool IsOpen = true;
}

public class RaiseEventOptions
{
    public ReceiverGroup Receivers;
    public int[] TargetActors;
    public byte InterestGroup;
}

public class TypedLobby
{
    public string Name = string.Empty;
    public LobbyType Type = LobbyType.Default;

    public override string ToString()
    {
        return "lobby '" + Name + "'[" + Type + "]";
    }
}

public class PhotonStream
{
}

public class PhotonMessageInfo
{
}

public class PhotonHandler : MonoBehaviour
{
    private static PhotonHandler instance;
    private static readonly List<Action> answers = new List<Action>();

    /// <summary>
    /// Does nothing in this stub, while PUN's handler stops its fallback thread that keeps sending
    /// acknowledgements.
    /// </summary>
    public static void StopFallbackSendAckThread()
    {
    }

    // Queues a server answer for the next frame
    internal static void Answer(Action answer)
    {
        if (!instance)
        {
            GameObject go = new GameObject("PhotonMono");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<PhotonHandler>();
        }
        answers.Add(answer);
    }

    private void Update()
    {
        Action[] due = answers.ToArray();
        answers.Clear();
        foreach (Action answer in due)
        {
            answer();
        }
    }
}

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    private static bool offline;

    public static PhotonLogLevel logLevel;
    public static bool autoJoinLobby = true;
    public static float BackgroundTimeout;
    public static TypedLobby lobby = new TypedLobby();

    public static event EventCallback OnEventCall;

    public static bool connected { get; private set; }

    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(string.Empty, null);

    public static Room room { get; private set; }

    public static bool isMasterClient
    {
        get { return offline || (room != null && room.masterClientId == player.ID); }
    }

    public static PhotonPlayer[] playerList
    {
        get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); }
    }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            offline = value;
            connected = value;
            room = null;
        }
    }

    /// <summary>
    /// The gameVersion is ignored here, while PUN uses it to keep players of different game
    /// versions apart, and no server settings are read.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        PhotonHandler.Answer(() =>
        {
            connected = true;
            Callback(b => { if (autoJoinLobby) b.OnJoinedLobby(); else b.OnConnectedToMaster(); });
        });
        return true;
    }

    public static void Disconnect()
    {
        LeaveRoom(false);
        offline = false;
        connected = false;
        Callback(b => b.OnDisconnectedFromPhoton());
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Enter(roomName, roomOptions, true, false);
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Enter(roomName, roomOptions, true, true);
    }

    public static bool JoinRoom(string roomName)
    {
        return Enter(roomName, null, false, true);
    }

    public static bool JoinRandomRoom()
    {
        return Enter(null, null, false, true);
    }

    /// <summary>
    /// becomeInactive is ignored, and no OnLeftRoom callback follows here, unlike PUN classic,
    /// which reports leaving a room through OnLeftRoom.
    /// </summary>
    public static bool LeaveRoom(bool becomeInactive)
    {
        if (room != null && !offline)
        {
            PhotonCloud.Leave(room, player);
        }
        room = null;
        return true;
    }

    /// <summary>
    /// sendReliable is ignored, and a null options throws here at options.Receivers, while PUN
    /// treats null as the default options.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (offline || room == null)
        {
            return offline;
        }
        PhotonCloud.SentEvents.Add(new PhotonCloud.SentEvent { Code = eventCode, Content = eventContent, Options = options });
        if (options.Receivers == ReceiverGroup.All)
        {
            int sender = player.ID;
            PhotonHandler.Answer(() => DeliverEvent(eventCode, eventContent, sender));
        }
        return true;
    }

    internal static void DeliverEvent(byte eventCode, object content, int senderId)
    {
        if (OnEventCall != null)
        {
            OnEventCall(eventCode, content, senderId);
        }
    }

    internal static void Callback(Action<Photon.PunBehaviour> callback)
    {
        foreach (Photon.PunBehaviour behaviour in Engine.Behaviours<Photon.PunBehaviour>())
        {
            callback(behaviour);
        }
    }

    // Create, join, join-random or join-or-create: name null for a random room
    private static bool Enter(string roomName, RoomOptions options, bool create, bool join)
    {
        if (!connected || room != null)
        {
            return false;
        }
        if (offline)
        {
            room = new Room(roomName ?? "OfflineRoom", options != null ? options.MaxPlayers : (byte)1);
            room.Add(player);
            Callback(b => { if (create) b.OnCreatedRoom(); b.OnJoinedRoom(); });
            return true;
        }
        PhotonHandler.Answer(() =>
        {
            Room found = join ? PhotonCloud.Find(roomName) : null;
            if (found != null)
            {
                room = found;
                room.Add(player);
                Callback(b => b.OnJoinedRoom());
            }
            else if (create && !PhotonCloud.Exists(roomName))
            {
                room = PhotonCloud.Create(roomName, options, player);
                Callback(b => { b.OnCreatedRoom(); b.OnJoinedRoom(); });
            }
            else
            {
                object[] codeAndMsg = { (short)(roomName == null ? 32760 : create ? 32766 : 32758), roomName == null ? "No match found" : "Game does not exist" };
                Callback(b =>
                {
                    if (create) b.OnPhotonCreateRoomFailed(codeAndMsg);
                    else if (roomName == null) b.OnPhotonRandomJoinFailed(codeAndMsg);
                    else b.OnPhotonJoinRoomFailed(codeAndMsg);
                });
            }
        });
        return true;
    }
}
