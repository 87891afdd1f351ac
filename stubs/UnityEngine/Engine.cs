// Stand-in for the Unity engine's host side: the scene, the lifecycle (Awake, OnEnable, Start,
// Update, FixedUpdate, coroutines, OnDisable, OnDestroy), SendMessage, Instantiate and Destroy,
// and the engine's static services (Time, Input, Screen, Application, Debug, Resources).
// EngineHost is what the start program (stubs/Player) drives one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static List<GameObject> objects = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Object> destroyQueue = new List<Object>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        // While the host builds its scene, Awake waits until Awaken, so the inspector values are set first.
        public static bool loading;
        public static bool quit;
        public static int frameCount;
        public static float frameStep = 0.02f;
        static float fixedTime;
        // Every exception a script threw (Unity logs them and goes on).
        public static List<Exception> exceptions = new List<Exception>();
        public static Action<string> output = Console.WriteLine;
        // Messages from outside the engine (the device), delivered at the start of the next frame.
        internal static List<Action> messages = new List<Action>();
        public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        // A new scene: the objects of the last one are gone (destroyed, as at a scene load).
        public static void Reset()
        {
            // Scripts of the old scene get no OnDisable or OnDestroy; they are only marked
            // destroyed, whereas Unity calls both when a scene load destroys its objects.
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects.Clear(); prefabs.Clear(); messages.Clear(); behaviours.Clear(); destroyQueue.Clear(); exceptions.Clear();
            loading = true; quit = false; frameCount = 0; fixedTime = 0;
            Time.time = 0; Time.deltaTime = 0; Time.timeScale = 1;
            Input.Clear(); Input.mousePosition = Vector3.zero;
            Resources.registered.Clear(); Animator.all.Clear(); Shader.globals.Clear(); RenderTexture.temporaries.Clear(); Physics.touching.Clear();
        }

        public static void Print(string line) { output(line); }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> Objects() { for (int i = 0; i < objects.Count; i++) yield return objects[i]; }
        static List<GameObject> prefabs = new List<GameObject>();
        // The host's side: an object that leaves the scene to be a prefab (an asset to instantiate).
        public static void Prefab(GameObject root)
        {
            prefabs.Add(root);
            foreach (GameObject g in Tree(root)) { g.inScene = false; objects.Remove(g); }
        }
        internal static IEnumerable<GameObject> Assets()
        {
            foreach (GameObject p in prefabs) foreach (GameObject g in Tree(p)) yield return g;
        }
        internal static List<GameObject> Tree(GameObject root)
        {
            List<GameObject> list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++) foreach (Transform t in list[i].transform.children) list.Add(t.gameObject);
            return list;
        }

        internal static void Added(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb == null) return;
            behaviours.Add(mb);
            if (!loading && c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable");
        }

        // A component's object has become active: scripts wake, systems that play on awake start.
        static void Activated(Component c)
        {
            if (c is MonoBehaviour) Wake((MonoBehaviour)c);
            else if (c is ParticleSystem && ((ParticleSystem)c).playOnAwake) ((ParticleSystem)c).Play();
        }

        // Ends the scene's loading: Awake and OnEnable for every active script, in creation order,
        // and play on awake.
        public static void Awaken()
        {
            loading = false;
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) Activated(c);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (loading || !go.inScene) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.destroyed) { if (active && !c.destroyed) Activated(c); continue; }
                if (active) { if (!mb.awoken) Wake(mb); else if (mb.enabled) Call(mb, "OnEnable"); }
                else if (mb.awoken)
                {
                    if (mb.enabled) Call(mb, "OnDisable");
                    mb.coroutines.Clear();
                }
            }
            foreach (Transform t in go.transform.children.ToArray()) if (t.gameObject.activeSelf) ActiveChanged(t.gameObject, active);
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + ":" + name + ":" + parameters;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && m.GetParameters().Length == parameters) { found = m; break; }
            methods[key] = found;
            return found;
        }

        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return null;
        }

        internal static void Report(Exception e)
        {
            exceptions.Add(e);
            output(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        public static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            if (m != null) Invoke(mb, m, args.Length == 0 ? null : args);
        }

        internal static void SendMessage(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), name, 1);
                if (m != null) { received = true; Invoke(mb, m, new[] { Convert(value, m.GetParameters()[0].ParameterType) }); continue; }
                m = FindMethod(mb.GetType(), name, 0);
                if (m != null) { received = true; Invoke(mb, m, null); }
            }
            if (!received) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        static object Convert(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(src, null, map);
            foreach (Object o in map.Values) Remap(o, map);
            copy.name = src.name + "(Clone)";
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            if (!loading && copy.activeInHierarchy)
                foreach (GameObject g in Tree(copy))
                    if (g.activeInHierarchy)
                        foreach (Component c in g.components.ToArray()) Activated(c);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            g.activeSelfFlag = src.activeSelfFlag;
            g.layer = src.layer;
            g.tag = src.tag;
            map[src] = g;
            map[src.transform] = g.transform;
            if ((object)parent != null) { g.transform.parentT = parent; parent.children.Add(g.transform); }
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            if (src.transform is RectTransform) ((RectTransform)g.transform).sizeDelta = ((RectTransform)src.transform).sizeDelta;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)c.ShallowCopy();
                copy.go = g;
                copy.Cloned();
                g.components.Add(copy);
                if (copy is MonoBehaviour) behaviours.Add((MonoBehaviour)copy);
                map[c] = copy;
            }
            foreach (Transform t in src.transform.children) CloneTree(t.gameObject, g.transform, map);
            return g;
        }

        // References to objects inside the copied hierarchy point to their copies, as in Unity.
        static void Remap(Object o, Dictionary<Object, Object> map)
        {
            for (Type t = o.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    object v = f.GetValue(o);
                    Object target;
                    if (v is Object && map.TryGetValue((Object)v, out target)) f.SetValue(o, target);
                    else if (v is Object[])
                    {
                        Array a = (Array)((Array)v).Clone();
                        for (int i = 0; i < a.Length; i++)
                            if (a.GetValue(i) is Object && map.TryGetValue((Object)a.GetValue(i), out target)) a.SetValue(target, i);
                        f.SetValue(o, a);
                    }
                }
        }

        internal static void Destroy(Object o, bool now)
        {
            if (!o) return;
            if (now) DoDestroy(o); else destroyQueue.Add(o);
        }

        static void DoDestroy(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if ((object)go != null)
            {
                if (go.activeInHierarchy) ActiveChanged(go, false);
                List<GameObject> tree = Tree(go);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Call((MonoBehaviour)c, "OnDestroy");
                Transform p = go.transform.parentT;
                if ((object)p != null) p.children.Remove(go.transform);
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    objects.Remove(g);
                    foreach (Component c in g.components) { c.destroyed = true; if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c); }
                }
                return;
            }
            Component comp = o as Component;
            if ((object)comp != null)
            {
                MonoBehaviour mb = comp as MonoBehaviour;
                if ((object)mb != null && mb.awoken)
                {
                    if (mb.enabled && comp.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                comp.gameObject.components.Remove(comp);
            }
            o.destroyed = true;
        }

        internal static void Step(MonoBehaviour mb, Coroutine c)
        {
            while (true)
            {
                if (c.stack.Count == 0) { c.done = true; mb.coroutines.Remove(c); return; }
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); c.done = true; mb.coroutines.Remove(c); return; }
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                c.waitFor = y;
                c.frame = frameCount;
                c.resumeAt = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).seconds : 0;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.waitFor is WaitForSeconds) return Time.time >= c.resumeAt - 1e-5f;
            if (c.waitFor is WWW) return ((WWW)c.waitFor).isDone;
            if (c.waitFor is Coroutine) return ((Coroutine)c.waitFor).done;
            return frameCount > c.frame;
        }

        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        // One frame: the device's messages, Start, FixedUpdate and physics, OnMouseDown on the object
        // under a press, Update, animator events, coroutines, the main
        // camera's OnRenderImage, then the objects destroyed during the frame.
        public static void Frame()
        {
            frameCount++;
            foreach (Action message in messages.ToArray()) { messages.Remove(message); message(); }
            Time.deltaTime = frameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && !mb.started) { mb.started = true; Call(mb, "Start"); }
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedTime -= Time.fixedDeltaTime;
                foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && Live(mb)) Call(mb, "FixedUpdate");
                Physics.Step();
            }
            RaycastHit hit;
            if (Input.GetMouseButtonDown(0) && Camera.main && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                foreach (MonoBehaviour mb in hit.collider.gameObject.GetComponents<MonoBehaviour>()) Call(mb, "OnMouseDown");
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && Live(mb)) Call(mb, "Update");
            Animator.Tick(Time.deltaTime);
            foreach (MonoBehaviour mb in behaviours.ToArray())
                foreach (Coroutine c in mb.coroutines.ToArray())
                    if (Live(mb) && mb.coroutines.Contains(c) && Ready(c)) Step(mb, c);
            // Only the main camera's scripts get OnRenderImage, and src and dst are new
            // screen-sized textures made each frame, not the image the camera drew; Unity calls it
            // on the scripts of every rendering camera with its rendered image.
            Camera cam = Camera.main;
            if (cam)
                foreach (MonoBehaviour mb in cam.GetComponents<MonoBehaviour>())
                    if (Live(mb) && FindMethod(mb.GetType(), "OnRenderImage", 2) != null)
                    {
                        RenderTexture src = new RenderTexture(Screen.width, Screen.height, 24), dst = new RenderTexture(Screen.width, Screen.height, 24);
                        Call(mb, "OnRenderImage", src, dst);
                    }
            while (destroyQueue.Count > 0)
            {
                Object[] queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queue) DoDestroy(o);
            }
            Input.Clear();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / frameStep);
            for (int i = 0; i < frames && !quit; i++) Frame();
        }
    }

    public static class Time
    {
        /// <summary>
        /// Plain fields that Frame sets: time and deltaTime advance by frameStep times timeScale
        /// each frame, whatever real time passes, whereas Unity measures each frame's real
        /// duration.
        /// </summary>
        public static float deltaTime, time;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
    }

    /// <summary>
    /// Only these keys exist, numbered from 0 in this order, while Unity's KeyCode values follow
    /// character codes (Backspace is 8, Space is 32), so casts between KeyCode and int give other
    /// keys than in Unity.
    /// </summary>
    public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        static bool[] down = new bool[3], up = new bool[3];
        static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        /// <summary>
        /// No touches are ever reported: touches is always empty and touchCount always 0, where
        /// Unity reports the device's current touches.
        /// </summary>
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }

        // The host's side: what happens during the next frame.
        public static void Press(Vector3 position) { mousePosition = position; down[0] = true; }
        public static void Release(Vector3 position) { mousePosition = position; up[0] = true; }
        public static void KeyPress(KeyCode key) { keysDown.Add(key); }
        public static void KeyRelease(KeyCode key) { keysUp.Add(key); }
        internal static void Clear() { down = new bool[3]; up = new bool[3]; keysDown.Clear(); keysUp.Clear(); }
    }

    public enum ScreenOrientation { Portrait, LandscapeLeft, LandscapeRight, AutoRotation }
    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
    public static class Screen
    {
        /// <summary>
        /// Fixed-size fields the host may set; Unity's Screen.width and height are read-only and
        /// follow the real window or display.
        /// </summary>
        public static int width = 1024, height = 720;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight;
        public static ScreenOrientation orientation;
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    /// <summary>
    /// Only five languages, numbered from 0, unlike Unity's much longer SystemLanguage list, in
    /// which English is not the first value.
    /// </summary>
    public enum SystemLanguage { English, Italian, Polish, Russian, Unknown }
    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer on whatever machine runs it, and persistentDataPath is the system
        /// temporary folder, where Unity gives the running platform and a per-application data
        /// folder.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string persistentDataPath = Path.GetTempPath();
        /// <summary>
        /// Fixed values the host may change, not the device's real network state and language as in
        /// Unity.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        /// <summary>
        /// Only prints the URL; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.Print("Application.OpenURL " + url); }
        /// <summary>
        /// Prints and sets quit, which ends EngineHost.Run before its next frame; Unity closes the
        /// player instead.
        /// </summary>
        public static void Quit() { EngineHost.Print("Application.Quit"); EngineHost.quit = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Print(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { EngineHost.Print("ERROR " + message); }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> registered = new Dictionary<string, Object>();

        // The host's side: a prefab or asset under a path; a GameObject leaves the scene for it.
        public static void Register(string path, Object asset)
        {
            registered[path] = asset;
            if (asset is GameObject) EngineHost.Prefab((GameObject)asset);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        // A registered asset, else a file under Resources/: an image is a Sprite, a text a TextAsset.
        public static Object Load(string path, Type type)
        {
            Object asset;
            if (registered.TryGetValue(path, out asset)) return type.IsInstanceOfType(asset) ? asset : null;
            string dir = Path.Combine(EngineHost.resourcesPath, Path.GetDirectoryName(path));
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                // Only .png files as Sprite and .txt files as TextAsset are found, and each call
                // makes a new object; Unity loads any asset type in a Resources folder and returns
                // the same loaded asset on each call.
                if (file.EndsWith(".png") && type.IsAssignableFrom(typeof(Sprite))) return new Sprite { name = name };
                if (file.EndsWith(".txt") && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(File.ReadAllText(file)) { name = name };
            }
            return null;
        }

        // Every component of that type, in the scene (active or not) and in the registered prefabs.
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Component> found = new List<Component>();
            List<GameObject> all = new List<GameObject>(EngineHost.Objects());
            all.AddRange(EngineHost.Assets());
            // Only components are matched, so asking for GameObject or any non-component type
            // gives an empty array, while Unity's FindObjectsOfTypeAll also returns GameObjects
            // and other loaded assets.
            foreach (GameObject g in all) foreach (Component c in g.components) if (type.IsInstanceOfType(c)) found.Add(c);
            Array a = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
            return (Object[])a;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ImageEffectOpaque : Attribute { }
}
