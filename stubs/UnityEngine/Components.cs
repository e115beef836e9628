// Stand-in for Unity's rendering, audio and effect components and assets: Camera, renderers, Sprite, Material, Mesh, Light, AudioSource, ParticleSystem, Animator.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => EngineHost.live.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));

        /// <summary>
        /// Every camera is treated as orthographic, whatever orthographic holds, and the camera's
        /// rotation is ignored, unlike Unity, which projects through the perspective frustum when
        /// orthographic is false and follows the camera's rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((p.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }
    }

    public class Texture2D : Object
    {
        /// <summary>
        /// The width and height are ignored in this stub, unlike Unity, which allocates a texture
        /// of that size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        /// <summary>
        /// The pivot is ignored, so bounds stays centred on the origin, unlike Unity, where the
        /// pivot moves the centre of the sprite's bounds.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader in this stub, unlike Unity, which returns null when no
        /// shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            vectors = new Dictionary<string, Vector4>(source.vectors);
            floats = new Dictionary<string, float>(source.floats);
        }
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out var v) ? v : default;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public Material sharedMaterial;
        public int sortingOrder;
        public int sortingLayerID;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !ownMaterial) { sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = false; }
        }
        [NonSerialized] bool ownMaterial;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteDrawMode drawMode;
        public SpriteMaskInteraction maskInteraction;
        Vector2 tiledSize = Vector2.one;
        public Vector2 size
        {
            get => drawMode == SpriteDrawMode.Simple && sprite != null ? (Vector2)sprite.bounds.size : tiledSize;
            set => tiledSize = value;
        }
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite;
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public void Clear() { }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        [NonSerialized] float playUntil = -1f;
        [NonSerialized] internal readonly List<AudioClip> oneShots = new List<AudioClip>();

        public bool isPlaying => playUntil >= 0 && Time.unscaledTime <= playUntil;
        public void Play() => playUntil = Time.unscaledTime + (clip != null ? clip.length : 0f);
        public void Stop() => playUntil = -1f;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            oneShots.Add(clip);
            playUntil = Math.Max(playUntil, Time.unscaledTime + (clip != null ? clip.length : 0f));
        }
        internal override void EngineDisable() => Stop();
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1f;
        public float emissionRate = 10f;
        public bool playOnAwake = true;
        Vector3 shapeScale = Vector3.one;
        [NonSerialized] bool playing;

        public struct ShapeModule
        {
            internal ParticleSystem system;
            public Vector3 scale { get => system.shapeScale; set => system.shapeScale = value; }
        }

        public ShapeModule shape => new ShapeModule { system = this };
        public bool isPlaying => playing && gameObject.activeInHierarchy;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Clear() { }
        internal override void EngineEnable() { if (playOnAwake) playing = true; }
        internal override void EngineDisable() => playing = false;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetTrigger(string name) => parameters[name] = true;
    }
}
