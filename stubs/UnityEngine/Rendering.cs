// Stand-in of the Unity engine (not the engine): Animator, ParticleSystem, renderers, Mesh, Material and Shader, written from the callers in src/.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the parameters it is given so they can be read back; there are no states or clips. A
    /// trigger is a bool parameter that stays set.
    /// </summary>
    public class Animator : Behaviour
    {
        private Dictionary<string, object> _parameters = new Dictionary<string, object>();

        private T Get<T>(string name)
        {
            return _parameters.TryGetValue(name, out object v) && v is T t ? t : default;
        }

        public void SetBool(string name, bool value) => _parameters[name] = value;
        public bool GetBool(string name) => Get<bool>(name);
        public void SetTrigger(string name) => _parameters[name] = true;
    }

    /// <summary>Emits nothing: it keeps its duration and whether it plays.</summary>
    public class ParticleSystem : Component
    {
        private float _duration = 5f;

        public bool isPlaying { get; private set; }

        /// <summary>A view of the system's main settings, written through to the system.</summary>
        public MainModule main => new MainModule(this);

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            /// <summary>The length of one emission cycle in seconds.</summary>
            public float duration
            {
                get => _system._duration;
                set => _system._duration = value;
            }
        }
    }

    /// <summary>Draws nothing; it holds what it is given.</summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public int rendererPriority { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    /// <summary>A line through positionCount points (two at the origin and (0,0,1) when added).</summary>
    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        /// <summary>Resizing keeps the first points; new points are at the origin.</summary>
        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, Math.Max(0, value));
        }

        /// <summary>Sets the first positionCount points from the array (as many as it holds).</summary>
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
    }

    /// <summary>Holds its arrays as given (the getters hand out copies, as Unity does).</summary>
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];

        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
        public int[] triangles { get => (int[])_triangles.Clone(); set => _triangles = (int[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])_normals.Clone(); set => _normals = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = (Vector2[])value.Clone(); }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
    }

    /// <summary>A shader is only a name; Find hands out one shader per name.</summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        public static Shader Find(string name)
        {
            if (!Found.TryGetValue(name, out Shader shader) || shader == null)
            {
                shader = new Shader { name = name };
                Found[name] = shader;
            }
            return shader;
        }
    }
}
