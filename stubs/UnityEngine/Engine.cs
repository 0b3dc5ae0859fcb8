// Stand-in of the Unity engine: the player loop (scenes, life cycle, coroutines, frames) and EngineHost, the host's side of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class SceneData
        {
            public string name;
            public int buildIndex = -1;
            public bool loaded;
        }

        internal static int frame, building;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static readonly SceneData prefabs = new SceneData { name = "Prefabs" };
        internal static SceneData dontDestroy, active, target;
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Action> loadQueue = new List<Action>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Action> later = new List<Action>();
        internal static readonly Dictionary<string, (int index, Action build)> registered = new Dictionary<string, (int, Action)>();
        internal static readonly Dictionary<string, GameObject> resources = new Dictionary<string, GameObject>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysNext = new HashSet<KeyCode>();
        internal static string prefsFile;
        internal static event Action Resetting, FrameEnding;
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        static Engine() { Reset(); }

        internal static void Reset()
        {
            foreach (GameObject g in objects.Where(g => g.scene != prefabs))
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            objects.RemoveAll(g => g.scene != prefabs);
            scenes.Clear();
            dontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            scenes.Add(dontDestroy);
            active = target = null;
            destroyQueue.Clear(); loadQueue.Clear(); coroutines.Clear(); later.Clear(); keysDown.Clear(); keysNext.Clear();
            frame = 0;
            Time.time = 0;
            Input.acceleration = Vector3.zero;
            Resetting?.Invoke();
        }

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            return methods[(type, name, argc)] = m;
        }

        /// <summary>Calls a message method by name, logging an exception as the engine does.</summary>
        internal static bool Send(Component c, string name, params object[] args)
        {
            // Methods are matched by name and exact argument count. A message method declared
            // without its parameter is therefore not called in this stub when the message carries
            // an argument, whereas Unity lets such methods omit it, as OnCollisionEnter may omit
            // its Collision.
            MethodInfo m = FindMethod(c.GetType(), name, args.Length);
            if (m == null) return false;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            return true;
        }

        internal static void LogException(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
        }

        internal static void SendToObject(GameObject g, string name, params object[] args)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Send(b, name, args);
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken)
            {
                b.awoken = true;
                // Only Awake is sent here. This stub never sends OnEnable after Awake, nor
                // OnDisable when an object is deactivated, both of which Unity does.
                Send(b, "Awake");
            }
        }

        private static void AwakeTree(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (Component c in g.components.ToList()) Awake(c);
            foreach (Transform t in g.transform.children.ToList()) AwakeTree(t.gameObject);
        }

        internal static void ActivationChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (!was && now && building == 0 && g.Live) AwakeTree(g);
            if (was && !now)
                foreach (Coroutine c in coroutines) if (!Alive(c)) c.done = true;
        }

        private static bool Alive(Coroutine c)
        {
            return !c.done && c.owner != null && c.owner.gameObject.Live;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        private static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { LogException(e); c.done = true; return; }
            c.wait = c.routine.Current;
            c.frame = frame;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        private static List<Behaviour> Behaviours()
        {
            return objects.Where(g => g.Live).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList<Behaviour>();
        }

        private static void Phase(string name)
        {
            foreach (Behaviour b in Behaviours())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.Live) Send(b, name);
        }

        internal static void Step()
        {
            // What the host asked between frames (a tap's scene load or Destroy) is done as at the
            // end of the frame it belongs to, before this one starts.
            EndOfFrame();
            frame++;
            Time.time += Time.deltaTime;
            keysDown.UnionWith(keysNext);
            keysNext.Clear();
            List<Action> queued = later.ToList();
            later.Clear();
            foreach (Action a in queued)
            {
                try { a(); } catch (Exception e) { LogException(e); }
            }
            foreach (Behaviour b in Behaviours())
            {
                if (!b.started && b.enabled && !b.destroyed && b.gameObject.Live)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame and uses the frame's deltaTime. Unity runs
            // it on its own fixed timestep, which may mean zero or several calls in one frame.
            Phase("FixedUpdate");
            Physics.Step(Time.deltaTime);
            Phase("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!Alive(c)) { c.done = true; continue; }
                if (c.wait is WaitForEndOfFrame || c.frame >= frame) continue;
                if (c.wait is WaitForSeconds && Time.time < c.until - 0.0001f) continue;
                Advance(c);
            }
            Phase("LateUpdate");
            FrameEnding?.Invoke();
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!Alive(c)) c.done = true;
                else if (c.wait is WaitForEndOfFrame) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
            keysDown.Clear();
            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            while (destroyQueue.Count > 0 || loadQueue.Count > 0)
            {
                List<Object> q = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (Object o in q)
                {
                    if (o is GameObject g) DestroyTree(g, true);
                    else if (o is Component c && !c.destroyed)
                    {
                        c.destroyed = true;
                        c.gameObject.components.Remove(c);
                    }
                }
                List<Action> loads = loadQueue.ToList();
                loadQueue.Clear();
                foreach (Action a in loads) a();
            }
        }

        private static void DestroyTree(GameObject g, bool detach)
        {
            if (g.destroyed) return;
            if (detach) g.transform.parent?.children.Remove(g.transform);
            foreach (Transform t in g.transform.children.ToList()) DestroyTree(t.gameObject, false);
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            objects.Remove(g);
        }

        internal static bool RequestLoad(string name, int index, bool additive)
        {
            var reg = registered.FirstOrDefault(r => name != null ? r.Key == name : r.Value.index == index);
            if (reg.Key == null)
            {
                Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            loadQueue.Add(() => Build(reg.Key, additive));
            return true;
        }

        internal static void Build(string name, bool additive)
        {
            var reg = registered[name];
            if (!additive)
            {
                foreach (GameObject g in objects.Where(g => g.scene != null && g.scene.loaded && g.scene != dontDestroy).ToList())
                    DestroyTree(g, false);
                foreach (SceneData s in scenes) s.loaded = s == dontDestroy;
                scenes.RemoveAll(s => !s.loaded);
            }
            SceneData scene = new SceneData { name = name, buildIndex = reg.index, loaded = true };
            scenes.Add(scene);
            if (!additive || active == null) active = scene;
            target = scene;
            building++;
            try { reg.build(); }
            finally { building--; target = active; }
            foreach (GameObject g in objects.Where(g => g.scene == scene && g.transform.parent == null).ToList()) AwakeTree(g);
        }

        internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(src, map);
            copy.name = src.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(c);
                        // Only fields that hold an Object, or an array with an element inside the
                        // copied tree, are pointed into the copy. Lists, other reference fields
                        // and arrays with no such element stay shared with the original, and
                        // Objects inside lists are not redirected. Unity's Instantiate copies
                        // serialized arrays and lists and redirects the references inside them.
                        if (v is Object o && map.TryGetValue(o, out Object n)) f.SetValue(c, n);
                        else if (v is Object[] a && a.Any(x => x is object && map.ContainsKey(x)))
                        {
                            Array b = (Array)a.Clone();
                            for (int i = 0; i < a.Length; i++) if (a[i] is object && map.TryGetValue(a[i], out n)) b.SetValue(n, i);
                            f.SetValue(c, b);
                        }
                    }
                }
            }
            if (building == 0 && copy.Live) AwakeTree(copy);
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name) { tag = src.tag };
            g.active = src.activeSelf;
            map[src] = g;
            foreach (Component c in src.components) map[c] = c.CloneInto(g);
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.AttachRaw(g.transform);
            }
            return g;
        }
    }

    /// <summary>
    /// The host's side of the engine stand-in (no such class in Unity): registers the scenes and
    /// named prefabs, loads the first scene, runs frames and sets the player's input.
    /// </summary>
    public static class EngineHost
    {
        public static void AddScene(string name, int buildIndex, Action build)
        {
            Engine.registered[name] = (buildIndex, build);
        }

        /// <summary>Moves an object out of every scene, as a prefab; a name makes it a Resources prefab.</summary>
        public static GameObject Prefab(GameObject root, string resourceName = null)
        {
            root.transform.parent = null;
            root.transform.SetScene(Engine.prefabs);
            if (resourceName != null) Engine.resources[resourceName] = root;
            return root;
        }

        /// <summary>Clears every scene and queue, as a fresh start of the player; prefabs stay.</summary>
        public static void Reset() { Engine.Reset(); }

        public static void Load(string scene)
        {
            if (Engine.RequestLoad(scene, -1, false)) Engine.EndOfFrame();
        }

        public static void Step() { Engine.Step(); }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / Time.deltaTime); i > 0; i--) Engine.Step();
        }

        public static void Tilt(float x, float y) { Input.acceleration = new Vector3(x, y, -1); }

        public static void PressKey(KeyCode key) { Engine.keysNext.Add(key); }

        public static void Pointer(int id, Vector2 position)
        {
            Engine.objects.Where(g => g.Live).Select(g => g.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>())
                .FirstOrDefault(m => m != null)?.Record(id, position);
        }

        /// <summary>Names the PlayerPrefs file that Save writes, and loads it when it exists.</summary>
        public static void LoadPrefs(string file)
        {
            Engine.prefsFile = file;
            PlayerPrefs.DeleteAll();
            if (!File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] f = line.Split('\t');
                if (f.Length != 3) continue;
                if (f[1] == "i") PlayerPrefs.SetInt(f[0], int.Parse(f[2]));
                else PlayerPrefs.SetString(f[0], f[2]);
            }
        }
    }
}
