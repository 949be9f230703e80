// Stand-in for Unity's Animator, RuntimeAnimatorController, AnimatorOverrideController and AnimationClip (parameters, layers, states, transitions).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float, Int, Bool, Trigger }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    /// <summary>
    /// This struct holds only the layer and state names, and IsName compares strings; Unity's
    /// struct also reports normalized time, length and hashes, and its IsName compares hashes.
    /// </summary>
    public struct AnimatorStateInfo
    {
        internal string layerName, stateName;
        public bool IsName(string name) => stateName != null && (name == stateName || name == layerName + "." + stateName);
    }

    // Host side: AddParameter / AddLayer / AddState / AddTransition define the controller.
    public class RuntimeAnimatorController : Object
    {
        internal class State { public string name; public AnimationClip clip; }
        internal class Condition { public int param; public char op; public float value; }
        internal class Transition { public int from, to; public float exitTime; public Condition[] conditions; }
        internal class Layer { public string name; public float weight; public int defaultState = -1; public List<State> states = new List<State>(); public List<Transition> transitions = new List<Transition>(); }

        internal List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();
        internal List<Layer> layerList = new List<Layer>();

        internal virtual RuntimeAnimatorController Definition => this;
        internal virtual AnimationClip Resolve(AnimationClip clip) => clip;
        public AnimationClip[] animationClips => Definition == null ? new AnimationClip[0]
            : Definition.layerList.SelectMany(l => l.states).Where(s => s.clip != null).Select(s => Resolve(s.clip)).Distinct().ToArray();

        public RuntimeAnimatorController AddParameter(string name, AnimatorControllerParameterType type, float defaultValue = 0f)
        {
            parameterList.Add(new AnimatorControllerParameter { name = name, type = type, defaultFloat = defaultValue, defaultInt = (int)defaultValue, defaultBool = defaultValue != 0 });
            return this;
        }

        // Adds the next layer (the first one is the base layer); its default state is created if not added yet.
        public RuntimeAnimatorController AddLayer(string name, float defaultWeight = 1f, string defaultState = null)
        {
            layerList.Add(new Layer { name = name, weight = defaultWeight });
            if (defaultState != null) AddState(layerList.Count - 1, defaultState);
            return this;
        }

        // A state plays a clip of the same name and length; withClip false makes an empty state (no clip info).
        public RuntimeAnimatorController AddState(int layer, string name, float length = 1f, bool withClip = true) =>
            AddState(layer, name, withClip ? new AnimationClip { name = name, length = length } : null);

        public RuntimeAnimatorController AddState(int layer, string name, AnimationClip clip)
        {
            var l = layerList[layer];
            var s = l.states.FirstOrDefault(x => x.name == name);
            if (s == null) l.states.Add(s = new State { name = name });
            s.clip = clip;
            if (l.defaultState < 0) l.defaultState = l.states.IndexOf(s);
            return this;
        }

        // from null = Any State. exitTime >= 0: taken once the state's normalized time reaches it.
        // Conditions: "p" (bool true / trigger set), "!p", "p>1", "p<1", "p==1", "p!=1".
        public RuntimeAnimatorController AddTransition(int layer, string from, string to, float exitTime = -1f, params string[] conditions)
        {
            var l = layerList[layer];
            int Find(string n) { int i = l.states.FindIndex(s => s.name == n); if (i < 0) throw new ArgumentException("No state " + n + " in layer " + l.name); return i; }
            var conds = new List<Condition>();
            foreach (var c in conditions)
            {
                var c2 = c.Replace(" ", "");
                int at = c2.IndexOfAny(new[] { '>', '<', '=' }), bang = c2.IndexOf("!=", StringComparison.Ordinal);
                if (bang > 0) at = bang;
                var cond = new Condition();
                string pname;
                if (at < 0) { cond.op = c2.StartsWith("!") ? 'F' : 'T'; pname = c2.TrimStart('!'); }
                else
                {
                    pname = c2.Substring(0, at);
                    cond.op = c2[at] == '=' ? '=' : c2[at];
                    cond.value = float.Parse(c2.Substring(at).TrimStart('>', '<', '=', '!'), CultureInfo.InvariantCulture);
                }
                cond.param = parameterList.FindIndex(p => p.name == pname);
                if (cond.param < 0) throw new ArgumentException("No parameter " + pname);
                conds.Add(cond);
            }
            l.transitions.Add(new Transition { from = from == null ? -1 : Find(from), to = Find(to), exitTime = exitTime, conditions = conds.ToArray() });
            return this;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { m_Controller = controller; }

        // Indexed by the original clip's name; gives the override, or the original when none is set.
        public AnimationClip this[string name]
        {
            get => overrides.TryGetValue(name, out var c) && c != null ? c : m_Controller?.animationClips.FirstOrDefault(x => x.name == name);
            set => overrides[name] = value;
        }

        internal override RuntimeAnimatorController Definition => m_Controller?.Definition;
        internal override AnimationClip Resolve(AnimationClip clip)
        {
            if (clip != null && overrides.TryGetValue(clip.name, out var o) && o != null) return o;
            return m_Controller != null ? m_Controller.Resolve(clip) : clip;
        }
    }

    // Evaluated lazily at each call: the frames of Time.time since the last call run the layers' clocks and
    // transitions (with the parameters as they are), so a change shows from the next frame on.
    public class Animator : Behaviour
    {
        class LayerState { public int state = -1, pending = -1; public float time, pendingTime, weight; }

        [SerializeField] RuntimeAnimatorController m_Controller;
        public float speed = 1f;
        [NonSerialized] RuntimeAnimatorController built;
        [NonSerialized] float[] values;
        [NonSerialized] LayerState[] layers;
        [NonSerialized] float lastTime;
        [NonSerialized] bool dirty;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set => m_Controller = value;
        }

        RuntimeAnimatorController Def => m_Controller?.Definition;

        bool Ensure()
        {
            var def = Def;
            if (def == null) { layers = null; built = null; return false; }
            if (!ReferenceEquals(built, m_Controller) || layers == null || dirty || values.Length != def.parameterList.Count || layers.Length != def.layerList.Count)
            {
                built = m_Controller; dirty = false; lastTime = Time.time;
                values = def.parameterList.Select(p => p.type == AnimatorControllerParameterType.Float ? p.defaultFloat
                    : p.type == AnimatorControllerParameterType.Int ? p.defaultInt
                    : p.type == AnimatorControllerParameterType.Bool && p.defaultBool ? 1f : 0f).ToArray();
                layers = def.layerList.Select(l => new LayerState { state = l.defaultState, weight = l.weight }).ToArray();
            }
            return true;
        }

        void Sync()
        {
            if (!Ensure()) return;
            float now = Time.time, dt = now - lastTime;
            lastTime = now;
            if (dt > 0f && isActiveAndEnabled) Advance(dt);
        }

        void OnEnable() { lastTime = Time.time; }
        /// <summary>
        /// Disabling marks the state stale, so the first call after re-enabling rebuilds the
        /// parameters and layer states from the controller's defaults. This matches Unity's default
        /// behaviour, but this stub has no setting to keep the state.
        /// </summary>
        void OnDisable() { dirty = true; }

        // Runs the frames since the last evaluation; each frame a layer takes at most one transition.
        void Advance(float dt)
        {
            // Unity evaluates once per frame; here the elapsed time is replayed as an estimated
            // number of frames. For example, dt 0.1 s with Time.deltaTime 0.02 s gives 5 frames of
            // 0.02 s each. The dt/1000 floor caps a run at about 1000 frames when deltaTime is
            // zero or tiny.
            int frames = Math.Max(1, (int)Math.Round(dt / Math.Max(Time.deltaTime, dt / 1000f)));
            for (int f = 0; f < frames; f++)
            {
                var def = Def;
                for (int li = 0; li < layers.Length; li++)
                {
                    var ls = layers[li]; var l = def.layerList[li];
                    if (ls.pending >= 0) { ls.state = ls.pending; ls.time = ls.pendingTime; ls.pending = -1; continue; }
                    if (ls.state < 0) continue;
                    ls.time += dt / frames * speed;
                    float len = StateLength(l, ls.state);
                    // An Any State transition is never taken into the state that is already
                    // playing, and it needs at least one condition. Unity can re-enter the current
                    // state through Any State when the transition allows it.
                    var t = l.transitions.FirstOrDefault(x => x.from < 0 && x.to != ls.state && x.conditions.Length > 0 && Holds(x))
                        ?? l.transitions.FirstOrDefault(x => x.from == ls.state && (x.exitTime < 0f ? x.conditions.Length > 0 : ls.time >= x.exitTime * len) && Holds(x));
                    if (t == null) continue;
                    foreach (var c in t.conditions)
                        if (def.parameterList[c.param].type == AnimatorControllerParameterType.Trigger) values[c.param] = 0f;
                    ls.state = t.to; ls.time = 0f;
                }
            }
        }

        float StateLength(RuntimeAnimatorController.Layer l, int state)
        {
            var s = l.states[state];
            var clip = m_Controller.Resolve(s.clip);
            return Math.Max(clip != null ? clip.length : 1f, 1e-4f);
        }

        bool Holds(RuntimeAnimatorController.Transition t)
        {
            foreach (var c in t.conditions)
            {
                float v = values[c.param];
                bool ok = c.op == 'T' ? v != 0f : c.op == 'F' ? v == 0f : c.op == '>' ? v > c.value : c.op == '<' ? v < c.value : c.op == '=' ? v == c.value : v != c.value;
                if (!ok) return false;
            }
            return true;
        }

        int Param(string name, AnimatorControllerParameterType type)
        {
            Sync();
            if (layers == null) return -1;
            var list = Def.parameterList;
            for (int i = 0; i < list.Count; i++)
                if (list[i].name == name && (list[i].type == type || type == AnimatorControllerParameterType.Bool && list[i].type == AnimatorControllerParameterType.Trigger)) return i;
            Debug.LogWarning("The controller has no " + type + " parameter called " + name + ".");
            return -1;
        }

        public void SetFloat(string name, float value) { int i = Param(name, AnimatorControllerParameterType.Float); if (i >= 0) values[i] = value; }
        public float GetFloat(string name) { int i = Param(name, AnimatorControllerParameterType.Float); return i >= 0 ? values[i] : 0f; }
        public void SetInteger(string name, int value) { int i = Param(name, AnimatorControllerParameterType.Int); if (i >= 0) values[i] = value; }
        public int GetInteger(string name) { int i = Param(name, AnimatorControllerParameterType.Int); return i >= 0 ? (int)values[i] : 0; }
        public void SetBool(string name, bool value) { int i = Param(name, AnimatorControllerParameterType.Bool); if (i >= 0) values[i] = value ? 1f : 0f; }
        public bool GetBool(string name) { int i = Param(name, AnimatorControllerParameterType.Bool); return i >= 0 && values[i] != 0f; }
        public void SetTrigger(string name) { int i = Param(name, AnimatorControllerParameterType.Trigger); if (i >= 0) values[i] = 1f; }

        public AnimatorControllerParameter[] parameters => Def == null ? new AnimatorControllerParameter[0] : Def.parameterList.ToArray();
        public int layerCount => Def == null ? 0 : Def.layerList.Count;
        /// <summary>
        /// Layer weights are only stored here; unlike Unity, they affect neither evaluation nor any
        /// blending.
        /// </summary>
        public float GetLayerWeight(int layerIndex) => ValidLayer(layerIndex) ? layers[layerIndex].weight : 0f;
        public void SetLayerWeight(int layerIndex, float weight) { if (ValidLayer(layerIndex)) layers[layerIndex].weight = weight; }

        bool ValidLayer(int layer)
        {
            Sync();
            if (layers == null) return false;
            if (layer >= 0 && layer < layers.Length) return true;
            Debug.LogError("There is no layer " + layer + ".");
            return false;
        }

        // Play and cross-fades take effect at the animator's next evaluation; cross-fades switch at once.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Go(stateName, layer, normalizedTime, false);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Go(stateName, layer, fixedTimeOffset, true);

        void Go(string stateName, int layer, float offset, bool fixedTime)
        {
            Sync();
            if (layers == null) { Debug.LogWarning("No controller is set on this animator."); return; }
            var def = Def;
            int li = layer, si = -1;
            if (layer < 0) { for (li = 0; li < layers.Length && si < 0; li++) si = def.layerList[li].states.FindIndex(s => s.name == stateName); li--; }
            else if (layer < layers.Length) si = def.layerList[layer].states.FindIndex(s => s.name == stateName);
            if (si < 0) { Debug.LogWarning("No state called " + stateName + " to play."); return; }
            var ls = layers[li];
            if (float.IsNegativeInfinity(offset))
            {
                if (ls.state == si && ls.pending < 0) return;
                offset = 0f;
            }
            ls.pending = si;
            ls.pendingTime = fixedTime ? offset : offset * StateLength(def.layerList[li], si);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!ValidLayer(layerIndex) || layers[layerIndex].state < 0) return default;
            var l = Def.layerList[layerIndex]; var ls = layers[layerIndex];
            return new AnimatorStateInfo { layerName = l.name, stateName = l.states[ls.state].name };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (!ValidLayer(layerIndex) || layers[layerIndex].state < 0) return new AnimatorClipInfo[0];
            var clip = m_Controller.Resolve(Def.layerList[layerIndex].states[layers[layerIndex].state].clip);
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip } };
        }

        public int GetCurrentAnimatorClipInfoCount(int layerIndex) => GetCurrentAnimatorClipInfo(layerIndex).Length;
    }
}
