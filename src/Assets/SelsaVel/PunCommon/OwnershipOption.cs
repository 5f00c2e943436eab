/// <summary>Defines if ownership of a PhotonView is fixed, can be requested or simply taken.</summary>
public enum OwnershipOption
{
    /// <summary>Ownership of a PhotonView is fixed to the actor that created a GameObject.</summary>
    Fixed = 0,

    /// <summary>Ownership can be taken away from the current owner who can't object.</summary>
    Takeover = 1,

    /// <summary>Ownership can only be taken away from the current owner when the owner agrees to give up ownership.</summary>
    Request = 2
}
