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
        public Color backgroundColor = Color.black;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => EngineHost.live.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.enabledCalled && c.CompareTag("MainCamera"));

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

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader;
        public Color color = Color.white;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; color = source.color;
            vectors = new Dictionary<string, Vector4>(source.vectors);
            floats = new Dictionary<string, float>(source.floats);
        }
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out var v) ? v : default;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetColor(string name, Color value) => vectors[name] = new Vector4(value.r, value.g, value.b, value.a);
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
        public string sortingLayerName = "Default";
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
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteDrawMode drawMode;
        public SpriteMaskInteraction maskInteraction;
        public bool flipX, flipY;
        Vector2 tiledSize = Vector2.one;
        public Vector2 size
        {
            get => drawMode == SpriteDrawMode.Simple && sprite != null ? (Vector2)sprite.bounds.size : tiledSize;
            set => tiledSize = value;
        }
        public override Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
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

    public enum LightType { Spot, Directional, Point }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
        public float range = 10f;
        public LightType type = LightType.Point;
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
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        [NonSerialized] float playUntil = -1f;
        [NonSerialized] internal readonly List<AudioClip> oneShots = new List<AudioClip>();

        public bool isPlaying => playUntil >= 0 && Time.unscaledTime <= playUntil;
        public void Play() => playUntil = loop ? float.MaxValue : Time.unscaledTime + (clip != null ? clip.length : 0f);
        public void Stop() => playUntil = -1f;
        public void Pause() => playUntil = -1f;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            oneShots.Add(clip);
            playUntil = Math.Max(playUntil, Time.unscaledTime + (clip != null ? clip.length : 0f));
        }
        internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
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
        public float speed = 1f;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters.Remove(name);
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void Play(string stateName) => parameters["state:" + stateName] = true;
    }
}
