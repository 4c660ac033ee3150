// Stand-in for the engine's physics, rendering and audio: held only, not simulated. The host moves bodies
// and sends triggers, collisions and visibility as the physics and the renderer would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    #region Physics
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { }
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity, angularDrag = 0.05f;
        public bool isKinematic;
        bool sleeping;
        /// <summary>
        /// AddForce and AddTorque do nothing in this stub, and velocity changes only when set,
        /// unlike Unity, whose physics steps apply forces and gravity.
        /// </summary>
        public void AddForce(Vector2 force) { }
        public void AddTorque(float torque) { }
        public void Sleep() { sleeping = true; }
        public bool IsSleeping() { return sleeping; }
    }

    public class Collider2D : Behaviour
    {
        public PhysicsMaterial2D sharedMaterial;
        public bool usedByEffector, isTrigger;
        /// <summary>Held: the layers the host reports this collider touching, as a mask.</summary>
        public int touchingLayers;
        /// <summary>
        /// Bounds has zero size at the object's position here, while Unity gives the collider's
        /// real extent.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public bool IsTouchingLayers(int layerMask = ~0) { return (touchingLayers & layerMask) != 0; }
    }
    public class EdgeCollider2D : Collider2D { public Vector2[] points = new Vector2[0]; }
    public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one, offset; }
    public class CircleCollider2D : Collider2D { public float radius = 0.5f; }
    public class PolygonCollider2D : Collider2D { }
    public class PlatformEffector2D : Behaviour { }

    public class Collision2D { }

    [Serializable]
    public struct JointMotor2D { public float motorSpeed, maxMotorTorque; }
    public class Joint2D : Behaviour { }
    public class HingeJoint2D : Joint2D { public JointMotor2D motor; public bool useMotor; }
    public class SpringJoint2D : Joint2D { public float frequency, distance, dampingRatio; }
    #endregion

    #region Rendering
    public class Material : Object { }
    public class Texture : Object { public int width, height; }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        /// <summary>
        /// Bounds are always centred on zero here, ignoring the pivot given to Create, while Unity
        /// offsets the centre by the pivot.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, rect.size / pixelsPerUnit); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture ? texture.name : "" };
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public void RecalculateNormals() { }
    }
    public class MeshFilter : Component { public Mesh mesh; }
    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>Held: whether some camera sees it, as the host reports.</summary>
        public bool isVisible;
        public Material sharedMaterial;
        public Material[] materials = new Material[0];
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { }
    public class Camera : Behaviour { }
    public class Canvas : Behaviour { public int sortingOrder; }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float startSpeed = 5, startLifetime = 5;
        internal bool emissionEnabled = true;
        internal MinMaxCurve emissionRate;
        public EmissionModule emission { get { return new EmissionModule(this); } }

        [Serializable]
        public struct MinMaxCurve { public float constantMin, constantMax; }
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
            public MinMaxCurve rate { get { return system.emissionRate; } set { system.emissionRate = value; } }
        }
    }

    /// <summary>Held: its length and the message its animation event sends at the end, as the host names it.</summary>
    public class AnimationClip : Object { public float length = 1; public string endEvent; }
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        float played;
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = clip != null; played = 0; return isPlaying; }

        void Update()
        {
            if (!isPlaying || (played += Time.deltaTime) < clip.length) return;
            isPlaying = false;
            if (clip.endEvent != null) gameObject.SendMessage(clip.endEvent);
        }
    }

    /// <summary>
    /// Holds parameters and the state played; for a state, trigger or "parameter=value" that the host names with
    /// AddEvent, the next frame sends the message the clip's animation event would send.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<string, string> events = new Dictionary<string, string>();
        readonly List<(string message, int frame)> pending = new List<(string, int)>();

        public void AddEvent(string key, string message) { events[key] = message; }
        public void Play(string stateName) { Fire(stateName); }
        public void SetBool(string name, bool value) { parameters[name] = value; Fire(name + "=" + value.ToString().ToLower()); }

        void Fire(string key)
        {
            if (events.TryGetValue(key, out var message)) pending.Add((message, Engine.frameCount));
        }

        void Update()
        {
            foreach (var e in pending.ToArray())
                if (e.frame < Engine.frameCount) { pending.Remove(e); gameObject.SendMessage(e.message); }
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawMesh(Mesh mesh) { }
    }
    #endregion

    #region Audio
    public class AudioClip : Object { }
    public class AudioSource : Behaviour
    {
        public float pitch = 1;
        public bool ignoreListenerPause, ignoreListenerVolume;
        public int playCount { get; private set; }
        public void Play() { playCount++; }
        public void PlayOneShot(AudioClip clip) { playCount++; }
    }
    public class AudioListener : Behaviour
    {
        public static bool pause;
    }
    #endregion
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>Held: the snapshot last transitioned to.</summary>
        public AudioMixerSnapshot activeSnapshot { get; internal set; }
        /// <summary>
        /// SetFloat always succeeds and GetFloat finds any name once it has been set, while Unity
        /// returns false for a parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }
    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;
        /// <summary>
        /// The switch is immediate and timeToReach is ignored, while Unity blends to the snapshot
        /// over that time.
        /// </summary>
        public void TransitionTo(float timeToReach) { audioMixer.activeSnapshot = this; }
    }
}
