/// <summary>
/// This interface is a way of overwriting how PUN instantiates, destroys and pools networked GameObjects like prefabs and scene objects.
/// </summary>
/// <remarks>
/// This is an advanced interface. Extend this interface, implement Instantiate and Destroy and assign
/// your instance of it to PhotonNetwork.PrefabPool.
/// </remarks>
public interface IPunPrefabPool
{
    /// <summary>
    /// Called to get an instance of a prefab (does not return scene objects).
    /// </summary>
    /// <param name="prefabId">String identifier for the prefab.</param>
    /// <param name="position">Position Vector3 for the instance to be in.</param>
    /// <param name="rotation">Rotation Quaternion for the instance.</param>
    /// <returns>A new or reused/reinitialized instance of the prefab.</returns>
    UnityEngine.GameObject Instantiate(string prefabId, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation);

    /// <summary>
    /// Called to destroy an instance of a prefab.
    /// </summary>
    /// <remarks>
    /// This method is passed a GameObject that was previously instantiated.
    /// </remarks>
    /// <param name="gameObject">The instance that is being destroyed.</param>
    void Destroy(UnityEngine.GameObject gameObject);
}
