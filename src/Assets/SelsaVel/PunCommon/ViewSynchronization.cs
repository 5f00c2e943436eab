/// <summary>
/// Options for synchronization of PhotonView component.
/// </summary>
/// <remarks>
/// This type is used by the PhotonView.Synchronization field.
/// </remarks>
public enum ViewSynchronization
{
    /// <summary>No synchronization.</summary>
    Off = 0,

    /// <summary>Changed data is sent in regular intervals but only when it changed in that interval.</summary>
    ReliableDeltaCompressed = 1,

    /// <summary>Data is sent unreliable in intervals.</summary>
    Unreliable = 2,

    /// <summary>Data is sent unreliable when changed.</summary>
    UnreliableOnChange = 3
}
