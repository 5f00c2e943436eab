/// <summary>
/// Internal kinds of room entry request, explicitly numbered zero through three.
/// </summary>
internal enum JoinType
{
    CreateRoom = 0,

    JoinRoom = 1,

    JoinRandomRoom = 2,

    JoinOrCreateRoom = 3,
}
