// Stand-in for the Unity engine's rendering side. Nothing is drawn: cameras, meshes, materials,
// textures, particles, trails, animators and text keep the state the scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredShading = 3 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public int cullingMask { get; set; } = -1;
        public int pixelWidth => targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width);
        public int pixelHeight => targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height);

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            orthographicSize = other.orthographicSize;
            rect = other.rect;
            backgroundColor = other.backgroundColor;
            clearFlags = other.clearFlags;
            targetTexture = other.targetTexture;
            renderingPath = other.renderingPath;
            cullingMask = other.cullingMask;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        /// <summary>No renderer here: the call is accepted and nothing is drawn.</summary>
        public void RenderWithShader(Shader shader, string replacementTag) { }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
    }

    public class RenderTexture : Texture
    {
        internal static int temporaryCount;
        internal bool temporary;
        public RenderTextureFormat format { get; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            temporaryCount++;
            // Always a new texture in this stub, whereas Unity's GetTemporary can hand back a
            // pooled one that was released earlier.
            return new RenderTexture(width, height, depthBuffer, format) { temporary = true };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null || !temp.temporary) return;
            temp.temporary = false;
            temporaryCount--;
        }
    }

    public static class Graphics
    {
        internal static List<(Material material, int pass)> blits = new List<(Material, int)>();

        /// <summary>
        /// Only records the call here and copies no pixels, unlike Unity's Graphics.Blit, which
        /// draws source into dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) => blits.Add((null, -1));
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) => blits.Add((mat, pass));
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always true in this stub, whereas Unity reports whether the shader can run on the
        /// current hardware.
        /// </summary>
        public bool isSupported => true;
        /// <summary>
        /// Never null here: an unknown name still gives a new Shader, while Unity's Shader.Find
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Shader shader { get; set; }
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out Vector4 v) ? v : default;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "GlowTrack", "Trigger" };
        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
    }

    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        int[] m_indices = new int[0];
        MeshTopology m_topology;

        public Vector3[] vertices
        {
            get => (Vector3[])m_vertices.Clone();
            set => m_vertices = (Vector3[])value.Clone();
        }

        /// <summary>As in Unity, indices past the vertex count are refused with an error.</summary>
        public int[] triangles
        {
            get => m_topology == MeshTopology.Triangles ? (int[])m_indices.Clone() : new int[0];
            set => SetIndices(value, MeshTopology.Triangles, 0);
        }

        public Vector3[] normals { get; set; } = new Vector3[0];
        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_vertices = new Vector3[0];
            m_indices = new int[0];
            normals = new Vector3[0];
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            if (indices.Any(i => i < 0 || i >= m_vertices.Length))
            {
                Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                return;
            }
            m_indices = (int[])indices.Clone();
            m_topology = topology;
        }

        /// <summary>
        /// The submesh argument is ignored: this stub holds a single index list, while Unity keeps
        /// one per submesh.
        /// </summary>
        public int[] GetIndices(int submesh) => (int[])m_indices.Clone();
        public MeshTopology GetTopology(int submesh) => m_topology;

        /// <summary>Each vertex gets the normalized sum of the normals of the triangles it is in.</summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_vertices.Length];
            for (int i = 0; m_topology == MeshTopology.Triangles && i + 2 < m_indices.Length; i += 3)
            {
                int a = m_indices[i], b = m_indices[i + 1], c = m_indices[i + 2];
                Vector3 face = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            normals = n.Select(v => v.normalized).ToArray();
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { bounds = default; return; }
            Vector3 min = m_vertices.Aggregate(Vector3.Min), max = m_vertices.Aggregate(Vector3.Max);
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// The same object as sharedMesh here, whereas in Unity the first read of mesh makes this
        /// filter its own copy of the shared mesh.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Plain storage here, whereas in Unity reading material gives this renderer its own copy
        /// of the shared material.
        /// </summary>
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public class ParticleSystem : Component
    {
        bool m_loop = true;
        float m_duration = 5f;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() { }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public bool loop { get => ps.m_loop; set => ps.m_loop = value; }
            public float duration { get => ps.m_duration; set => ps.m_duration = value; }
        }
    }

    public class AnimationClip : Object { }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>The last state Play was asked for.</summary>
        public string state { get; private set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => state = stateName;
    }

    public class Font : Object
    {
        public Material material { get; set; }
    }

    public class Sprite : Object { }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public Font font { get; set; }
    }
}
