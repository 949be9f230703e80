// Stand-in for Unity's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer), Material, Shader, Texture, Texture2D and Sprite.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        // The renderer's own copy of its material, made on first access; an assigned material counts as its own.
        public Material material
        {
            get => Own(0);
            set { sharedMaterial = value; if (value != null) value.owner = this; }
        }
        public Material[] materials
        {
            get { var a = new Material[m_Materials.Length]; for (int i = 0; i < a.Length; i++) a[i] = Own(i); return a; }
            set => sharedMaterials = value;
        }

        Material Own(int i)
        {
            if (i >= m_Materials.Length || m_Materials[i] == null) return null;
            var m = m_Materials[i];
            if (!ReferenceEquals(m.owner, this))
            {
                m = new Material(m) { name = m.name + " (Instance)" };
                m.owner = this;
                m_Materials[i] = m;
            }
            return m;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get => m_Positions.Length;
            set { var p = m_Positions; Array.Resize(ref p, Math.Max(0, value)); m_Positions = p; }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("The line has no point " + index + " to set."); return; }
            m_Positions[index] = position;
        }
        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("The line has no point " + index + " to read."); return Vector3.zero; }
            return m_Positions[index];
        }
    }

    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        [SerializeField] Dictionary<string, object> props = new Dictionary<string, object>();
        [NonSerialized] internal Renderer owner;

        Material() { }
        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            if (ReferenceEquals(source, null)) throw new ArgumentNullException(nameof(source));
            m_Shader = source.m_Shader;
            props = new Dictionary<string, object>(source.props);
            name = source.name;
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        T Get<T>(string name) => props.TryGetValue(name, out var v) && v is T t ? t : default;
        /// <summary>
        /// Here HasProperty is true only for names already set on this material, while Unity asks
        /// whether the material's shader declares the property.
        /// </summary>
        public bool HasProperty(string name) => props.ContainsKey(name);
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
    }

    // Shader.Find gives the one shader object registered under that name (made on first request).
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> registry = new Dictionary<string, Shader>();
        Shader() { }
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (registry)
            {
                // An unknown name makes a new shader in this stub, where Unity's Shader.Find gives
                // null.
                if (!registry.TryGetValue(name, out var s)) registry[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        Texture2D() { }
        /// <summary>
        /// Width and height are dropped in this stub; Unity's Texture2D keeps them as its size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        /// <summary>
        /// Texture, rect, pivot and pixels per unit are all ignored here, unlike Unity's
        /// Sprite.Create.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite();
    }
}
