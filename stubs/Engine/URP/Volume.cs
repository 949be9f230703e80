// Stand-in for URP's UnityEngine.Rendering Volume, VolumeProfile, VolumeComponent and volume parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        [SerializeField] VolumeProfile m_Profile;

        public VolumeProfile profile
        {
            // This hands out the serialized profile itself, creating an empty one when none is
            // set; URP instead returns a per-volume copy of the shared profile, so edits made
            // through it do not reach other volumes.
            get { if (m_Profile == null) m_Profile = ScriptableObject.CreateInstance<VolumeProfile>(); return m_Profile; }
            set { m_Profile = value; }
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent
        {
            if (TryGet(out T _))
                throw new InvalidOperationException("The profile holds this effect already.");
            T component = ScriptableObject.CreateInstance<T>();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent c in components)
                if (c != null && c.GetType() == typeof(T)) { component = (T)c; return true; }
            component = null;
            return false;
        }
    }

    public abstract class VolumeComponent : ScriptableObject { }

    [Serializable]
    public class VolumeParameter<T>
    {
        [SerializeField] protected T m_Value;
        public virtual T value { get { return m_Value; } set { m_Value = value; } }
        public VolumeParameter(T value = default) { m_Value = value; }
    }

    [Serializable]
    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value) : base(value) { }
    }

    [Serializable]
    public class MinFloatParameter : FloatParameter
    {
        public float min;
        public MinFloatParameter(float value, float min) : base(value) { this.min = min; }
        public override float value { get { return m_Value; } set { m_Value = Mathf.Max(value, min); } }
    }

    [Serializable]
    public class ClampedFloatParameter : FloatParameter
    {
        public float min, max;
        public ClampedFloatParameter(float value, float min, float max) : base(value) { this.min = min; this.max = max; }
        public override float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, min, max); } }
    }

    [Serializable]
    public class Vector4Parameter : VolumeParameter<Vector4>
    {
        public Vector4Parameter(Vector4 value) : base(value) { }
    }
}
