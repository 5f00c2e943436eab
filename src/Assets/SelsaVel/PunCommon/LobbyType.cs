/// <summary>Options for types of lobbies.</summary>
public enum LobbyType : byte
{
    Default = 0,

    /// <summary>
    /// Value 1 has no member; SqlLobby is 2 and AsyncRandomLobby is 3.
    /// </summary>
    SqlLobby = 2,

    AsyncRandomLobby = 3
}
