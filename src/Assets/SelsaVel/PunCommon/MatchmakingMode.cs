/// <summary>
/// Options to define how matchmaking should find a fitting room.
/// </summary>
/// <remarks>Specify via PhotonNetwork.JoinRandomRoom. Defined in code as byte sent to server.</remarks>
public enum MatchmakingMode : byte
{
    /// <summary>
    /// Fill up rooms (oldest first) to get players together as fast as possible. Default.
    /// </summary>
    FillRoom = 0,

    /// <summary>
    /// Distribute players across available rooms sequentially.
    /// </summary>
    SerialMatching = 1,

    /// <summary>
    /// Joins a (fitting) room randomly.
    /// </summary>
    RandomMatching = 2
}
