// Stand-in for Photon PUN's view types: PhotonView, MonoBehaviourPun(Callbacks), PunRPC, IPunObservable, PhotonStream, PhotonMessageInfo, RpcTarget.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public enum RpcTarget { All, Others, MasterClient, AllBuffered }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    /// <summary>
    /// Carries nothing in this stub, while PUN's PhotonMessageInfo gives the Sender, the photonView
    /// and the time the message was sent.
    /// </summary>
    public struct PhotonMessageInfo { }

    public class PhotonStream
    {
        readonly List<object> data;
        int readIndex;

        public PhotonStream(bool write, object[] incomingData)
        {
            IsWriting = write;
            data = incomingData == null ? new List<object>() : new List<object>(incomingData);
        }

        public bool IsWriting { get; }

        public void SendNext(object obj)
        {
            if (!IsWriting) { Debug.LogError("This stream is for reading; nothing can be written to it."); return; }
            data.Add(obj);
        }

        public object ReceiveNext()
        {
            if (IsWriting) { Debug.LogError("This stream is for writing; nothing can be read from it."); return null; }
            if (readIndex >= data.Count) { Debug.LogError("All " + data.Count + " values of the stream were read already."); return null; }
            return data[readIndex++];
        }

        public object[] ToArray() => data.ToArray();
    }

    public class PhotonView : MonoBehaviour
    {
        [SerializeField] int viewIdField;
        [NonSerialized] public Player Owner;
        // What the instantiating client handed along with a networked object; the same on every client.
        [NonSerialized] public object[] InstantiationData;
        [NonSerialized] internal bool awoken, networkInstantiated;

        public int ViewID
        {
            get => viewIdField;
            set
            {
                if (viewIdField == value) return;
                PhotonServer.UnregisterView(this);
                viewIdField = value;
                if (awoken || networkInstantiated) PhotonServer.RegisterView(this);
            }
        }

        // Owned by the local player, or a room/scene object while this client is the master client.
        public bool IsMine => Owner != null ? Owner.IsLocal : PhotonNetwork.IsMasterClient;

        void Awake()
        {
            awoken = true;
            // A view with no number gets the next free scene number here, while PUN leaves such a
            // view at 0 and unregistered until a number is assigned.
            if (viewIdField == 0) viewIdField = PhotonServer.AllocateViewID(0);
            PhotonServer.RegisterView(this);
        }

        void OnDestroy() => PhotonServer.UnregisterView(this);

        public static PhotonView Find(int viewID) => PhotonServer.FindView(viewID);

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (!PhotonNetwork.InRoom)
            {
                Debug.LogWarning("Not in a room: " + methodName + " goes to nobody else and runs here at most.");
                return;
            }
            parameters = parameters ?? new object[0];
            bool master = target == RpcTarget.MasterClient;
            if (!master || !PhotonNetwork.IsMasterClient) PhotonServer.Log("RPC", ViewID, methodName, 0, target.ToString(), parameters);
            if (target != RpcTarget.Others && (!master || PhotonNetwork.IsMasterClient)) ExecuteRpc(methodName, parameters);
        }

        // Runs every [PunRPC] method of that name on this GameObject's MonoBehaviours whose parameters fit the arguments.
        internal void ExecuteRpc(string methodName, object[] args)
        {
            var info = new PhotonMessageInfo();
            bool found = false;
            foreach (var mb in GetComponents<MonoBehaviour>())
            {
                var m = FindRpcMethod(mb.GetType(), methodName, args);
                if (m == null) continue;
                found = true;
                var ps = m.GetParameters();
                object[] callArgs = args;
                if (ps.Length == args.Length + 1) { callArgs = new object[ps.Length]; args.CopyTo(callArgs, 0); callArgs[args.Length] = info; }
                try
                {
                    object r = m.Invoke(mb, callArgs);
                    if (r is System.Collections.IEnumerator e) mb.StartCoroutine(e);
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            if (!found)
                Debug.LogError("Nothing on view " + ViewID + " can take the call " + methodName + "("
                    + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)) + ").");
        }

        static MethodInfo FindRpcMethod(Type type, string name, object[] args)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.GetCustomAttribute<PunRPC>() == null) continue;
                    var ps = m.GetParameters();
                    int n = ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) ? ps.Length - 1 : ps.Length;
                    if (n != args.Length) continue;
                    bool fits = true;
                    for (int i = 0; i < n && fits; i++)
                        fits = args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i]);
                    if (fits) return m;
                }
            return null;
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        [NonSerialized] PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null)
                {
                    pvCache = GetComponent<PhotonView>();
                    if (pvCache == null) pvCache = GetComponentInParent<PhotonView>();
                }
                return pvCache;
            }
        }
    }

    /// <summary>
    /// Has no OnEnable or OnDisable here, while PUN's class adds and removes itself as a callback
    /// target in them, and it offers only these six callbacks.
    /// </summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
    }
}
