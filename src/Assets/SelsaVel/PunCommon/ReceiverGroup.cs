/// <summary>
/// Byte-backed; Others is 0, so an unset value addresses the other players.
/// </summary>
public enum ReceiverGroup : byte
{
    /// <summary>Default value and up to server implementation which group is addressed by this (currently all other players).</summary>
    Others = 0,

    /// <summary>All clients in the same room (including this one).</summary>
    All = 1,

    /// <summary>The Master Client only.</summary>
    MasterClient = 2
}
