// Stand-in for PUN classic's Photon.PunBehaviour (the callbacks that PhotonNetwork sends to every live one),
// and its PunTurnManager with IPunTurnManagerCallbacks, timing turns on the engine's clock.
using UnityEngine;

namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnJoinedLobby()
        {
        }

        public virtual void OnDisconnectedFromPhoton()
        {
        }

        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
        }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
        }

        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
        }

        public virtual void OnCreatedRoom()
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
        }
    }
}

public interface IPunTurnManagerCallbacks
{
    void OnTurnBegins(int turn);

    void OnTurnCompleted(int turn);

    void OnPlayerMove(PhotonPlayer player, int turn, object move);

    void OnPlayerFinished(PhotonPlayer player, int turn, object move);

    void OnTurnTimeEnds(int turn);
}

public class PunTurnManager : Photon.PunBehaviour
{
    private float turnStart;
    private bool timeEndReported = true;

    public IPunTurnManagerCallbacks TurnManagerListener;

    public float TurnDuration = 20f;

    public int Turn { get; private set; }

    public float RemainingSecondsInTurn
    {
        get { return Mathf.Max(0f, TurnDuration - (Engine.Time - turnStart)); }
    }

    /// <summary>
    /// The turn changes locally and OnTurnBegins is called at once here, while PUN's manager writes
    /// the turn to room properties and reports it when they come back.
    /// </summary>
    public void BeginTurn()
    {
        Turn++;
        turnStart = Engine.Time;
        timeEndReported = false;
        if (TurnManagerListener != null)
        {
            TurnManagerListener.OnTurnBegins(Turn);
        }
    }

    private void Update()
    {
        if (timeEndReported || RemainingSecondsInTurn > 0f)
        {
            return;
        }
        timeEndReported = true;
        if (TurnManagerListener != null)
        {
            TurnManagerListener.OnTurnTimeEnds(Turn);
        }
    }
}
