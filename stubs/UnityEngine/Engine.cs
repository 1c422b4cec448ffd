// Stand-in for the Unity engine: the player loop (frames, lifecycle messages, coroutines, scene
// loads) that a host program drives in Unity's place. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> pendingDestroy = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<string> log = new List<string>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static int building;
        private static string sceneToLoad;

        /// <summary>The builder of each scene, by name, as the host names them.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        /// <summary>The assets that Resources.Load finds, by path.</summary>
        public static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }

        /// <summary>Clears the whole world, as a new run of the player would find it.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToList())
                DestroyNow(root);
            roots.Clear(); pendingDestroy.Clear(); coroutines.Clear(); log.Clear();
            Scenes.Clear(); Resources.Clear();
            sceneToLoad = null; QuitRequested = false; FrameCount = 0; Time.now = 0;
            Input.Clear();
            PlayerPrefs.Unload();
        }

        /// <summary>Takes the lines logged since the last call.</summary>
        public static List<string> TakeLog()
        {
            List<string> lines = log.ToList();
            log.Clear();
            return lines;
        }

        /// <summary>Builds objects with no message sent until the builder is done, as a scene is set up.</summary>
        public static void Build(Action builder)
        {
            building++;
            try { builder(); }
            finally { building--; }
            foreach (GameObject root in Roots())
                Wake(root);
        }

        /// <summary>Takes a GameObject out of the world: it is never woken or updated, and Instantiate copies it.</summary>
        public static T MakePrefab<T>(T go) where T : GameObject
        {
            roots.Remove(go);
            go.prefab = true;
            return go;
        }

        public static void LoadScene(string name)
        {
            foreach (GameObject root in Roots().Where(r => !r.dontDestroyOnLoad))
                DestroyNow(root);
            Build(Scenes[name]);
        }

        /// <summary>Runs one frame of the given length.</summary>
        public static void Frame(float deltaTime)
        {
            FrameCount++;
            Time.deltaTime = deltaTime;
            Time.now += deltaTime;
            Input.BeginFrame();
            List<MonoBehaviour> live = Behaviours().ToList();
            foreach (MonoBehaviour mb in live.Where(mb => !mb.started && IsLive(mb)))
            {
                mb.started = true;
                Call(mb, "Start");
            }
            // Only Start and Update are sent each frame here; FixedUpdate, LateUpdate and Unity's
            // other per-frame messages are never called.
            foreach (MonoBehaviour mb in live.Where(IsLive))
                Call(mb, "Update");
            foreach (Coroutine coroutine in coroutines.ToList())
                if (!coroutine.done && IsDue(coroutine))
                    Step(coroutine);
            coroutines.RemoveAll(c => c.done);
            foreach (GameObject go in pendingDestroy.ToList())
                DestroyNow(go);
            pendingDestroy.Clear();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
        }

        internal static void AskSceneLoad(string name) { sceneToLoad = name; }

        public static IEnumerable<GameObject> Roots() { return roots.Where(r => !r.destroyed).ToList(); }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Roots().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>());
        }

        private static bool IsLive(MonoBehaviour mb)
        {
            return mb.awoken && mb.enabled && !mb.gameObject.destroyed && mb.gameObject.activeInHierarchy;
        }

        private static bool IsDue(Coroutine c)
        {
            if (c.waitOn != null)
                return c.waitOn.done;
            return FrameCount >= c.readyFrame && Time.now >= c.wakeTime - 1e-6;
        }

        internal static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                LogException(e);
                return;
            }
            c.waitOn = c.routine.Current as Coroutine;
            c.readyFrame = FrameCount + 1;
            c.wakeTime = c.routine.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
        }

        /// <summary>Calls a method, public or not, found by name and parameter count up the class chain.</summary>
        public static void Call(object target, string name, params object[] args)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name, args.Length), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                methods[(type, name, args.Length)] = method;
            }
            // A Start written as a coroutine only has its iterator created here, so its body never
            // runs; Unity runs such a Start as a coroutine.
            try { method?.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        private static void LogException(Exception e)
        {
            string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
            // An exception from a message or coroutine becomes one plain log line here, with its
            // type, message and first stack frame, where Unity logs it as an error with the full
            // stack.
            Debug.Log(e.GetType().Name + ": " + e.Message + " " + at);
        }

        private static bool InWorld(GameObject go)
        {
            GameObject root = go.transform.root.gameObject;
            return building == 0 && !root.prefab && !go.destroyed;
        }

        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy || !InWorld(go))
                return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
                if (mb.enabled && !mb.enableSent && go.activeInHierarchy)
                {
                    mb.enableSent = true;
                    Call(mb, "OnEnable");
                }
            }
            foreach (Transform child in go.transform)
                Wake(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>())
            {
                if (mb.enableSent)
                    Call(mb, "OnDisable");
                mb.enableSent = false;
                foreach (Coroutine c in coroutines.Where(c => c.owner == mb))
                    c.done = true;
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
        }

        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
                return;
            if (go.activeInHierarchy)
                Deactivate(go);
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true).Where(mb => mb.awoken))
                Call(mb, "OnDestroy");
            foreach (GameObject child in go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject))
                child.destroyed = true;
            if (go.transform.parent != null)
                go.transform.parent.children.Remove(go.transform);
            roots.Remove(go);
        }

        /// <summary>
        /// Copies a hierarchy as Instantiate does: the public fields of the game's components (what
        /// Unity serialises of them), all the state of the engine's own, references into the
        /// hierarchy pointed at the copies.
        /// </summary>
        internal static GameObject Clone(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = CloneTree(source, null, map);
            foreach (KeyValuePair<object, object> pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            return copy;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            if (!source.activeSelf)
                copy.SetActive(false);
            var from = (RectTransform)source.transform;
            var to = (RectTransform)copy.transform;
            map[from] = to;
            if (parent != null)
                to.SetParent(parent, false);
            // Only local position, scale, size and pivot carry over here, while Unity's
            // Instantiate copies the whole transform, rotation and anchors included.
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            to.pivot = from.pivot;
            foreach (Component component in source.components.Skip(1))
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, to, map);
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            bool engineOwn = from.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (engineOwn || (!field.IsInitOnly && field.IsPublic))
                        field.SetValue(to, Map(field.GetValue(from), map));
        }

        private static object Map(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            if (map.TryGetValue(value, out object mapped))
                return mapped;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Map(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Map(item, map));
                return copy;
            }
            // Any other reference, such as a plain class object or a dictionary, is shared by
            // source and copy here; Unity's Instantiate gives the copy its own serialised value or
            // leaves the field to the copy's initialiser.
            return value;
        }
    }
}
