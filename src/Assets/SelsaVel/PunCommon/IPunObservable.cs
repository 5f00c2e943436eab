/// <summary>
/// Defines a method for observable PUN scripts (similar to MonoBehaviour) used via PhotonView.
/// </summary>
/// <remarks>
/// Implement this method to make your script observable.
/// 
/// If the script is attached to a PhotonView (as in, is "observed"), the PhotonView will call OnPhotonSerializeView
/// for your script as often as configured. As this is called from PhotonView, your script needs to be in an
/// enabled and active GameObject.
/// 
/// Note that the sequence of read and write must be the same.
/// </remarks>
/// <seealso cref="PhotonNetwork.sendRateOnSerialize"/>
public interface IPunObservable
{
    /// <summary>Called by PUN several times per second, so that your script can write and read synchronization data for the PhotonView.</summary>
    /// <remarks>
    /// The PhotonStream is in "writing" mode on the client that controls a PhotonView
    /// and in "reading" mode on the remote clients that receive what the controlling client sends.
    /// </remarks>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
