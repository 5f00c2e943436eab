/// <summary>Valid options for setting up encrypted connections.</summary>
public enum EncryptionMode
{
    /// <summary>Payload encryption.</summary>
    PayloadEncryption = 0,

    /// <summary>Datagram encryption.</summary>
    DatagramEncryption = 10
}
