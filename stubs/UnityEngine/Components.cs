// Stand-in for the Unity engine's rendering, physics, audio, animation, particle and video
// components: each keeps its state (a material's colours, a source's isPlaying, a body's
// velocity) and draws, simulates or plays nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader;
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string property, Color value) => colors[property] = value;
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.white;
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float f) ? f : 0f;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }
    public enum TextureFormat { }
    public enum RenderTextureFormat { Default = 7 }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>Copies from RenderTexture.active; nothing is rendered, so the pixels stay blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { readFrom = RenderTexture.active; }
        public RenderTexture readFrom;
        public void Apply() { applied = true; }
        public bool applied;
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var block = new Color[w * h];
            for (int j = 0; j < h; j++) Array.Copy(pixels, (y + j) * width + x, block, j * w, w);
            return block;
        }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Rect textureRect => rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] _materials = new Material[0];
        public Material sharedMaterial { get => _materials.FirstOrDefault(); set => _materials = new[] { value }; }
        /// <summary>As in the engine, reading material gives this renderer its own copy.</summary>
        public Material material
        {
            get
            {
                if (_materials.Length == 0 || _materials[0] == null) _materials = new[] { new Material() };
                if (!owned) { _materials[0] = new Material(_materials[0]); owned = true; }
                return _materials[0];
            }
            set { _materials = new[] { value }; owned = true; }
        }
        bool owned;
    }
    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f;
        public bool orthographic;
        public RenderTexture targetTexture;
        public Matrix4x4 projectionMatrix = Matrix4x4.identity;
        public int renderCount;
        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>();
        public static int allCamerasCount => allCameras.Length;
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>Renders nothing; counts the request.</summary>
        public void Render() { renderCount++; }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p);
            float halfH = orthographic ? orthographicSize : Mathf.Max(local.z, 1e-4f) * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(0.5f + local.x / (2 * halfH * aspect), 0.5f + local.y / (2 * halfH), local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float halfH = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return transform.TransformPoint(new Vector3((v.x - 0.5f) * 2 * halfH * aspect, (v.y - 0.5f) * 2 * halfH, v.z));
        }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static float fogDensity, fogStartDistance, fogEndDistance = 300f;
    }

    // Physics: bodies and colliders keep their state; the caller sends the trigger messages.
    public enum ForceMode { Force, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f;
        public bool isKinematic, useGravity = true;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += mode == ForceMode.Impulse ? force / mass : mode == ForceMode.VelocityChange ? force : force / mass * Time.fixedDeltaTime;
        }
        /// <summary>
        /// The mode argument is ignored here and torque divided by mass is added at once, while
        /// Unity turns torque through the body's inertia tensor and, for ForceMode.Force, spreads
        /// it over one physics step.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += torque / mass; }
        public void AddExplosionForce(float force, Vector3 position, float radius, float upwards = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 dir = transform.position - position;
            // The upwards value is added to the push direction here, whereas Unity uses it to
            // shift the apparent explosion point down so that bodies seem lifted.
            if (dir.magnitude <= radius) AddForce((dir.normalized + Vector3.up * upwards) * force * (1 - dir.magnitude / radius), mode);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }
    public class BoxCollider : Collider { public Vector3 size = Vector3.one; }
    public class SphereCollider : Collider { }

    public class Joint : Component { }
    public class HingeJoint : Joint
    {
        public bool useLimits;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, time;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Since time never advances, isPlaying stays true until Stop or Pause even for a clip
        /// without loop, which in Unity stops by itself at its end.
        /// </summary>
        public void Play() { isPlaying = clip != null; time = 0; }
        public void Stop() { isPlaying = false; time = 0; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = clip != null; }
    }

    /// <summary>Keeps its parameters; the caller sends the animation events.</summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => parameters[name] = value;
    }

    public enum ParticleSystemStopBehavior { StopEmitting }

    /// <summary>Keeps its settings and play state; simulates no particles.</summary>
    public class ParticleSystem : Component
    {
        public MainModule main { get; } = new MainModule();
        public EmissionModule emission { get; } = new EmissionModule();
        public ShapeModule shape { get; } = new ShapeModule();
        public bool isPlaying { get; private set; }
        public void Play() => Play(true);
        public void Play(bool withChildren) { isPlaying = true; ForChildren(withChildren, p => p.Play(false)); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren, ParticleSystemStopBehavior behavior = ParticleSystemStopBehavior.StopEmitting) { isPlaying = false; ForChildren(withChildren, p => p.Stop(false, behavior)); }
        public void Clear(bool withChildren = true) { }
        void ForChildren(bool withChildren, Action<ParticleSystem> act)
        {
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) act(p);
        }

        public class MainModule
        {
            public MinMaxGradient startColor = new MinMaxGradient(Color.white);
            public MinMaxCurve startSpeed = 5f, startLifetime = 5f, gravityModifier = 0f;
            public Transform customSimulationSpace;
        }

        public class EmissionModule
        {
            public MinMaxCurve rateOverTime = 10f;
            readonly List<Burst> bursts = new List<Burst>();
            public Burst GetBurst(int index) => index < bursts.Count ? bursts[index] : new Burst();
            public void SetBurst(int index, Burst burst) { while (bursts.Count <= index) bursts.Add(new Burst()); bursts[index] = burst; }
        }

        public class ShapeModule
        {
            public float radius = 1f, angle = 25f;
        }

        public struct Burst
        {
            public float time;
            public MinMaxCurve count;
            public int cycleCount;
            public float repeatInterval;
            public Burst(float time, short count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; }
        }

        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax, curveMultiplier;
            public MinMaxCurve(float constant) { this.constant = constantMin = constantMax = constant; curveMultiplier = 1; }
            public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; curveMultiplier = 1; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color, colorMin, colorMax;
            public MinMaxGradient(Color color) { this.color = colorMin = colorMax = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { public AudioMixer audioMixer; }

    /// <summary>Keeps its exposed parameters.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Always answers true here, where Unity answers false for a name the mixer does not
        /// expose; GetFloat below gives false until a value has been set, whereas Unity reads any
        /// exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
        /// <summary>
        /// Gives one new group named by the path on every call, matched or not, whereas Unity
        /// returns only existing groups that match the path, possibly none.
        /// </summary>
        public AudioMixerGroup[] FindMatchingGroups(string path) => new[] { new AudioMixerGroup { name = path, audioMixer = this } };
    }
}

namespace UnityEngine.Video
{
    /// <summary>Keeps its play state; plays nothing.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted, started;
        public bool isPrepared;
        public RenderTexture targetTexture;
        public Texture texture => targetTexture;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play and Prepare finish at once and raise their event before returning, while Unity
        /// prepares asynchronously and raises prepareCompleted on a later frame; Play here also
        /// leaves isPrepared unset.
        /// </summary>
        public void Play() { isPlaying = true; started?.Invoke(this); }
        public void Prepare() { isPrepared = true; prepareCompleted?.Invoke(this); }
    }
}
