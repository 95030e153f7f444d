// Stand-in for the game engine (Unity's legacy API): the player loop that the start and the tests
// drive. It registers scenes, builds and loads them, runs frames (Start, Update, coroutines, Invoke,
// animations, triggers, visibility, LateUpdate, destroys, level loads) and keeps the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Engine keeps the whole scene in static lists and steps it one fixed frame at a time. Each
    /// Frame starts new scripts, calls Update, then steps coroutines and due Invoke timers and
    /// advances animations. It then starts scripts added meanwhile, sends trigger and visibility
    /// messages and calls LateUpdate. Last, it carries out the destroys and any level load queued
    /// during the frame. Objects made while a scene's build action runs wake only after it
    /// finishes, and Reset or a load tears the old scene down first.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly this step, unlike Unity, whose deltaTime follows
        /// the real frame rate.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Timer> invokes = new List<Timer>();
        internal static int frameCount;

        private static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly Dictionary<(int, int), (Collider, Collider)> overlaps = new Dictionary<(int, int), (Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        private static bool building;
        private static int pendingLevel = -1;
        private static AsyncOperation pendingOperation;

        /// <summary>Every line the game logged since the last Reset.</summary>
        public static readonly List<string> Lines = new List<string>();

        /// <summary>The exceptions and errors the game raised since the last Reset.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Where logged lines go as they come (the start prints them).</summary>
        public static Action<string> Output;

        public static bool QuitRequested { get; internal set; }

        internal sealed class Timer
        {
            internal readonly MonoBehaviour owner;
            internal readonly string method;
            internal readonly float at;
            internal Timer(MonoBehaviour owner, string method, float at) { this.owner = owner; this.method = method; this.at = at; }
        }

        /// <summary>Adds a scene to the build order: the first registered is level 0.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes.RemoveAll(s => s.Key == name);
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        /// <summary>Makes a prefab root: it and its children stay out of the scene until instantiated.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.isPrefab = true;
            return go;
        }

        /// <summary>Ends the running scene and clears time, input and the log: a fresh start.</summary>
        public static void Reset()
        {
            Teardown();
            frameCount = 0;
            Time.Reset();
            Input.Reset();
            pendingLevel = -1;
            pendingOperation = null;
            QuitRequested = false;
            Lines.Clear();
            Errors.Clear();
        }

        /// <summary>Loads a scene at once, as the engine does at launch.</summary>
        public static void LoadScene(string name) { Load(SceneIndex(name)); }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            frameCount++;
            Time.Advance(FrameTime);
            List<MonoBehaviour> scripts = StartNew();
            foreach (MonoBehaviour m in scripts) if (Live(m) && m.started) Call(m, "Update");
            foreach (MonoBehaviour m in scripts)
            {
                foreach (Coroutine c in m.coroutines.ToList()) if (c.Alive) c.Step();
                m.coroutines.RemoveAll(c => !c.Alive);
            }
            foreach (Timer t in invokes.ToList())
            {
                if (!t.owner) invokes.Remove(t);
                else if (Time.time >= t.at)
                {
                    invokes.Remove(t);
                    Invoke(t.owner, t.method, null);
                }
            }
            foreach (Animation a in SceneComponents<Animation>().ToList()) if (a.enabled && a.gameObject.activeInHierarchy) a.Advance(Time.deltaTime);
            StartNew();
            // Triggers are checked here, after Update, coroutines and animation, whereas Unity
            // sends trigger messages from its physics step, which runs before Update.
            Triggers();
            Visibility();
            foreach (MonoBehaviour m in scripts) if (Live(m) && m.started) Call(m, "LateUpdate");
            FlushDestroys();
            if (pendingLevel >= 0)
            {
                int level = pendingLevel;
                pendingLevel = -1;
                Load(level);
                if (pendingOperation != null) pendingOperation.isDone = true;
                pendingOperation = null;
            }
            Input.EndFrame();
        }

        private static List<MonoBehaviour> StartNew()
        {
            List<MonoBehaviour> scripts = components.OfType<MonoBehaviour>().Where(m => m.gameObject.InScene).ToList();
            foreach (MonoBehaviour m in scripts)
            {
                if (Live(m) && !m.started)
                {
                    m.started = true;
                    if (Call(m, "Start") is IEnumerator routine) m.StartCoroutine(routine);
                }
            }
            return scripts;
        }

        private static bool Live(MonoBehaviour m)
        {
            return !m.destroyed && m.awoken && m.enabled && m.gameObject.activeInHierarchy;
        }

        internal static IEnumerable<Component> Components() { return components.Where(c => !c.destroyed && c.gameObject.InScene); }

        internal static IEnumerable<T> SceneComponents<T>() where T : Component { return Components().OfType<T>(); }

        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject o in Tree(child.gameObject)) yield return o;
        }

        internal static int SceneIndex(string name)
        {
            int index = scenes.FindIndex(s => s.Key == name);
            if (index < 0) throw new ArgumentException("Scene '" + name + "' is not in the build.");
            return index;
        }

        internal static AsyncOperation RequestLoad(int index)
        {
            pendingLevel = index;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        private static void Load(int index)
        {
            Teardown();
            Application.loadedLevel = index;
            Application.loadedLevelName = scenes[index].Key;
            RenderSettings.fogEndDistance = 300f;
            building = true;
            try
            {
                scenes[index].Value();
            }
            finally
            {
                building = false;
            }
            foreach (Component c in components.ToList()) Wake(c);
        }

        private static void Teardown()
        {
            foreach (GameObject go in objects.ToList().Where(o => o.transform.parent == null)) Kill(go);
            objects.Clear();
            components.Clear();
            invokes.Clear();
            overlaps.Clear();
            toDestroy.Clear();
        }

        internal static void Added(Component c)
        {
            if (!building) Wake(c);
        }

        private static void Wake(Component c)
        {
            if (!(c is Behaviour b) || b.awoken || b.destroyed || !c.gameObject.InScene || !c.gameObject.activeInHierarchy) return;
            b.awoken = true;
            b.Awoken();
            if (b.enabled && c.gameObject.activeInHierarchy) b.Enabled();
        }

        internal static void ChangeActive(GameObject go, Action change)
        {
            List<GameObject> tree = Tree(go).ToList();
            List<bool> before = tree.Select(o => o.activeInHierarchy).ToList();
            change();
            if (building || !go.InScene) return;
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject o = tree[i];
                if (o.activeInHierarchy == before[i]) continue;
                foreach (Behaviour b in o.components.OfType<Behaviour>().ToList())
                {
                    if (o.activeInHierarchy)
                    {
                        if (!b.awoken) Wake(b);
                        else if (b.enabled) b.Enabled();
                    }
                    else if (b.awoken)
                    {
                        if (b.enabled) b.Disabled();
                        if (b is MonoBehaviour m) m.StopAllCoroutines();
                    }
                }
            }
        }

        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copies = new List<Component>();
            GameObject root = CopyTree(original, null, map, copies);
            root.name = original.name + "(Clone)";
            foreach (Component c in copies) Repoint(c, map);
            if (!building) foreach (Component c in copies) Wake(c);
            return root;
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> copies)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            if (!source.activeSelf) go.SetActive(false);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)c.Copy();
                go.AddCopy(copy);
                copy.Cloned();
                map[c] = copy;
                copies.Add(copy);
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map, copies);
            return go;
        }

        /// <summary>References that point inside the copied tree are pointed at the copies.</summary>
        private static void Repoint(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    // Only fields holding an Object or an array are remapped, so a List of
                    // references keeps pointing at the originals; Unity's Instantiate remaps
                    // serialized lists as well.
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (value is Array array)
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
                        f.SetValue(c, copy);
                    }
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        private static void FlushDestroys()
        {
            foreach (Object obj in toDestroy.ToList())
            {
                if (obj is GameObject go) Kill(go);
                else if (obj is Component c && !c.destroyed)
                {
                    if (c is Behaviour b && b.awoken)
                    {
                        if (b.enabled && c.gameObject.activeInHierarchy) b.Disabled();
                        b.Destroyed();
                    }
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    components.Remove(c);
                }
            }
            toDestroy.Clear();
        }

        private static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            List<GameObject> tree = Tree(go).ToList();
            foreach (GameObject o in tree)
            {
                foreach (Behaviour b in o.components.OfType<Behaviour>().Where(b => b.awoken && o.InScene).ToList())
                {
                    if (b.enabled && o.activeInHierarchy) b.Disabled();
                    b.Destroyed();
                }
            }
            go.transform.SetParent(null, false);
            foreach (GameObject o in tree)
            {
                o.destroyed = true;
                foreach (Component c in o.components)
                {
                    c.destroyed = true;
                    components.Remove(c);
                }
                objects.Remove(o);
            }
        }

        private static void Triggers()
        {
            List<Collider> colliders = SceneComponents<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            List<Bounds> boxes = colliders.Select(c => c.WorldBounds()).ToList();
            List<GameObject> roots = colliders.Select(c => c.gameObject.Root).ToList();
            var now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (roots[i] != roots[j] && boxes[i].Intersects(boxes[j]))
                    {
                        Collider a = colliders[i], b = colliders[j];
                        if (a.GetInstanceID() > b.GetInstanceID()) (a, b) = (b, a);
                        now[(a.GetInstanceID(), b.GetInstanceID())] = (a, b);
                    }
            foreach (var pair in now.Where(p => !overlaps.ContainsKey(p.Key)).ToList()) Touch(pair.Value, "OnTriggerEnter");
            foreach (var pair in overlaps.Where(p => !now.ContainsKey(p.Key)).ToList())
            {
                (Collider a, Collider b) = pair.Value;
                if (a && b && a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy) Touch(pair.Value, "OnTriggerExit");
            }
            overlaps.Clear();
            foreach (var pair in now) overlaps[pair.Key] = pair.Value;
        }

        private static void Touch((Collider, Collider) pair, string message)
        {
            (Collider a, Collider b) = pair;
            if (a && b) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            if (a && b) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }

        private static void Visibility()
        {
            Camera cam = Camera.main;
            foreach (Renderer r in SceneComponents<Renderer>().Where(r => r.gameObject.activeInHierarchy).ToList())
            {
                // Unity tests each renderer against every camera's frustum. Here only the main
                // camera counts, and only depth matters: a renderer is visible when it lies in
                // front of that camera and within its far clip plane.
                float dz = cam == null ? -1 : r.transform.position.z - cam.transform.position.z;
                bool visible = r.enabled && dz > 0 && dz <= cam.farClipPlane;
                if (visible == r.isVisible) continue;
                r.isVisible = visible;
                r.gameObject.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
            }
        }

        private static MethodInfo[] Methods(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !list.Any(l => l.GetBaseDefinition() == m.GetBaseDefinition())));
            return methods[(type, name)] = list.ToArray();
        }

        /// <summary>Calls a script's method by name, with one or no argument; returns null when it has none.</summary>
        internal static object Invoke(MonoBehaviour target, string name, object value) { return Invoke(target, name, value, out _); }

        private static object Invoke(MonoBehaviour target, string name, object value, out bool found)
        {
            MethodInfo[] candidates = Methods(target.GetType(), name);
            MethodInfo method = candidates.FirstOrDefault(m => m.GetParameters().Length == (value == null ? 0 : 1)) ?? candidates.FirstOrDefault();
            found = method != null;
            if (method == null) return null;
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static object Call(MonoBehaviour target, string name) { return Invoke(target, name, null); }

        internal static void Send(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToList())
            {
                object result = Invoke(m, name, value, out bool found);
                any |= found;
                if (result is IEnumerator routine) m.StartCoroutine(routine);
            }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver on '" + go.name + "'!");
        }

        internal static void Write(string line)
        {
            Lines.Add(line);
            Output?.Invoke(line);
        }
    }
}
