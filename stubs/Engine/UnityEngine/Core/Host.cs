// Stand-in for the Unity player loop: the host side that the example and tests drive (frames, scenes, prefabs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string name, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float due)> timedDestroys = new List<(Object, float)>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
        static List<GameObject> deferred;
        static (string name, AsyncOperation op)? pendingScene;
        static int assetDepth;

        /// <summary>
        /// Every Frame advances the clocks by exactly this value, whereas Unity's deltaTime follows
        /// the real time each frame took.
        /// </summary>
        public static float DeltaTime = 1f / 60f;
        public static event Action BeforeUpdate;
        public static event Action AfterLateUpdate;
        public static readonly List<string> Errors = new List<string>();
        /// <summary>
        /// By default only errors and exceptions reach the console, on standard error, and
        /// Debug.Log and LogWarning output is dropped; Unity shows all of these.
        /// </summary>
        public static Action<LogType, string> LogHandler = (t, m) => { if (t != LogType.Log && t != LogType.Warning) Console.Error.WriteLine(t + ": " + m); };

        internal static bool BuildingAsset => assetDepth > 0;
        internal static bool Deferring => deferred != null;
        public static IEnumerable<GameObject> AllGameObjects => all.Where(g => !g.destroyed).ToArray();

        internal static void Register(GameObject go)
        {
            if (go.isAsset) return;
            all.Add(go);
            deferred?.Add(go);
        }

        // ---- host API ----
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            assetDepth++;
            try { return build(); } finally { assetDepth--; }
        }

        public static void RegisterScene(string name, int buildIndex, Action build) => scenes[name] = (buildIndex, build);

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Frame(); }
        public static void RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds - DeltaTime * 0.5f;
            while (Time.unscaledTime < end) Frame();
        }
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition()) { if (Time.unscaledTime >= end) return false; Frame(); }
            return true;
        }

        public static void Reset()
        {
            pendingScene = null;
            foreach (var go in all.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            all.Clear(); coroutines.Clear(); invokes.Clear(); timedDestroys.Clear(); pendingDestroys.Clear(); Errors.Clear();
            SceneManager.active = new Scene(null, -1);
            Time.ResetClock();
        }

        // ---- frame ----
        static void Frame()
        {
            WWW.WaitPending();
            Time.BeginFrame(DeltaTime);
            Input.NextFrame();
            SafeCall(BeforeUpdate);
            RunStarts();
            // Runs as many fixed steps as the clock owes, with no cap; Unity limits catch-up with
            // Time.maximumDeltaTime, which this stub does not have.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.BeginFixed();
                ForEachBehaviour("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                ResumeWhere(co => co.waiting is WaitForFixedUpdate);
                Time.EndFixed();
            }
            foreach (var (obj, due) in timedDestroys.ToArray())
                if (due <= Time.time) { timedDestroys.Remove((obj, due)); DestroyNow(obj); }
            ForEachBehaviour("Update");
            RunInvokes();
            ResumeWhere(co => co.waiting == null && co.readyFrame <= Time.frameCount
                || co.waiting is WaitForSeconds && co.resumeTime <= Time.time
                || co.waiting is Coroutine c && c.done
                || co.waiting is AsyncOperation a && a.isDone);
            ForEachBehaviour("LateUpdate");
            SafeCall(AfterLateUpdate);
            ResumeWhere(co => co.waiting is WaitForEndOfFrame);
            while (pendingDestroys.Count > 0) { var o = pendingDestroys[0]; pendingDestroys.RemoveAt(0); DestroyNow(o); }
            if (pendingScene.HasValue)
            {
                var (name, op) = pendingScene.Value;
                pendingScene = null;
                DoLoadScene(name);
                op.Complete();
                // What the new scene's Awakes destroyed (duplicate singletons) is gone before its first Start, as in the engine.
                while (pendingDestroys.Count > 0) { var o = pendingDestroys[0]; pendingDestroys.RemoveAt(0); DestroyNow(o); }
            }
        }

        static void SafeCall(Action a)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList())
                try { d(); } catch (Exception e) { Debug.LogException(e); }
        }

        static IEnumerable<Component> LiveComponents()
        {
            foreach (var go in all.ToArray())
                if (!go.destroyed && go.awoken && go.activeInHierarchy)
                    foreach (var c in go.components.ToArray()) yield return c;
        }

        static void RunStarts()
        {
            foreach (var c in LiveComponents())
                if (c is MonoBehaviour mb && !mb.started && mb.awake && mb.enabled && !mb.destroyed)
                {
                    mb.started = true;
                    CallMessage(mb, "Start", null);
                }
        }

        static void ForEachBehaviour(string message)
        {
            foreach (var c in LiveComponents())
                if (c is MonoBehaviour mb && mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy && !pendingDestroys.Contains(mb))
                    CallMessage(mb, message, null);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methodCache[(type, name)] = m;
        }

        internal static bool CallMessage(Component c, string name, object arg)
        {
            var m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                object r = m.Invoke(c, ps.Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        // ---- activation ----
        internal static void Activate(GameObject go)
        {
            if (go.isAsset || Deferring) return;
            MarkAwoken(go);
            if (go.activeInHierarchy) EnableTree(go);
        }
        static void MarkAwoken(GameObject go)
        {
            go.awoken = true;
            foreach (var ch in go.transform.children) MarkAwoken(ch.gameObject);
        }
        static void EnableTree(GameObject go)
        {
            if (!go.m_ActiveSelf || go.destroyed) return;
            foreach (var c in go.components.ToArray()) if (!c.destroyed) AwakeAndEnable(c);
            foreach (var ch in go.transform.children.ToArray()) EnableTree(ch.gameObject);
        }
        internal static void AwakeAndEnable(Component c)
        {
            if (!c.awake) { c.awake = true; CallMessage(c, "Awake", null); }
            if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) CallMessage(c, "OnEnable", null);
        }
        internal static void Deactivate(GameObject go)
        {
            if (!go.awoken || go.isAsset) return;
            DisableTree(go);
        }
        static void DisableTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.awake && (!(c is Behaviour b) || b.enabled)) CallMessage(c, "OnDisable", null);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (var ch in go.transform.children.ToArray()) if (ch.gameObject.m_ActiveSelf) DisableTree(ch.gameObject);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0) timedDestroys.Add((obj, Time.time + t));
            else if (!pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
        }
        /// <summary>
        /// Destroying a Transform is silently ignored here, where Unity logs an error and keeps the
        /// component.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c.awake && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) CallMessage(c, "OnDisable", null);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c.awake) CallMessage(c, "OnDestroy", null);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else if (!(obj is Component)) obj.destroyed = true;
        }
        static void DestroyTree(GameObject go)
        {
            foreach (var ch in go.transform.children.ToArray()) DestroyTree(ch.gameObject);
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c.awake) CallMessage(c, "OnDestroy", null);
                c.destroyed = true;
            }
            go.destroyed = true;
            all.Remove(go);
        }

        // ---- coroutines ----
        internal static void AddCoroutine(Coroutine co) => coroutines.Add(co);
        static void ResumeWhere(Func<Coroutine, bool> ready)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed) { co.done = true; coroutines.Remove(co); continue; }
                if (ready(co)) Advance(co);
                if (co.done) coroutines.Remove(co);
            }
        }
        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { Finish(co); return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
                co.waiting = y;
                co.readyFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                return;
            }
        }
        static void Finish(Coroutine co) { co.done = true; co.owner.coroutines.Remove(co); }

        // ---- invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float t) => invokes.Add((mb, name, Time.time + t));
        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.due > Time.time) continue;
                invokes.Remove(inv);
                if (inv.mb.destroyed) continue;
                CallMessage(inv.mb, inv.name, null);
            }
        }

        // ---- scenes ----
        internal static AsyncOperation QueueScene(string name)
        {
            var op = new AsyncOperation();
            pendingScene = (name, op);
            return op;
        }
        internal static string SceneName(int buildIndex) => scenes.FirstOrDefault(s => s.Value.index == buildIndex).Key ?? throw new ArgumentException("The host gave no scene number " + buildIndex);
        internal static void DoLoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var sc)) { Debug.LogError("The host gave no scene called " + name + ", so it stays unloaded."); return; }
            foreach (var go in all.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            foreach (var co in coroutines.ToArray()) if (co.owner.destroyed) coroutines.Remove(co);
            SceneManager.active = new Scene(name, sc.index);
            BuildDeferred(sc.build);
        }

        public static void BuildDeferred(Action build)
        {
            var mine = new List<GameObject>();
            var outer = deferred;
            deferred = mine;
            try { build(); }
            finally { deferred = outer; }
            if (outer != null) { outer.AddRange(mine); return; }
            foreach (var go in mine) if (!go.isAsset) go.awoken = true;
            var set = new HashSet<GameObject>(mine);
            foreach (var go in mine)
                if (!go.destroyed && (go.transform.parent == null || !set.Contains(go.transform.parent.gameObject)) && go.activeInHierarchy) EnableTree(go);
        }
    }
}
