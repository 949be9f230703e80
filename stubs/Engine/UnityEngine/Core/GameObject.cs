// Stand-in for Unity's UnityEngine.GameObject and Component: activation, components, lookups, messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    /// <summary>
    /// Unlike Unity's GameObject, this stub has no CompareTag, FindWithTag, BroadcastMessage or
    /// SendMessageUpwards.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool dontDestroy;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool awoken;
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when a tag that is not defined
        /// in the project is set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool copying)
        {
            m_Name = name;
            isAsset = Host.BuildingAsset;
            awoken = !copying && !isAsset && !Host.Deferring;
            components.Add(new Transform { gameObject = this });
            Host.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !destroyed && m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal void ReplaceTransform(Transform t)
        {
            var old = transform;
            t.gameObject = this;
            t.m_LocalPosition = old.m_LocalPosition; t.m_LocalRotation = old.m_LocalRotation; t.m_LocalScale = old.m_LocalScale;
            t.parentT = old.parentT; t.children = old.children;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = t;
            foreach (var c in t.children) c.parentT = t;
            components[0] = t;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) Host.Activate(this); else Host.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) { if (!(transform is RectTransform)) ReplaceTransform(new RectTransform()); return transform; }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var req = rc.m_Type0;
                if (req == null) continue;
                if (req == typeof(RectTransform)) { if (!(transform is RectTransform)) ReplaceTransform(new RectTransform()); }
                else if (GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Object.FillSerialized(c, 0);
            c.gameObject = this;
            components.Add(c);
            if (awoken && activeInHierarchy && !Host.Deferring) Host.AwakeAndEnable(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool inactive)
        {
            if (!inactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var ch in go.transform.children) Collect(ch.gameObject, list, inactive);
        }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (var c in components.ToArray())
                if (!c.destroyed && Host.CallMessage(c, methodName, value)) any = true;
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("Nothing on " + m_Name + " answers " + methodName + ".");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var go in Host.AllGameObjects)
                    if (go.activeInHierarchy && go.transform.parent == null && go.m_Name == parts[0])
                    {
                        var t = go.transform.Find(string.Join("/", parts.Skip(1)));
                        if (parts.Length == 1) return go;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Host.AllGameObjects.FirstOrDefault(g => g.activeInHierarchy && g.m_Name == name);
        }
    }

    /// <summary>
    /// This stub passes only the lookups and the tag through to the GameObject; Unity's Component
    /// also offers SendMessage, CompareTag and GetComponentsInParent, which are absent here.
    /// </summary>
    public class Component : Object
    {
        [NonSerialized] GameObject m_GameObject;
        [NonSerialized] internal bool awake;
        public GameObject gameObject { get => m_GameObject; internal set => m_GameObject = value; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        /// <summary>
        /// Only the form without includeInactive exists on Component here; Unity also has
        /// GetComponentInParent(bool).
        /// </summary>
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (gameObject != null && gameObject.awoken && gameObject.activeInHierarchy && !destroyed)
                    Host.CallMessage(this, value ? "OnEnable" : "OnDisable", null);
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject != null && gameObject.activeInHierarchy;
    }
}
