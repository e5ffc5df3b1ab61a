// Stand-in for Photon PUN (Photon.Pun, Photon.Realtime, ExitGames.Client.Photon): one local room of
// players, its master client and local player, and event delivery to the callback targets.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;
        public int Sender;
        public object CustomData;
    }
}

namespace Photon.Realtime
{
    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }

    public class Player
    {
        public Player(int actorNumber, string nickName)
        {
            ActorNumber = actorNumber;
            NickName = nickName;
        }

        public int ActorNumber { get; }

        public string NickName { get; set; }
    }

    public class Room
    {
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();

        public int MasterClientId { get; set; }

        public Player GetPlayer(int id) => Players.TryGetValue(id, out Player player) ? player : null;
    }
}

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        /// <summary>Stand-in: the objects registered for network callbacks.</summary>
        public static readonly List<object> CallbackTargets = new List<object>();

        // Set by whoever plays the game's part when it joins the room.
        public static Room CurrentRoom { get; set; }

        public static Player LocalPlayer { get; set; }

        public static bool InRoom => CurrentRoom != null;

        public static Player MasterClient => CurrentRoom?.GetPlayer(CurrentRoom.MasterClientId);

        public static bool IsMasterClient => InRoom && LocalPlayer != null && LocalPlayer == MasterClient;

        public static void AddCallbackTarget(object target)
        {
            if (!CallbackTargets.Contains(target))
            {
                CallbackTargets.Add(target);
            }
        }

        public static void RemoveCallbackTarget(object target) => CallbackTargets.Remove(target);

        /// <summary>Stand-in call: a frame arrives from the network and goes to every event callback target.</summary>
        public static void ReceiveEvent(EventData photonEvent)
        {
            foreach (IOnEventCallback target in CallbackTargets.OfType<IOnEventCallback>().ToList())
            {
                target.OnEvent(photonEvent);
            }
        }
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID;
        public Player Owner;
    }
}
