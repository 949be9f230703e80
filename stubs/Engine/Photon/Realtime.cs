// Stand-in for Photon's Photon.Realtime types (Player, Room, RoomInfo, options, receiver groups, event callbacks).
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public class Player
    {
        public string NickName;
        public int ActorNumber;
        public readonly bool IsLocal;
        internal Room room;

        internal Player(string nickName, int actorNumber, bool isLocal)
        {
            NickName = nickName; ActorNumber = actorNumber; IsLocal = isLocal;
        }

        public bool IsMasterClient => room != null && room.MasterClientId == ActorNumber;
        public override string ToString() => NickName + " (player " + ActorNumber + ")";
    }

    public class RoomInfo
    {
        protected string name;
        protected int maxPlayers;
        protected bool isOpen = true, isVisible = true;
        protected Hashtable customProperties = new Hashtable();
        int playerCount;

        public string Name => name;
        public virtual int PlayerCount => playerCount;
        public int MaxPlayers => maxPlayers;
        public bool IsOpen => isOpen;
        public bool IsVisible => isVisible;
        public Hashtable CustomProperties => customProperties;
        public bool RemovedFromList { get; private set; }

        internal RoomInfo(string name) { this.name = name; }
        internal RoomInfo(Room r, bool removed = false)
        {
            name = r.Name; maxPlayers = r.MaxPlayers; isOpen = r.IsOpen; isVisible = r.IsVisible; RemovedFromList = removed;
            playerCount = r.PlayerCount; customProperties = new Hashtable(r.CustomProperties);
        }
        public override string ToString() => name + ", " + PlayerCount + " of " + maxPlayers + " players" + (isOpen ? "" : ", shut") + (isVisible ? "" : ", hidden");
    }

    public class Room : RoomInfo
    {
        public readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
        public int MasterClientId;
        internal int nextActor = 1;

        internal Room(string name, int maxPlayers, bool isOpen, bool isVisible, Hashtable props) : base(name)
        {
            this.maxPlayers = maxPlayers; this.isOpen = isOpen; this.isVisible = isVisible;
            if (props != null) customProperties = new Hashtable(props);
        }

        public override int PlayerCount => Players.Count;
        public new bool IsOpen { get => isOpen; set { isOpen = value; PhotonServer.RoomChanged(this); } }
        public new bool IsVisible { get => isVisible; set { isVisible = value; PhotonServer.RoomChanged(this); } }

        // Merges the given properties into the room's (a null value removes the key).
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            // Applies the change at once and raises no OnRoomPropertiesUpdate, while in Photon the
            // room's properties change only when the server's update comes back.
            if (propertiesToSet == null) return false;
            foreach (var kv in propertiesToSet.ToArray())
                if (kv.Value == null) customProperties.Remove(kv.Key); else customProperties[kv.Key] = kv.Value;
            PhotonServer.RoomChanged(this);
            return true;
        }

        internal Player AddPlayer(Player p)
        {
            p.ActorNumber = nextActor++;
            p.room = this;
            Players[p.ActorNumber] = p;
            if (!Players.ContainsKey(MasterClientId)) MasterClientId = p.ActorNumber;
            return p;
        }

        internal void RemovePlayer(Player p)
        {
            Players.Remove(p.ActorNumber);
            p.room = null;
            if (!Players.ContainsKey(MasterClientId)) MasterClientId = Players.Count == 0 ? 0 : Players.Keys.Min();
        }

        internal bool Listed => isVisible && isOpen && Players.Count > 0 && (maxPlayers <= 0 || Players.Count < maxPlayers);
    }

    public class RoomOptions
    {
        public bool IsOpen = true;
        public bool IsVisible = true;
        public int MaxPlayers;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public enum ReceiverGroup { Others, All, MasterClient }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
    }

    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }
}
