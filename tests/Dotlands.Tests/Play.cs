using System.Linq;
using ExitGames.Client.Photon;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using CHController;
using CHModel;
using Dotlands.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dotlands.Tests
{
    /// <summary>Opens a scene on a fresh engine through the example's scene code, as a first launch would.</summary>
    public static class Play
    {
        public static Host Open(string scene, CHGameMode mode = CHGameMode.TwoPlayers)
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            PhotonCloud.Reset();
            FB.LogOut();
            FB.Account = null;
            RemoteSettings.Values.Clear();
            UnityPurchasing.ClearPaid();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.platform = RuntimePlatform.Android;
            CHGameController.GameMode = mode;
            Host host = new Host(false);
            host.Start(scene);
            return host;
        }

        public static CHGameController Game
        {
            get { return CHGameController.Instance; }
        }

        public static CHMenuController Menu
        {
            get { return Engine.Behaviours<CHMenuController>().Single(); }
        }

        public static CHPlayer Player(char letter)
        {
            return Host.Players().Single(p => p.Key == letter).Value;
        }

        public static bool Drawn(int row, int column, CHEdge edge)
        {
            return Host.Board().TileAt(row, column).LineAtEdge(edge).Selected;
        }

        // The properties a client of this game sets for itself: its player's, flat and under "playerProperties"
        public static Hashtable Properties(string name, int avatar)
        {
            Hashtable own = new Hashtable { { "name", name }, { "avatar", avatar }, { "fbidentifier", string.Empty }, { "score", 0 }, { "available", true }, { "turn", false } };
            Hashtable properties = new Hashtable { { "playerProperties", own } };
            foreach (var pair in own)
            {
                properties[pair.Key] = pair.Value;
            }
            return properties;
        }
    }
}
