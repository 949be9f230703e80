// Stand-in for Unity's UnityEngine.Object: names, Destroy, Instantiate (tree copy with remapped references), Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unity also offers InstanceID sorting, which this stub lacks.
    /// </summary>
    public enum FindObjectsSortMode { None }
    /// <summary>
    /// Only Include exists here, so FindObjectsByType always includes inactive objects; Unity's
    /// enum also has Exclude.
    /// </summary>
    public enum FindObjectsInactive { Include }

    public class MissingReferenceException : Exception { public MissingReferenceException(string m) : base(m) { } }
    public class UnassignedReferenceException : Exception { }

    public class Object
    {
        static int nextId = 1;
        [NonSerialized] internal int instanceId = nextId++;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal string m_Name = "";

        public string name
        {
            get
            {
                if (destroyed) throw new MissingReferenceException("This " + GetType().Name + " is gone; it was destroyed before this use.");
                return this is Component c ? c.gameObject.m_Name : m_Name;
            }
            set { if (this is Component c) c.gameObject.m_Name = value; else m_Name = value; }
        }

        public int GetInstanceID() => instanceId;
        public override string ToString() => destroyed ? "null" : m_NameForPrint() + " (" + GetType().Name + ")";
        string m_NameForPrint() => this is Component c ? c.gameObject.m_Name : m_Name;
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && destroyed);
        public override int GetHashCode() => instanceId;

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            Host.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (obj != null) Host.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => (T[])FindObjectsOfType(typeof(T), includeInactive);
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>(inactive == FindObjectsInactive.Include);
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (var go in Host.AllGameObjects)
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { found.Add(go); continue; }
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            var arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, null, null, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, position, rotation, true);

        static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot, bool worldStays)
        {
            if (original == null) throw new ArgumentException("Nothing given to copy.");
            if (!(original is GameObject) && !(original is Component))
            {
                var map0 = new Dictionary<object, object>();
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map0, true);
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            GameObject srcRoot = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root = CopyTree(srcRoot, map, pairs);
            root.m_Name = srcRoot.m_Name + "(Clone)";
            foreach (var (s, d) in pairs) CopyFields(s, d, map, false);
            var t = root.transform;
            var st = srcRoot.transform;
            if (parent != null) t.SetParent(parent, false);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (parent != null && worldStays) { t.position = st.position; t.rotation = st.rotation; }
            Host.Activate(root);
            return original is Component ? (Object)map[original] : root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.m_Name, true);
            go.tag = src.tag; go.layer = src.layer; go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            foreach (var c in src.components)
            {
                Component d;
                if (c is Transform)
                {
                    if (c is RectTransform && !(go.transform is RectTransform)) go.ReplaceTransform(new RectTransform());
                    d = go.transform;
                    var dt = (Transform)d; var stf = (Transform)c;
                    dt.m_LocalPosition = stf.m_LocalPosition; dt.m_LocalRotation = stf.m_LocalRotation; dt.m_LocalScale = stf.m_LocalScale;
                }
                else
                {
                    d = (Component)Activator.CreateInstance(c.GetType(), true);
                    d.gameObject = go;
                    go.components.Add(d);
                }
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform child in src.transform.children.ToArray())
            {
                var cg = CopyTree(child.gameObject, map, pairs);
                cg.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool all)
        {
            for (var type = src.GetType(); type != null && type != typeof(Object) && type != typeof(Component) && type != typeof(object); type = type.BaseType)
            {
                bool engine = type.Assembly == engineAssembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !engine) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !all && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!engine && IsDictionary(f.FieldType)) continue;
                    if (src is Transform && (f.Name == "m_LocalPosition" || f.Name == "m_LocalRotation" || f.Name == "m_LocalScale")) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
        }

        // As the engine's serializer does: serialized fields are never null (strings "", empty arrays and lists, new plain objects).
        internal static void FillSerialized(object o, int depth)
        {
            if (depth > 3) return;
            for (var type = o.GetType(); type != null && type.Assembly != engineAssembly; type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(o) != null) continue;
                    var t = f.FieldType;
                    if (t == typeof(string)) f.SetValue(o, "");
                    else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                    else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                        && t.GetCustomAttribute<SerializableAttribute>() != null && t.GetConstructor(Type.EmptyTypes) != null)
                    {
                        var v = Activator.CreateInstance(t);
                        if (t.Assembly != engineAssembly) FillSerialized(v, depth + 1);
                        f.SetValue(o, v);
                    }
                }
        }

        static bool IsDictionary(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>);

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || depth > 8) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || v is Type) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            // A dictionary nested inside a copied value is copied here, although Unity's
            // serializer never copies Dictionary fields.
            if (IsDictionary(t))
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) nd[e.Key] = CopyValue(e.Value, map, depth + 1);
                return nd;
            }
            if (t.IsValueType)
            {
                if (t.Namespace == "UnityEngine" && t.Assembly == engineAssembly && t.IsLayoutSequential) return v;
                object boxed = v;
                CopyPlain(v, boxed, map, depth);
                return boxed;
            }
            if (t.GetCustomAttribute<SerializableAttribute>() != null || t.Assembly == engineAssembly)
            {
                if (map.TryGetValue(v, out var done)) return done;
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                map[v] = copy;
                CopyPlain(v, copy, map, depth);
                return copy;
            }
            // A public field holding a class without [Serializable] ends up sharing the original's
            // object in this stub, whereas Unity does not serialize such a field and leaves the
            // clone with its own initial value.
            return v;
        }

        static void CopyPlain(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var type = src.GetType(); type != null && type != typeof(object) && type != typeof(ValueType); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(dst, f.IsNotSerialized ? f.GetValue(src) : CopyValue(f.GetValue(src), map, depth + 1));
        }
    }
}
