/// <summary>
/// These are single choices, not flags: PositionAndRotation (3) and All (4) are their own values,
/// not bit combinations.
/// </summary>
public enum OnSerializeTransform
{
    /// <summary>Send only the position over the network.</summary>
    OnlyPosition = 0,

    /// <summary>Send only the rotation of the transform over the network.</summary>
    OnlyRotation = 1,

    /// <summary>Send only the scale of the transform over the network.</summary>
    OnlyScale = 2,

    /// <summary>Send position and rotation of the transform over the network.</summary>
    PositionAndRotation = 3,

    /// <summary>Send position, rotation and scale of the transform over the network.</summary>
    All = 4
}
