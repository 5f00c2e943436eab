/*
 * Lists four shape kinds: sphere and cube, each as wireframe or solid.
 */
namespace ExitGames.Client.GUI
{
    public enum GizmoType
    {
        WireSphere,
        Sphere,
        WireCube,
        Cube
    }
}
