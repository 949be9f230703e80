// Stand-in for Photon PUN's PhotonNetwork (one local client of the in-process server in PhotonServer) and its prefab pool.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public interface IPunPrefabPool
    {
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
        void Destroy(GameObject gameObject);
    }

    // Hands out inactive copies of the prefabs the host put in ResourceCache.
    public class DefaultPool : IPunPrefabPool
    {
        public readonly Dictionary<string, GameObject> ResourceCache = new Dictionary<string, GameObject>();

        public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
        {
            // Only prefabs placed in ResourceCache are found here, while PUN's DefaultPool loads a
            // missing prefab with Resources.Load and caches it.
            if (!ResourceCache.TryGetValue(prefabId, out var res) || res == null)
            {
                Debug.LogError("No prefab called " + prefabId + " was put in the pool.");
                return null;
            }
            bool wasActive = res.activeSelf;
            if (wasActive) res.SetActive(false);
            GameObject instance = Object.Instantiate(res, position, rotation);
            if (wasActive) res.SetActive(true);
            return instance;
        }

        public void Destroy(GameObject gameObject) => Object.Destroy(gameObject);
    }

    public static class PhotonNetwork
    {
        public static IPunPrefabPool PrefabPool = new DefaultPool();

        static ClientState State { get => PhotonServer.state; set => PhotonServer.state = value; }
        public static Player LocalPlayer => PhotonServer.local;
        public static Room CurrentRoom => PhotonServer.current;
        public static bool IsConnected => State != ClientState.Disconnected;
        public static bool InLobby => State == ClientState.JoinedLobby;
        public static bool InRoom => State == ClientState.Joined;
        public static bool IsMasterClient => LocalPlayer.IsMasterClient;
        public static Player[] PlayerList => CurrentRoom == null ? new Player[0] : CurrentRoom.Players.Values.OrderBy(p => p.ActorNumber).ToArray();
        public static Player[] PlayerListOthers => PlayerList.Where(p => !p.IsLocal).ToArray();
        /// <summary>
        /// Counts seconds of this machine's unscaled time since the last PhotonServer.Reset, while
        /// in PUN Time follows the server's clock and is shared by all clients in the room.
        /// </summary>
        public static double Time => UnityEngine.Time.unscaledTime - PhotonServer.startTime;

        static bool OnMaster => State == ClientState.ConnectedToMaster || State == ClientState.JoinedLobby;

        /// <summary>
        /// No server settings are read and no server is reached here: the queued step moves the
        /// state to ConnectedToMaster on the next tick.
        /// </summary>
        public static bool ConnectUsingSettings()
        {
            if (State != ClientState.Disconnected)
            {
                Debug.LogWarning("Already connecting or connected (" + State + "), so this connect call does nothing.");
                return false;
            }
            State = ClientState.ConnectingToMaster;
            PhotonServer.Enqueue(ConnectedToMaster);
            return true;
        }

        static void ConnectedToMaster()
        {
            if (State != ClientState.ConnectingToMaster) return;
            State = ClientState.ConnectedToMaster;
            PhotonServer.Callback(c => c.OnConnectedToMaster());
        }

        public static bool JoinLobby()
        {
            if (!OnMaster)
            {
                Debug.LogError("Cannot enter the lobby now (" + State + "): connect first and leave any room.");
                return false;
            }
            bool joined = false;
            PhotonServer.Enqueue(() =>
            {
                if (!OnMaster) return;
                joined = true;
                State = ClientState.JoinedLobby;
                PhotonServer.Callback(c => c.OnJoinedLobby());
            });
            PhotonServer.Enqueue(() =>
            {
                if (!joined) return;
                var list = PhotonServer.RoomList();
                PhotonServer.Callback(c => c.OnRoomListUpdate(list));
            });
            return true;
        }

        public static bool LeaveLobby()
        {
            if (!InLobby) return false;
            PhotonServer.Enqueue(() => { if (State == ClientState.JoinedLobby) State = ClientState.ConnectedToMaster; });
            return true;
        }

        /// <summary>
        /// expectedUsers is ignored in this stub, while PUN passes it to the server to reserve
        /// places for those users.
        /// </summary>
        public static bool JoinRoom(string roomName, string[] expectedUsers = null) => Join("JoinRoom", roomName, null, false);

        /// <summary>
        /// typedLobby and expectedUsers are ignored here, while PUN creates the room in that lobby
        /// and reserves places for the expected users.
        /// </summary>
        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
            => Join("JoinOrCreateRoom", roomName, roomOptions ?? new RoomOptions(), true);

        static bool Join(string op, string roomName, RoomOptions options, bool create)
        {
            if (!OnMaster)
            {
                Debug.LogError(op + ": not ready for rooms yet (" + State + ").");
                return false;
            }
            if (string.IsNullOrEmpty(roomName))
            {
                Debug.LogError(op + ": no room name given.");
                return false;
            }
            var back = State;
            State = ClientState.Joining;
            PhotonServer.Enqueue(() =>
            {
                if (State != ClientState.Joining) return;
                var room = PhotonServer.FindRoom(roomName);
                if (room == null && create)
                {
                    room = new Room(roomName, options.MaxPlayers, options.IsOpen, options.IsVisible, null);
                    PhotonServer.Rooms.Add(room);
                }
                string fail = room == null ? "there is no such room" : !room.IsOpen ? "the room is shut"
                    : room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers ? "the room has no free place" : null;
                if (fail != null)
                {
                    Debug.LogWarning(op + " " + roomName + ": " + fail + ".");
                    State = back;
                    return;
                }
                room.AddPlayer(LocalPlayer);
                PhotonServer.current = room;
                State = ClientState.Joined;
                PhotonServer.RoomChanged(room);
                PhotonServer.Callback(c => c.OnJoinedRoom());
            });
            return true;
        }

        /// <summary>
        /// becomeInactive is ignored in this stub, so the local player is always removed from the
        /// room, while PUN can keep the player in the room as inactive.
        /// </summary>
        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom)
            {
                Debug.LogWarning("Nothing to leave: the client is in no room (" + State + ").");
                return false;
            }
            State = ClientState.Leaving;
            PhotonServer.Enqueue(() =>
            {
                if (State != ClientState.Leaving) return;
                PhotonServer.LeaveCurrentRoom();
                State = ClientState.ConnectingToMaster;
                PhotonServer.Enqueue(ConnectedToMaster);
            });
            return true;
        }

        public static void Disconnect()
        {
            if (State == ClientState.Disconnected) return;
            State = ClientState.Disconnecting;
            PhotonServer.Enqueue(() =>
            {
                if (State != ClientState.Disconnecting) return;
                if (CurrentRoom != null) PhotonServer.LeaveCurrentRoom();
                State = ClientState.Disconnected;
            });
        }

        /// <summary>
        /// sendOptions is ignored and nothing reaches another client: events meant for others are
        /// only recorded in PhotonServer.Sent, and only a copy for this client is dispatched.
        /// </summary>
        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!InRoom)
            {
                Debug.LogWarning("Event " + eventCode + " dropped: events go out only from inside a room.");
                return false;
            }
            var to = raiseEventOptions?.Receivers ?? ReceiverGroup.Others;
            bool toSelf = to == ReceiverGroup.All || to == ReceiverGroup.MasterClient && IsMasterClient;
            if (!(to == ReceiverGroup.MasterClient && IsMasterClient))
                PhotonServer.Log("Event", 0, null, eventCode, to.ToString(), new[] { eventContent });
            if (toSelf)
            {
                var ev = new EventData { Code = eventCode, CustomData = eventContent };
                PhotonServer.Enqueue(() => PhotonServer.DispatchEvent(ev));
            }
            return true;
        }

        public static void AddCallbackTarget(object target)
        {
            if (target != null && !PhotonServer.targets.Contains(target)) PhotonServer.targets.Add(target);
        }

        public static void RemoveCallbackTarget(object target) => PhotonServer.targets.Remove(target);

        /// <summary>
        /// group is ignored here, while PUN puts the new object's views into that interest group.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (!InRoom)
            {
                Debug.LogError("Cannot make a networked " + prefabName + " outside a room (" + State + ").");
                return null;
            }
            return PhotonServer.Spawn(LocalPlayer, prefabName, position, rotation, data, true);
        }

        public static GameObject InstantiateRoomObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (!InRoom || !IsMasterClient)
            {
                Debug.LogError("Only the room's master client makes room objects; " + prefabName + " was not made.");
                return null;
            }
            return PhotonServer.Spawn(null, prefabName, position, rotation, data, true);
        }

        public static void Destroy(GameObject targetGo)
        {
            if (targetGo == null) return;
            var view = targetGo.GetComponent<PhotonView>();
            if (view == null)
            {
                Debug.LogError(targetGo + " has no view, so it cannot be removed over the network.");
                return;
            }
            if (!view.IsMine)
            {
                Debug.LogError(view + " belongs to another player, so this client cannot remove it.");
                return;
            }
            if (InRoom) PhotonServer.Log("Destroy", view.ViewID, targetGo.name, 0, "Others", null);
            PhotonServer.Despawn(targetGo);
        }
    }
}
