/// <summary>
/// Explicit values; an unset field means MasterServer, not NameServer.
/// </summary>
public enum ServerConnection
{
    /// <summary>Operations can be called on Master Server which interconnects Game Servers</summary>
    MasterServer = 0,

    /// <summary>Operations can be called on Game Servers where multiplayer games are hosted.</summary>
    GameServer = 1,

    /// <summary>Name Server provides a list of addresses for Master Server per region.</summary>
    NameServer = 2
}
