/// <summary>The options for synchronization available for the Photon Rigidbody (2D) View.</summary>
public enum OnSerializeRigidBody
{
    /// <summary>Only velocity gets synchronized.</summary>
    OnlyVelocity = 0,

    /// <summary>Only angular velocity gets synchronized.</summary>
    OnlyAngularVelocity = 1,

    /// <summary>Synchronize Velocity and Angular Velocity.</summary>
    All = 2
}
