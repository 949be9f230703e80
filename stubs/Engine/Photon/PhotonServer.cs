// Stand-in for Photon's cloud: the in-process server behind PhotonNetwork, plus its host side (remote rooms, players and their messages).
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Photon.Pun
{
    internal enum ClientState { Disconnected, ConnectingToMaster, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnecting }

    public static class PhotonServer
    {
        public class Message
        {
            public string Kind, Name, Target;
            public int ViewID;
            public byte Code;
            public object[] Args;
            public override string ToString() => Kind + " " + (Kind == "Event" ? Code.ToString() : Name) + " view " + ViewID + " to " + Target
                + " (" + string.Join(", ", (Args ?? new object[0]).Select(a => a ?? "null")) + ")";
        }

        // Rooms that exist on the server (those open, visible and not full are listed in the lobby).
        public static readonly List<Room> Rooms = new List<Room>();
        // What this client sent to the other players (RPCs, events, instantiations, destroys), oldest first.
        public static readonly List<Message> Sent = new List<Message>();
        // The last values each of this client's observed views wrote to its stream, by ViewID.
        public static readonly Dictionary<int, object[]> LastSerialized = new Dictionary<int, object[]>();
        public static float SerializationInterval = 0.1f;

        internal static ClientState state;
        internal static Room current;
        internal static Player local = NewPlayer("", true);
        internal static float startTime;
        internal static readonly List<object> targets = new List<object>();
        static readonly List<Action> queue = new List<Action>();
        static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        static readonly List<(GameObject go, Player owner)> spawned = new List<(GameObject, Player)>();
        static float nextSerialize;

        static PhotonServer() { Host.BeforeUpdate += Tick; }

        public static void Reset()
        {
            queue.Clear(); targets.Clear(); views.Clear(); spawned.Clear(); Rooms.Clear(); Sent.Clear(); LastSerialized.Clear();
            state = ClientState.Disconnected;
            current = null;
            local = NewPlayer("", true);
            PhotonNetwork.PrefabPool = new DefaultPool();
            startTime = Time.unscaledTime;
            nextSerialize = 0;
        }

        static Player NewPlayer(string nickName, bool isLocal) => new Player(nickName, -1, isLocal);

        // ---- host side ----
        public static Room CreateRemoteRoom(string name, int maxPlayers, Hashtable props, params string[] playerNames)
        {
            if (FindRoom(name) != null) { Debug.LogError("A room named '" + name + "' already exists on the server."); return null; }
            var room = new Room(name, maxPlayers, true, true, props);
            Rooms.Add(room);
            foreach (var n in playerNames) room.AddPlayer(NewPlayer(n, false));
            RoomChanged(room);
            return room;
        }

        // Puts another player into the given room, or into the room this client is in.
        public static Player AddRemotePlayer(string nickName, Room room = null)
        {
            room = room ?? current;
            if (room == null || !Rooms.Contains(room)) { Debug.LogError("AddRemotePlayer: no such room on the server."); return null; }
            var p = room.AddPlayer(NewPlayer(nickName, false));
            if (room == current && state == ClientState.Joined) Callback(c => c.OnPlayerEnteredRoom(p));
            RoomChanged(room);
            return p;
        }

        // The player leaves their room; the objects they instantiated are destroyed here.
        public static void RemoveRemotePlayer(Player player)
        {
            var room = player?.room;
            if (room == null || player.IsLocal) return;
            bool here = room == current;
            if (here) foreach (var s in spawned.Where(s => s.owner == player).ToArray()) Despawn(s.go);
            room.RemovePlayer(player);
            if (room.PlayerCount == 0) Rooms.Remove(room);
            if (here && state == ClientState.Joined) Callback(c => c.OnPlayerLeftRoom(player));
            RoomChanged(room);
        }

        // A copy of the prefab owned by another player in this client's room (IsMine false).
        public static GameObject InstantiateRemote(Player owner, string prefabName, Vector3 position, Quaternion rotation, object[] data = null)
        {
            if (owner == null || owner.IsLocal || current == null || owner.room != current)
            {
                Debug.LogError("InstantiateRemote: the owner must be another player in this client's room.");
                return null;
            }
            return Spawn(owner, prefabName, position, rotation, data, false);
        }

        public static void DeliverRpc(PhotonView view, string methodName, Player sender, params object[] args)
        {
            if (view == null) { Debug.LogError("DeliverRpc: no PhotonView for " + methodName); return; }
            // sender is not used: the RPC method gets an empty PhotonMessageInfo, where PUN's
            // would name the sender and the send time.
            view.ExecuteRpc(methodName, args ?? new object[0]);
        }

        public static void DeliverEvent(byte code, object content, Player sender)
        {
            if (state != ClientState.Joined) { Debug.LogWarning("DeliverEvent(" + code + ") ignored: the client is not in a room."); return; }
            // sender is dropped, since this EventData holds only Code and CustomData, while
            // Photon's EventData also gives the event's Sender.
            DispatchEvent(new EventData { Code = code, CustomData = content });
        }

        // Feeds values that the view's owner wrote to its stream to this client's copy (reading stream).
        public static void DeliverSerialize(PhotonView view, params object[] values)
        {
            if (view == null) return;
            if (view.IsMine) { Debug.LogWarning("DeliverSerialize ignored: view " + view.ViewID + " is owned by this client."); return; }
            var stream = new PhotonStream(false, values);
            var info = new PhotonMessageInfo();
            // Every IPunObservable on the GameObject reads the values, while PUN feeds only the
            // components in the view's ObservedComponents list.
            foreach (var o in view.GetComponents<IPunObservable>())
                try { o.OnPhotonSerializeView(stream, info); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---- client internals ----
        internal static void Enqueue(Action a) => queue.Add(a);

        static void Tick()
        {
            var batch = queue.ToArray();
            queue.Clear();
            foreach (var a in batch)
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            float now = Time.unscaledTime;
            if (nextSerialize - now > SerializationInterval) nextSerialize = now;
            if (state == ClientState.Joined && now >= nextSerialize)
            {
                nextSerialize = now + SerializationInterval;
                SerializeOwnViews();
            }
        }

        static void SerializeOwnViews()
        {
            foreach (var v in views.Values.ToArray())
            {
                if (v == null || !v.isActiveAndEnabled || !v.IsMine) continue;
                // Every IPunObservable on the GameObject writes here, while PUN serializes only
                // the view's ObservedComponents; the written values are never sent, only kept in
                // LastSerialized.
                var observed = v.GetComponents<IPunObservable>();
                if (observed.Length == 0) continue;
                var stream = new PhotonStream(true, null);
                var info = new PhotonMessageInfo();
                foreach (var o in observed)
                    try { o.OnPhotonSerializeView(stream, info); } catch (Exception e) { Debug.LogException(e); }
                LastSerialized[v.ViewID] = stream.ToArray();
            }
        }

        // Calls a PUN callback on every enabled MonoBehaviourPunCallbacks and on registered ones.
        internal static void Callback(Action<MonoBehaviourPunCallbacks> call)
        {
            // PUN calls only registered targets, and its MonoBehaviourPunCallbacks registers
            // itself when enabled; this stub's class never registers itself, so active instances
            // are found in the scene instead.
            var list = new List<MonoBehaviourPunCallbacks>(Object.FindObjectsOfType<MonoBehaviourPunCallbacks>());
            foreach (var t in targets.ToArray())
                if (t is MonoBehaviourPunCallbacks m && m != null && !list.Contains(m)) list.Add(m);
            foreach (var cb in list)
            {
                if (cb == null || !cb.isActiveAndEnabled && !targets.Contains(cb)) continue;
                try { call(cb); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void DispatchEvent(EventData ev)
        {
            foreach (var t in targets.ToArray())
            {
                if (t is Object o && o == null || !(t is IOnEventCallback cb)) continue;
                try { cb.OnEvent(ev); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Log(string kind, int viewId, string name, byte code, string target, object[] args)
        {
            Sent.Add(new Message { Kind = kind, ViewID = viewId, Name = name, Code = code, Target = target, Args = args });
            if (Sent.Count > 1000) Sent.RemoveAt(0);
        }

        internal static Room FindRoom(string name) => Rooms.FirstOrDefault(r => r.Name == name);

        internal static List<RoomInfo> RoomList() => Rooms.Where(r => r.Listed).Select(r => new RoomInfo(r)).ToList();

        // Lobby members get an update with the changed room alone, marked RemovedFromList once it is gone, shut, hidden or full.
        internal static void RoomChanged(Room room)
        {
            if (state != ClientState.JoinedLobby) return;
            var list = new List<RoomInfo> { new RoomInfo(room, !room.Listed || !Rooms.Contains(room)) };
            Callback(c => c.OnRoomListUpdate(list));
        }

        internal static void LeaveCurrentRoom()
        {
            var room = current;
            foreach (var s in spawned.ToArray()) Despawn(s.go);
            spawned.Clear();
            room.RemovePlayer(local);
            local.ActorNumber = -1;
            current = null;
            if (room.PlayerCount == 0) Rooms.Remove(room);
            RoomChanged(room);
        }

        // ---- views and network-instantiated objects ----
        internal static GameObject Spawn(Player owner, string prefabName, Vector3 position, Quaternion rotation, object[] data, bool send)
        {
            var go = PhotonNetwork.PrefabPool.Instantiate(prefabName, position, rotation);
            if (go == null) return null;
            int actor = owner?.ActorNumber ?? 0;
            foreach (var v in go.GetComponentsInChildren<PhotonView>(true))
            {
                v.networkInstantiated = true;
                v.Owner = owner;
                v.ViewID = AllocateViewID(actor);
                v.InstantiationData = data;
            }
            var root = go.GetComponent<PhotonView>();
            if (send) Log("Instantiate", root != null ? root.ViewID : 0, prefabName, 0, "Others", data);
            spawned.Add((go, owner));
            go.SetActive(true);
            return go;
        }

        internal static void Despawn(GameObject go)
        {
            foreach (var v in go.GetComponentsInChildren<PhotonView>(true)) UnregisterView(v);
            spawned.RemoveAll(s => ReferenceEquals(s.go, go));
            if (go != null) PhotonNetwork.PrefabPool.Destroy(go);
        }

        internal static int AllocateViewID(int actor)
        {
            for (int n = 1; n < 1000; n++)
            {
                int id = actor * 1000 + n;
                if (!views.TryGetValue(id, out var v) || v == null) return id;
            }
            Debug.LogError("Player " + actor + " has used up all its view numbers.");
            return 0;
        }

        internal static void RegisterView(PhotonView v)
        {
            if (v.ViewID == 0) return;
            if (views.TryGetValue(v.ViewID, out var old) && old != null && !ReferenceEquals(old, v))
                Debug.LogError("Two views share the number " + v.ViewID + ": " + old + " and now " + v + ".");
            views[v.ViewID] = v;
        }

        internal static void UnregisterView(PhotonView v)
        {
            if (views.TryGetValue(v.ViewID, out var o) && ReferenceEquals(o, v)) views.Remove(v.ViewID);
        }

        internal static PhotonView FindView(int viewID) => views.TryGetValue(viewID, out var v) && v != null ? v : null;
    }
}
