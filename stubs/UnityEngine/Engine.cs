// Stand-in for the Unity engine, not Unity itself: the player loop that the host drives (frames,
// Start and Update, coroutines, Instantiate, end-of-frame Destroy), time, logging, PlayerPrefs,
// Resources and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.AI;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine: it steps frames and reads the scene.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int frameCount;
        internal static bool endOfFrame;

        public static IReadOnlyList<GameObject> Objects { get { return objects; } }

        /// <summary>
        /// One frame: Start once before a script's first Update, Update on every script of every
        /// active object, agents and physics, coroutines, then the end of the frame (coroutines
        /// waiting for it, destruction, scene activation).
        /// </summary>
        public static void Step(float seconds)
        {
            frameCount++;
            Time.Advance(seconds);
            GameObject[] frame = objects.ToArray();
            foreach (MonoBehaviour b in Components<MonoBehaviour>(frame))
                if (!b.started) { b.started = true; Send(b, "Start"); }
            foreach (MonoBehaviour b in Components<MonoBehaviour>(frame))
                if (b.started) Send(b, "Update");
            foreach (NavMeshAgent agent in Components<NavMeshAgent>(frame)) agent.Move();
            Physics.Step(frame);
            Resume();
            endOfFrame = true;
            Resume();
            endOfFrame = false;
            routines.RemoveAll(r => r.done);
            foreach (Object o in doomed.ToArray()) Kill(o);
            doomed.Clear();
            SceneManagement.SceneManager.Activate();
        }

        internal static IEnumerable<T> Components<T>(IEnumerable<GameObject> gameObjects)
        {
            foreach (GameObject go in gameObjects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is T t && !c.destroyed) yield return t;
        }

        internal static void Send(Component target, string message, params object[] args)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                messages[(type, message)] = method;
            }
            try { method?.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>
        /// A fresh copy of the original's object tree: new scripts (their field initialisers run),
        /// public and [SerializeField] values taken over, references into the tree pointed at the copy.
        /// </summary>
        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, copies);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies)
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, copies);
            return (T)copies[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform);
            copy.active = source.active;
            copy.transform.CopyFrom(source.transform, parent);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
                copies[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, copy.transform, copies);
            return copy;
        }

        static void CopyFields(Component source, Component copy, Dictionary<Object, Object> copies)
        {
            for (Type t = source.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        f.SetValue(copy, Remap(f.GetValue(source), copies));
        }

        static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object o) return copies.TryGetValue(o, out Object mapped) ? mapped : o;
            if (!(value is Array array)) return value;
            Array copy = (Array)array.Clone();
            for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), copies), i);
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        internal static void Destroy(Object obj)
        {
            if (obj != null) doomed.Add(obj);
        }

        static void Kill(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) Kill(child.gameObject);
                foreach (Component c in go.components) c.destroyed = true;
                objects.Remove(go);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Component c) c.gameObject.components.Remove(c);
            obj.destroyed = true;
        }

        /// <summary>Takes an object out of the scene, as a prefab kept for Instantiate.</summary>
        internal static void KeepAsAsset(GameObject go)
        {
            objects.Remove(go);
            foreach (Transform child in go.transform.children) KeepAsAsset(child.gameObject);
        }

        internal static void Clear()
        {
            foreach (GameObject go in objects.ToArray()) Kill(go);
            routines.Clear();
            doomed.Clear();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            routines.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in routines) if (c.owner == owner) c.done = true;
        }

        static void Resume()
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done || c.atEndOfFrame != endOfFrame || frameCount < c.frame || Time.time < c.until) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else c.Advance();
            }
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done, atEndOfFrame;
        internal int frame;
        internal float until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        /// <summary>Runs to the next yield and notes when to go on.</summary>
        internal void Advance()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { done = true; return; }
            object yielded = routine.Current;
            atEndOfFrame = yielded is WaitForEndOfFrame;
            frame = Engine.frameCount + (atEndOfFrame && !Engine.endOfFrame ? 0 : 1);
            until = yielded is WaitForSeconds wait ? Time.time + wait.seconds : float.MinValue;
        }
    }

    /// <summary>Waits that much scaled time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        internal static float time;

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        internal static void LogError(object message) { Console.Error.WriteLine(message); }
        internal static void LogException(Exception e) { Console.Error.WriteLine(e); }
    }

    /// <summary>Save writes the values to PlayerPrefs.json in the working folder, read again at the next start.</summary>
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.json";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                return values = values ?? (File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                    : new Dictionary<string, string>());
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(Values)); }
        public static void DeleteAll() { values = new Dictionary<string, string>(); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, ScriptableObject> assets = new Dictionary<string, ScriptableObject>();

        /// <summary>For the host: keeps a prefab under a name, out of the scene.</summary>
        public static void Register(string name, GameObject prefab)
        {
            Engine.KeepAsAsset(prefab);
            prefabs[name] = prefab;
        }

        /// <summary>A registered prefab (or its component of type T), or Resources/&lt;path&gt;.json beside the program read into a ScriptableObject.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
            {
                if (!assets.TryGetValue(path, out ScriptableObject asset))
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                    if (!File.Exists(file)) return null;
                    assets[path] = asset = (ScriptableObject)JsonSerializer.Deserialize(File.ReadAllText(file), typeof(T), new JsonSerializerOptions { IncludeFields = true });
                    asset.name = path;
                }
                return (T)(Object)asset;
            }
            if (!prefabs.TryGetValue(path, out GameObject prefab)) return null;
            return prefab as T ?? prefab.GetComponent<T>();
        }
    }

    public class AsyncOperation
    {
        internal readonly string scene;
        public bool allowSceneActivation = true;
        internal AsyncOperation(string scene) { this.scene = scene; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

        /// <summary>For the host: the scene's name and the code that builds it.</summary>
        public static void Register(string sceneName, Action build) { builders[sceneName] = build; }
        public static string ActiveScene { get; private set; }

        /// <summary>At the end of the frame in which allowSceneActivation is true, the old scene goes and the new one is built.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation(sceneName);
            loading.Add(op);
            return op;
        }

        /// <summary>For the host: replaces the scene at once.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.Clear();
            loading.Clear();
            ActiveScene = sceneName;
            builders[sceneName]();
        }

        internal static void Activate()
        {
            AsyncOperation op = loading.Find(o => o.allowSceneActivation);
            if (op != null) LoadScene(op.scene);
        }
    }
}
