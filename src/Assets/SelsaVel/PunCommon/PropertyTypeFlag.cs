/// <summary>Options for the type of properties sent in OpSetProperties or OpGetProperties.</summary>
[System.FlagsAttribute]
public enum PropertyTypeFlag : byte
{
    None = 0x00,
    Game = 0x01,
    Actor = 0x02,
    /// <summary>
    /// Equals Game | Actor (0x01 | 0x02), so a flag test matches both.
    /// </summary>
    GameAndActor = 0x03
}
