// Stand-in for the Photon cloud that PUN talks to, in this process: the room list, and a small API of its own
// (not PUN's) that plays the other clients: rooms put on the list, players joining, raising events and leaving.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public static class PhotonCloud
{
    public class SentEvent
    {
        public byte Code;
        public object Content;
        public RaiseEventOptions Options;
    }

    private static readonly List<Room> rooms = new List<Room>();

    /// <summary>The events the local client raised, oldest first.</summary>
    public static readonly List<SentEvent> SentEvents = new List<SentEvent>();

    /// <summary>Forgets every room and sent event, and disconnects the local client.</summary>
    public static void Reset()
    {
        PhotonNetwork.Disconnect();
        rooms.Clear();
        SentEvents.Clear();
    }

    /// <summary>Puts a room on the list with these players in it; the first one is its master.</summary>
    public static Room AddRoom(string name, byte maxPlayers, params PhotonPlayer[] players)
    {
        Room room = new Room(name, maxPlayers);
        foreach (PhotonPlayer player in players)
        {
            room.Add(player);
        }
        rooms.Add(room);
        return room;
    }

    /// <summary>Another client joins the local player's room.</summary>
    public static PhotonPlayer AddPlayer(string nickName, Hashtable properties)
    {
        PhotonPlayer player = new PhotonPlayer(nickName, properties);
        PhotonNetwork.room.Add(player);
        PhotonNetwork.Callback(b => b.OnPhotonPlayerConnected(player));
        return player;
    }

    /// <summary>Another client in the room raises an event that reaches the local client.</summary>
    public static void RaiseEvent(PhotonPlayer sender, byte eventCode, object content)
    {
        PhotonNetwork.DeliverEvent(eventCode, content, sender.ID);
    }

    /// <summary>Another client leaves the local player's room.</summary>
    public static void RemovePlayer(PhotonPlayer player)
    {
        Room room = PhotonNetwork.room;
        bool wasMaster = room.masterClientId == player.ID;
        Leave(room, player);
        PhotonNetwork.Callback(b => b.OnPhotonPlayerDisconnected(player));
        if (wasMaster)
        {
            PhotonPlayer master = PhotonPlayer.Find(room.masterClientId);
            PhotonNetwork.Callback(b => b.OnMasterClientSwitched(master));
        }
    }

    internal static void Leave(Room room, PhotonPlayer player)
    {
        room.players.Remove(player);
        if (room.players.Count == 0)
        {
            rooms.Remove(room);
        }
        else if (room.masterClientId == player.ID)
        {
            room.masterClientId = room.players.Min(p => p.ID);
        }
    }

    // A room to join by name, or any open and visible one with space when name is null
    internal static Room Find(string name)
    {
        return rooms.FirstOrDefault(r => (name == null ? r.IsVisible : r.Name == name) && r.IsOpen && r.PlayerCount < r.MaxPlayers);
    }

    internal static bool Exists(string name)
    {
        return rooms.Any(r => r.Name == name);
    }

    internal static Room Create(string name, RoomOptions options, PhotonPlayer player)
    {
        Room room = AddRoom(name, options.MaxPlayers, player);
        room.IsOpen = options.IsOpen;
        room.IsVisible = options.IsVisible;
        return room;
    }
}
