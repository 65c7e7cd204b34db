// Stand-in for the Unity engine and its UI packages, not Unity itself: the components the game's
// scripts use. Physics, agents and input do the plain work described on each; renderers, particles,
// sound, animation and UI only keep their values, and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        /// <summary>Set by the host: two colliders within the sum of their radii touch.</summary>
        public float radius = 0.5f;
    }

    public class Collision
    {
        public Collider collider { get; private set; }
        internal Collision(Collider collider) { this.collider = collider; }
    }

    public enum ForceMode { Acceleration }

    public sealed class Rigidbody : Component
    {
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7f;
        public bool freezeRotation;

        /// <summary>Adds torque × deltaTime about the object's own axes, capped at maxAngularVelocity.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            // mode is ignored and every torque acts as an acceleration that ignores mass, which
            // matches Unity only for ForceMode.Acceleration.
            angularVelocity = angularVelocity + transform.rotation * torque * Time.deltaTime;
            if (angularVelocity.magnitude > maxAngularVelocity)
                angularVelocity = angularVelocity / angularVelocity.magnitude * maxAngularVelocity;
        }
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>The colliders whose objects lie within the radius.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            // Only each object's centre is tested and Collider.radius is ignored, unlike Unity,
            // which counts any collider whose shape reaches into the sphere.
            return Engine.Components<Collider>(Engine.objects).Where(c => Vector3.Distance(c.transform.position, position) <= radius).ToArray();
        }

        /// <summary>Spins bodies, and sends OnCollisionEnter once when a body's collider comes to touch another.</summary>
        internal static void Step(GameObject[] frame)
        {
            Rigidbody[] bodies = Engine.Components<Rigidbody>(frame).ToArray();
            Collider[] colliders = bodies.Length == 0 ? new Collider[0] : Engine.Components<Collider>(frame).ToArray();
            foreach (Rigidbody body in bodies)
            {
                float spin = body.angularVelocity.magnitude * Time.deltaTime;
                if (!body.freezeRotation && spin > 0)
                    body.transform.rotation = Quaternion.AngleAxis(spin, body.angularVelocity) * body.transform.rotation;
                Collider own = body.GetComponent<Collider>();
                if (own == null) continue;
                foreach (Collider other in colliders.Where(c => c.gameObject != body.gameObject && c != null))
                {
                    // Only the body's own object is told of the touch, and a collider without a
                    // Rigidbody never is, unlike Unity, which sends OnCollisionEnter to both
                    // objects.
                    if (Vector3.Distance(own.transform.position, other.transform.position) >= own.radius + other.radius)
                        touching.Remove((own, other));
                    else if (touching.Add((own, other)))
                        body.gameObject.SendMessage("OnCollisionEnter", new Collision(other));
                }
            }
            touching.RemoveWhere(pair => pair.Item1 == null || pair.Item2 == null);
        }
    }

    public sealed class ParticleSystem : Component
    {
        public MinMaxCurve rate = 10, lifetime = 5;
        public Color lifetimeColor = Color.white;

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public MainModule main { get { return new MainModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public struct MinMaxCurve
        {
            public float constantMax;
            public MinMaxCurve(float constant) { constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
            public override string ToString() { return constantMax.ToString(); }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get { return system.rate; } set { system.rate = value; } }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve startLifetime { get { return system.lifetime; } set { system.lifetime = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal ColorOverLifetimeModule(ParticleSystem system) { this.system = system; }
            public Color color { get { return system.lifetimeColor; } set { system.lifetimeColor = value; } }
        }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        bool instanced;

        /// <summary>On first use each renderer gets its own copies, so a change stays on this object.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced) sharedMaterials = Array.ConvertAll(sharedMaterials, m => new Material(m));
                instanced = true;
                // The same array is handed out each time, unlike Unity, whose materials getter
                // returns a fresh copy of the array.
                return sharedMaterials;
            }
        }
        public Material material { get { return materials[0]; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public float[] blendShapeWeights = new float[0];

        public void SetBlendShapeWeight(int index, float value)
        {
            if (index >= blendShapeWeights.Length) Array.Resize(ref blendShapeWeights, index + 1);
            blendShapeWeights[index] = value;
        }
    }

    public sealed class Material : Object
    {
        public Color color = Color.white;
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Material(Shader shader) { name = shader.name; }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            floats = new Dictionary<int, float>(source.floats);
        }

        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public float GetFloat(int nameID) { return floats.TryGetValue(nameID, out float value) ? value : 0; }
        public override string ToString()
        {
            return name + " " + color + string.Concat(floats.Select(f => " " + Shader.names[f.Key] + "=" + f.Value));
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> provided = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        internal static readonly List<string> names = new List<string>();

        /// <summary>For the host: a shader that Find will give.</summary>
        public static void Provide(string name) { provided[name] = new Shader { name = name }; }
        public static Shader Find(string name) { return provided.TryGetValue(name, out Shader s) ? s : null; }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                ids[name] = id = names.Count;
                names.Add(name);
            }
            return id;
        }
    }

    public sealed class Sprite : Object { }

    public sealed class Animator : Component
    {
        public float speed = 1f;
    }

    public sealed class Animation : Component
    {
        /// <summary>The clip last played or queued.</summary>
        public string clip;
        public void Play(string animation) { clip = animation; }
        /// <summary>
        /// Nothing is queued and the clip is replaced at once, unlike Unity, which plays the queued
        /// clip after the current one ends.
        /// </summary>
        public void PlayQueued(string animation) { clip = animation; }
        public void Stop() { clip = null; }
    }

    public sealed class AudioSource : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, even with no clip, unlike Unity, where it turns false
        /// when the clip ends and playback never starts without a clip.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public sealed class Camera : Component { }

    public enum KeyCode { UpArrow = 273, DownArrow = 274 }

    public struct Touch
    {
        public Vector2 deltaPosition;
    }

    /// <summary>State that the host sets.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static Touch[] touches = new Touch[0];

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
        public static void SetTouches(params Touch[] current) { touches = current; }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks its object straight toward the destination at speed × deltaTime unless stopped (no path finding).</summary>
    public sealed class NavMeshAgent : Component
    {
        public float speed = 3.5f;
        public bool isStopped;
        Vector3? destination;

        /// <summary>
        /// Always true, unlike Unity, whose Warp returns false when the point is not near a
        /// NavMesh; SetDestination likewise always succeeds.
        /// </summary>
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; return true; }
        public bool SetDestination(Vector3 target) { destination = target; return true; }

        internal void Move()
        {
            if (!isStopped && destination.HasValue)
                transform.position = Vector3.MoveTowards(transform.position, destination.Value, speed * Time.deltaTime);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class CanvasScaler : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        /// <summary>Set by the host: the pointer is over a UI element.</summary>
        public bool pointerOverUI;

        public EventSystem() { current = this; }
        public bool IsPointerOverGameObject() { return pointerOverUI; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }
}
