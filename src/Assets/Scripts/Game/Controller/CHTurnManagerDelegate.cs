/*
 * Implements the PUN turn-manager callbacks by logging each one and doing nothing else. The
 * protected constructor means instances can only be created through subclasses.
 */
using UnityEngine;

namespace CHNetwork
{
    public class CHTurnManagerDelegate : IPunTurnManagerCallbacks
    {
        protected CHTurnManagerDelegate ()
        {
        }

        public void OnTurnBegins(int turn)
        {
            Debug.Log("OnTurnBegins");
        }

        public void OnTurnCompleted(int turn)
        {
            Debug.Log("OnTurnCompleted");
        }

        public void OnPlayerMove(PhotonPlayer player, int turn, object move)
        {
            Debug.Log("OnPlayerMove");
        }

        public void OnPlayerFinished(PhotonPlayer player, int turn, object move)
        {
            Debug.Log("OnPlayerFinished");
        }

        public void OnTurnTimeEnds(int turn)
        {
            Debug.Log("OnTurnTimeEnds");
        }
    }
}
