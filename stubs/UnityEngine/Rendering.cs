// Stand-in for UnityEngine rendering (Unity 4): orthographic Camera mapping, Renderer/Material
// property bags, Texture2D with real pixels, line/trail renderers, particle systems as flags.
// Written for this project; it is not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point = 0 }

    public class Camera : Behaviour
    {
        float m_OrthographicSize = 5f;
        bool m_Orthographic = true;
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }

        public static Camera main
        {
            get
            {
                foreach (var c in Runtime.cameras)
                {
                    if (c.m_Destroyed || !c.m_Enabled) continue;
                    GameObject g = c.m_GameObject;
                    if (g.InScene && g.m_Tag == "MainCamera" && g.activeInHierarchy) return c;
                }
                return null;
            }
        }
        public static Camera mainCamera { get { return main; } }

        /// <summary>
        /// Units per pixel always come from orthographicSize and the orthographic flag is never
        /// read, so a perspective camera maps as if orthographic, unlike Unity, which projects
        /// through the field of view.
        /// </summary>
        float UnitsPerPixel { get { return 2f * m_OrthographicSize / Math.Max(1, Screen.height); } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            float u = UnitsPerPixel;
            return t.position
                + r * Vector3.right * ((position.x - Screen.width * 0.5f) * u)
                + r * Vector3.up * ((position.y - Screen.height * 0.5f) * u)
                + r * Vector3.forward * position.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 d = position - t.position;
            float u = UnitsPerPixel;
            return new Vector3(
                Vector3.Dot(d, r * Vector3.right) / u + Screen.width * 0.5f,
                Vector3.Dot(d, r * Vector3.up) / u + Screen.height * 0.5f,
                Vector3.Dot(d, r * Vector3.forward));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // The ray always starts on the camera plane and points along the camera's forward
            // axis, which matches Unity only for orthographic cameras; Unity's perspective rays
            // spread out from the eye.
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.rotation * Vector3.forward);
        }
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        internal readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        internal readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        [NoClone] internal Renderer m_Owner;

        public Material() { m_Name = "Material"; }
        public Material(Material source)
        {
            m_Name = source.m_Name;
            foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
            foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
            foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
            foreach (var kv in source.m_Vectors) m_Vectors[kv.Key] = kv.Value;
            foreach (var kv in source.m_Offsets) m_Offsets[kv.Key] = kv.Value;
        }

        public Color GetColor(string propertyName) { return m_Colors.TryGetValue(propertyName, out var c) ? c : default(Color); }
        public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
        public float GetFloat(string propertyName) { return m_Floats.TryGetValue(propertyName, out var f) ? f : 0f; }
        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
        public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
        public void SetVector(string propertyName, Vector4 vector) { m_Vectors[propertyName] = vector; }
        public Vector4 GetVector(string propertyName) { return m_Vectors.TryGetValue(propertyName, out var v) ? v : default(Vector4); }

        internal override Object CloneAsset() { return new Material(this); }

        // Real-Unity members that only the stand-ins in this assembly use.
        internal Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        internal readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        internal void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // Reading gives this renderer's own copy (made on first access), as Unity does.
        Material Instance(int i)
        {
            Material m = m_Materials[i];
            if (m is null || m.m_Destroyed) m = m_Materials[i] = new Material { m_Owner = this };
            else if (!ReferenceEquals(m.m_Owner, this))
                m = m_Materials[i] = new Material(m) { m_Name = m.m_Name + " (Instance)", m_Owner = this };
            return m;
        }

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                return Instance(0);
            }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] materials
        {
            get
            {
                var r = new Material[m_Materials.Length];
                for (int i = 0; i < r.Length; i++) r[i] = Instance(i);
                return r;
            }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];
        internal void SetVertexCount(int count) { Array.Resize(ref m_Positions, Math.Max(0, count)); }
        internal void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position;
        }
    }

    public class TrailRenderer : Renderer
    {
        float m_Time = 5f;
        public float time { get { return m_Time; } set { m_Time = value; } }
    }

    public class ParticleSystem : Component
    {
        bool m_Playing;
        public bool isPlaying { get { return m_Playing; } }
        /// <summary>
        /// Play and Stop only flip the flag and no particles are made; isPlaying starts false,
        /// unlike Unity, where a system with playOnAwake is already playing.
        /// </summary>
        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
    }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        FilterMode m_FilterMode = (FilterMode)1;
        internal Texture() { }
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            m_Pixels = new Color[m_Width * m_Height];
        }

        int Index(int x, int y)
        {
            x %= m_Width; if (x < 0) x += m_Width;
            y %= m_Height; if (y < 0) y += m_Height;
            return y * m_Width + x;
        }

        public Color GetPixel(int x, int y) { return m_Pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { m_Pixels[Index(x, y)] = color; }
        /// <summary>
        /// The body is empty because there is no GPU copy to upload, unlike Unity, where pixel
        /// changes show on screen only after Apply.
        /// </summary>
        public void Apply() { }

        internal override Object CloneAsset()
        {
            var t = (Texture2D)MemberwiseClone();
            t.m_Pixels = (Color[])m_Pixels.Clone();
            return t;
        }
    }
}
