// Stand-in for the game engine (Unity's legacy API): the built-in components and assets the game
// uses (legacy Animation, AudioSource, colliders, renderers, camera, particles, text) in their
// plainest working form.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Components keep only the state the game reads, and Engine drives them each frame. Engine
    /// advances a playing Animation's clip time and stops it at the end, boxes from colliders
    /// become trigger messages, and renderers get a visibility flag from the main camera.
    /// </summary>
    public sealed class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    /// <summary>A blank placeholder clip: a length and the events sent at its end.</summary>
    public sealed class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public float length;

        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    public sealed class AnimationState
    {
        internal AnimationClip clip;
        internal float time;
        internal bool playing;
        public float speed = 1f;
        public string name;
        public float length { get { return clip.length; } }
    }

    public sealed class Animation : Behaviour
    {
        private List<AnimationState> states = new List<AnimationState>();
        public bool playAutomatically = true;
        public AnimationClip clip;

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

        public void AddClip(AnimationClip newClip, string newName)
        {
            newClip.name = newName;
            states.Add(new AnimationState { clip = newClip, name = newName });
            if (clip == null) clip = newClip;
        }

        public bool isPlaying { get { return states.Any(s => s.playing); } }

        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing; }

        public bool Play() { return clip != null && Play(clip.name); }

        public bool Play(string name)
        {
            AnimationState state = this[name];
            if (state == null || !gameObject.activeInHierarchy || !enabled) return false;
            Stop();
            state.time = 0;
            state.playing = true;
            return true;
        }

        public void Stop() { foreach (AnimationState s in states) s.playing = false; }

        internal override void Enabled() { if (playAutomatically) Play(); }

        internal override void Disabled() { Stop(); }

        internal override void Cloned()
        {
            states = states.Select(s => new AnimationState { clip = s.clip, name = s.name, speed = s.speed }).ToList();
        }

        internal void Advance(float deltaTime)
        {
            foreach (AnimationState s in states.Where(s => s.playing).ToList())
            {
                s.time += deltaTime * s.speed;
                if (s.time < s.length) continue;
                s.playing = false;
                // Every event is sent when the clip ends, whatever its time field says, whereas
                // Unity sends each event when playback passes that event's time.
                foreach (AnimationEvent e in s.clip.events) SendMessage(e.functionName, SendMessageOptions.RequireReceiver);
            }
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private float startedAt;
        private bool playing;
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float volume = 1f;
        public float pitch = 1f;
        public int timeSamples;

        public void Play() { playing = clip != null; startedAt = Time.time; }
        public void Stop() { playing = false; }

        public bool isPlaying
        {
            get { return playing && (loop || Time.time - startedAt < clip.length / System.Math.Abs(pitch)); }
        }
    }

    public struct Bounds
    {
        public Vector3 min;
        public Vector3 max;

        public bool Intersects(Bounds other)
        {
            return min.x < other.max.x && other.min.x < max.x && min.y < other.max.y && other.min.y < max.y
                && min.z < other.max.z && other.min.z < max.z;
        }
    }

    public class Collider : Behaviour
    {
        internal virtual Bounds WorldBounds()
        {
            return new Bounds { min = transform.position, max = transform.position };
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds()
        {
            Vector3 scale = transform.lossyScale;
            Vector3 c = transform.position + transform.rotation * Vector3.Scale(scale, center);
            Vector3 half = Vector3.Scale(scale, size) * 0.5f;
            // The box stays axis aligned, because rotation moves its center but not its extents;
            // Unity's world bounds of a turned box grow to enclose it.
            half = new Vector3(System.Math.Abs(half.x), System.Math.Abs(half.y), System.Math.Abs(half.z));
            return new Bounds { min = c - half, max = c + half };
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Behaviour
    {
        private Material shared;
        internal bool isVisible;

        public Material material { get { return shared ?? (shared = new Material()); } set { shared = value; } }

        internal override void Cloned() { shared = null; isVisible = false; }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Vector2[] uv;
        public Vector3[] normals;

        /// <summary>
        /// Every normal is set to Vector3.back rather than computed from the triangles as Unity
        /// does, so the result agrees with Unity only for flat meshes facing -z.
        /// </summary>
        public void RecalculateNormals() { normals = vertices.Select(v => Vector3.back).ToArray(); }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public sealed class TextMesh : Component
    {
        public string text;
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public sealed class ParticleSystem : Component
    {
        public bool enableEmission = true;
        public int particleCount;

        public void Emit(int count) { particleCount += count; }
    }

    public sealed class Camera : Behaviour
    {
        private const float pixelsPerUnit = 100f;
        public float orthographicSize = 5f;
        public float farClipPlane = 1000f;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                return Engine.SceneComponents<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.tag == "MainCamera");
            }
        }

        /// <summary>A plain projection: the camera looks along +z and a world unit is 100 pixels.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // The camera's rotation, orthographicSize and viewport rect are ignored here, while
            // Unity's projection uses all of them.
            Vector3 d = position - transform.position;
            return new Vector3(d.x * pixelsPerUnit + Screen.width / 2f, d.y * pixelsPerUnit + Screen.height / 2f, d.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // The ray always points along world +z from the camera's plane, whatever way the
            // camera is turned.
            Vector3 origin = transform.position + new Vector3((position.x - Screen.width / 2f) / pixelsPerUnit, (position.y - Screen.height / 2f) / pixelsPerUnit, 0);
            return new Ray(origin, Vector3.forward);
        }
    }
}
