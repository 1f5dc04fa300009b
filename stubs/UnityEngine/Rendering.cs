// Stand-in for the Unity engine (UnityEngine, UnityEngine.Rendering): renderers, meshes, materials, shaders,
// textures, lights, particle systems and line renderers. They hold their state; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        /// <summary>
        /// Only three of Unity's blend factors are declared here, with Unity's numbers for them;
        /// the others Unity defines have no member.
        /// </summary>
        One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10,
    }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private string m_SortingLayerName = "Default";
        private int m_MaterialsOwner;   // instance id of the renderer that made the materials its own (a copy shares them until it asks)

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { SetFirst(value); m_MaterialsOwner = 0; }
        }

        // This renderer's own materials: the first read copies the shared ones, as the engine does.
        public Material material
        {
            get { OwnMaterials(); return sharedMaterial; }
            set { SetFirst(value); m_MaterialsOwner = GetInstanceID(); }
        }

        public Material[] materials { get { OwnMaterials(); return (Material[])m_Materials.Clone(); } }

        private void SetFirst(Material m)
        {
            Material[] a = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
            a[0] = m;
            m_Materials = a;
        }

        private void OwnMaterials()
        {
            if (m_MaterialsOwner == GetInstanceID()) return;
            Material[] a = new Material[m_Materials.Length];
            for (int i = 0; i < a.Length; i++)
                if (m_Materials[i] != null) a[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
            m_Materials = a;
            m_MaterialsOwner = GetInstanceID();
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get => m_Positions.Length;
            set { Vector3[] a = new Vector3[Math.Max(0, value)]; Array.Copy(m_Positions, a, Math.Min(a.Length, m_Positions.Length)); m_Positions = a; }
        }
        public void SetVertexCount(int count) => positionCount = count;

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        private int m_MeshOwner;   // instance id of the filter that made the mesh its own

        // This filter's own mesh: a new one if none, else the first read copies the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh();
                else if (m_MeshOwner != GetInstanceID()) m_Mesh = m_Mesh.Copy();
                m_MeshOwner = GetInstanceID();
                return m_Mesh;
            }
            set { m_Mesh = value; m_MeshOwner = GetInstanceID(); }
        }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private int[] m_Triangles = new int[0];

        public Mesh() { name = ""; }

        // A hint for the GPU buffer the engine would keep: there is none here.
        public void MarkDynamic() { }

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        /// <summary>
        /// Any index array is kept as given here; Unity refuses triangles whose indices point past
        /// the vertex count and logs an error instead.
        /// </summary>
        public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }

        public void Clear() { m_Vertices = new Vector3[0]; m_Uv = new Vector2[0]; m_Triangles = new int[0]; }

        internal Mesh Copy() => new Mesh { name = name + " Instance", m_Vertices = m_Vertices, m_Uv = m_Uv, m_Triangles = m_Triangles };
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly List<string> s_Names = new List<string>();

        private Shader() { }

        // Every shader name is found (there is no build to leave one out); one Shader per name.
        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                if (!s_Shaders.TryGetValue(name, out Shader s) || s == null) s_Shaders[name] = s = new Shader { name = name };
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) { id = s_Names.Count; s_Names.Add(name); s_Ids[name] = id; }
                return id;
            }
        }

        internal static string IDToName(int id) { lock (s_Ids) return s_Names[id]; }
    }

    // Property values kept by name; a colour not set reads white (shaders' colours default to white).
    public class Material : Object
    {
        private Shader m_Shader;
        /// <summary>
        /// -1 marks the queue as unset, and the getter then gives 2000 whatever the shader is;
        /// Unity gives the shader's own queue in that case, which need not be 2000.
        /// </summary>
        private int m_RenderQueue = -1;
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader) { m_Shader = shader; name = ""; }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }

        // The queue set on the material, else the default geometry queue (2000).
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : 2000; set => m_RenderQueue = value; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        public void SetInt(string name, int value) => m_Floats[name] = value;
        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : Color.white;
        public void SetVector(string name, Vector4 value) => m_Vectors[name] = value;
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.IDToName(nameID), value);
        public Vector4 GetVector(string name) => m_Vectors.TryGetValue(name, out Vector4 v) ? v : default;
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out Texture t) ? t : null;
        public void SetTextureScale(string name, Vector2 value) => m_Scales[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => m_Offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
    }

    public class Texture : Object
    {
        [SerializeField] private int m_Width, m_Height;

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; name = ""; }

        // Takes the size of a PNG or JPEG image (its pixels are not decoded: nothing is drawn). False if the data is
        // neither.
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16, 4); height = BigEndian(data, 20, 4);
                return true;
            }
            // JPEG: walk the segments to a start-of-frame marker (C0..CF but C4, C8, CC), which holds height then width.
            for (int i = 2; data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; i += 2 + BigEndian(data, i + 2, 2))
            {
                if (data[i] != 0xFF) return false;
                byte m = data[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    height = BigEndian(data, i + 5, 2); width = BigEndian(data, i + 7, 2);
                    return true;
                }
            }
            return false;
        }

        private static int BigEndian(byte[] b, int at, int n)
        {
            int v = 0;
            for (int i = 0; i < n; i++) v = (v << 8) | b[at + i];
            return v;
        }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        /// <summary>
        /// The depth and format arguments are dropped here, so only the size is kept; Unity stores
        /// both on the render texture.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; name = "";
        }
    }

    public enum LightShadows { None = 0, Hard = 1 }

    public class Light : Behaviour
    {
        [SerializeField] private LightShadows m_Shadows;
        [SerializeField] private int m_CullingMask = -1;

        public LightShadows shadows { get => m_Shadows; set => m_Shadows = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
    }

    // A particle system's clock: how far it has run; no particles are made.
    public class ParticleSystem : Component
    {
        public float time { get; set; }

        // Fast-forwards to t seconds (from the start when restart) and leaves the system paused there.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
            {
                p.time = restart ? t : p.time + t;
            }
        }
    }
}
