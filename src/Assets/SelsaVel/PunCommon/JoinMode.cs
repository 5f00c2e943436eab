/// <summary>
/// Byte-backed; Default is 0, the value an unset JoinMode field holds.
/// </summary>
public enum JoinMode : byte
{
    Default = 0,

    /// <summary>Creates the room if it does not exist.</summary>
    CreateIfNotExists = 1,

    /// <summary>Joins or rejoins the room.</summary>
    JoinOrRejoin = 2,

    /// <summary>Only rejoining a game but not hosting it.</summary>
    RejoinOnly = 3,
}
