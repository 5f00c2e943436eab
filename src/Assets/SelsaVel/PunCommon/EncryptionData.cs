/// <summary>
/// Keys for encryption setup Dictionary entries.
/// </summary>
/// <remarks>
/// Payload encryption and datagram encryption are setup differently but may use certain same Dictionary fields.
/// These constants ease lookup of these fields.
/// </remarks>
public static class EncryptionDataParameters
{
    /// <summary>Encryption mode which can be 0 or 10 atm. Affects which fields are filled by encryption setup.</summary>
    public const byte Mode = 0;

    /// <summary>First secret.</summary>
    public const byte Secret1 = 1;

    /// <summary>Second secret.</summary>
    public const byte Secret2 = 2;
}
