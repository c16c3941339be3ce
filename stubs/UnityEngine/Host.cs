// The host's side of the Unity engine stand-in (not a Unity API): the example program and the tests use it to run
// frames, click objects, set input and settings, and reset the scene between runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        static readonly HashSet<Object> objects = new HashSet<Object>();
        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Component> tickers = new List<Component>();
        static readonly List<Object> toDestroy = new List<Object>();
        static GameObject pendingDown, pendingUp;
        static readonly List<Touch> pendingTouches = new List<Touch>();

        /// <summary>Seconds per frame (Unity's Time.deltaTime); default 1/30 s.</summary>
        public static float FrameTime = 1f / 30f;
        public static int FrameCount { get; private set; }
        public static bool InFrame { get; private set; }
        /// <summary>Exceptions thrown by the game's scripts: Unity prints them and goes on; so does the host, unless
        /// ThrowExceptions is set (tests).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool ThrowExceptions;
        /// <summary>Every line Debug printed since the last Reset.</summary>
        public static readonly List<string> Log = new List<string>();
        public static bool Quiet;
        /// <summary>What GUI.Button answers for a label.</summary>
        public static Func<string, bool> GuiButton = _ => false;
        /// <summary>Calls the Gizmos and GUI drawing functions took (they draw nothing).</summary>
        public static int DrawCalls;
        public static readonly List<string> OpenedUrls = new List<string>();

        internal static IEnumerable<GameObject> SceneObjects => sceneObjects.ToList();
        internal static IEnumerable<Object> AllObjects => objects.ToList();

        internal static void Register(Object o) => objects.Add(o);
        internal static void Unregister(Object o) => objects.Remove(o);
        static readonly List<GameObject> loaded = new List<GameObject>();
        internal static void AddSceneObject(GameObject go)
        {
            sceneObjects.Add(go);
            if (Loading) loaded.Add(go);
        }
        internal static void RemoveSceneObject(GameObject go) => sceneObjects.Remove(go);
        internal static void AddBehaviour(MonoBehaviour mb) => behaviours.Add(mb);
        internal static void AddTicker(Component c) => tickers.Add(c);
        internal static void DeferDestroy(Object o) => toDestroy.Add(o);

        internal static Object[] TypedArray(Type type, List<Object> items)
        {
            Type element = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
            var arr = (Object[])Array.CreateInstance(element, items.Count);
            for (int i = 0; i < items.Count; i++) arr[i] = items[i];
            return arr;
        }

        public static bool Loading { get; private set; }

        /// <summary>Builds a scene as Unity loads one: the objects are created and their fields set first, then every
        /// object is awoken (Awake, OnEnable) in creation order; Start comes with the first frame.</summary>
        public static void LoadScene(Action build)
        {
            loaded.Clear();
            Loading = true;
            try { build(); }
            finally { Loading = false; }
            foreach (GameObject go in loaded.ToList())
                if (go.Suspended && (go.transform.parent == null || !go.transform.parent.gameObject.Suspended)) go.AwakeTree();
        }

        /// <summary>Runs frames: Start, mouse messages, Update, coroutines, animation/audio/particles, OnGUI.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Run(float seconds) => Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4)));

        /// <summary>Runs frames until the condition holds (true) or the time is up (false).</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = (int)Math.Ceiling(maxSeconds / FrameTime);
            for (int i = 0; i < frames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        static void Frame()
        {
            InFrame = true;
            FrameCount++;
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            try
            {
                foreach (MonoBehaviour mb in behaviours.ToList())
                {
                    if (mb.started || mb.destroyed || !mb.IsLive) continue;
                    mb.started = true;
                    Messages.Invoke(mb, "Start", null, false);
                }
                if (pendingDown) { Input.buttonDown = true; Input.buttonHeld = true; SendMouse(pendingDown, "OnMouseDown"); }
                if (pendingUp) { Input.buttonUp = true; Input.buttonHeld = false; SendMouse(pendingUp, "OnMouseUp"); }
                pendingDown = pendingUp = null;
                Input.touches.Clear();
                Input.touches.AddRange(pendingTouches);
                pendingTouches.Clear();
                // No FixedUpdate is ever sent in this frame loop. Unity calls FixedUpdate on its
                // fixed timestep before Update.
                foreach (MonoBehaviour mb in behaviours.ToList())
                    if (mb.started && !mb.destroyed && mb.IsLive) Messages.Invoke(mb, "Update", null, false);
                foreach (MonoBehaviour mb in behaviours.ToList())
                    foreach (Coroutine c in mb.coroutines.ToList())
                        if (c.lastFrame != FrameCount) c.Advance();
                foreach (MonoBehaviour mb in behaviours.ToList())
                    if (mb.started && !mb.destroyed && mb.IsLive) Messages.Invoke(mb, "LateUpdate", null, false);
                foreach (Component t in tickers.ToList())
                    if (!t.destroyed && (t is Behaviour b ? b.IsLive : t.gameObject.IsLive)) t.Tick(FrameTime);
                // OnGUI is called once per frame here. Unity calls it several times per frame,
                // once for each GUI event (layout, repaint and input).
                foreach (MonoBehaviour mb in behaviours.ToList())
                    if (mb.started && !mb.destroyed && mb.IsLive) Messages.Invoke(mb, "OnGUI", null, false);
            }
            finally
            {
                InFrame = false;
                Input.buttonDown = Input.buttonUp = false;
                Input.keysDown.Clear();
                foreach (Object o in toDestroy.ToList()) Object.DestroyImmediate(o);
                toDestroy.Clear();
                behaviours.RemoveAll(b => b.destroyed);
                tickers.RemoveAll(t => t.destroyed);
            }
        }

        static void SendMouse(GameObject go, string message)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList())
                if (c is MonoBehaviour mb && mb.IsLive) Messages.Invoke(mb, message, null, false);
        }

        /// <summary>The player presses the mouse on the object (OnMouseDown next frame).</summary>
        public static void MouseDown(GameObject go) => pendingDown = go;
        public static void MouseUp(GameObject go) => pendingUp = go;

        /// <summary>A full click on the object: mouse down, a frame, mouse up, a frame.</summary>
        public static void Click(GameObject go)
        {
            MouseDown(go);
            Step();
            MouseUp(go);
            Step();
        }

        /// <summary>A click on a UI button: its onClick listeners run, then a frame.</summary>
        public static void Click(UI.Button button)
        {
            if (button.interactable && button.IsLive) button.onClick.Invoke();
            Step();
        }

        /// <summary>A touch for the next frame (Input.touches); touches last one frame.</summary>
        public static void Touch(Vector2 screenPosition, TouchPhase phase) =>
            pendingTouches.Add(new Touch { fingerId = pendingTouches.Count, position = screenPosition, phase = phase });

        /// <summary>A tap on the object as the main camera sees it: a touch begins on it, a frame, it ends (on the
        /// object, or at endPosition when given), a frame.</summary>
        public static void Tap(GameObject go, Vector2? endPosition = null)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
            Touch(p, TouchPhase.Began);
            Step();
            Touch(endPosition ?? (Vector2)p, TouchPhase.Ended);
            Step();
        }

        public static void SetKey(string key, bool down)
        {
            if (down) { if (Input.keys.Add(key)) Input.keysDown.Add(key); } else Input.keys.Remove(key);
        }

        public static Vector3 MousePosition { get => Input.mousePosition; set => Input.mousePosition = value; }
        public static DeviceOrientation DeviceOrientation { get => Input.deviceOrientation; set => Input.deviceOrientation = value; }
        public static int ScreenWidth { get => Screen.width; set => Screen.width = value; }
        public static int ScreenHeight { get => Screen.height; set => Screen.height = value; }
        public static string DeviceModel { get => SystemInfo.deviceModel; set => SystemInfo.deviceModel = value; }
        public static bool IsEditor { get => Application.isEditor; set => Application.isEditor = value; }

        /// <summary>Folder of PlayerPrefs and the cache (Application.persistentDataPath). Defaults to
        /// $UNITY_PERSISTENT_DATA_PATH, else a folder in the temp directory.</summary>
        public static string PersistentDataPath
        {
            get => Application.persistentDataPath;
            set { PlayerPrefs.Flush(); Application.persistentDataPath = value; PlayerPrefs.Unload(); }
        }

        /// <summary>Folders searched by Resources.Load; default: the Resources folder beside the program.</summary>
        public static readonly List<string> ResourceFolders = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };

        /// <summary>Seeds UnityEngine.Random.</summary>
        public static void Seed(int seed) => Random.Seed(seed);

        /// <summary>An audio clip of the given length (placeholder sound).</summary>
        public static AudioClip AudioClip(string name, float length) => new AudioClip { name = name, clipLength = length };

        /// <summary>An animation clip of the given length (placeholder animation).</summary>
        public static AnimationClip AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Once) =>
            new AnimationClip { name = name, explicitLength = length, wrapMode = wrapMode, legacy = true };

        public static float ShaderGlobal(string name) => Shader.globals.TryGetValue(name, out float v) ? v : 0f;

        /// <summary>Destroys the scene, saves PlayerPrefs, starts time again at zero and seeds UnityEngine.Random with 0,
        /// so that a run is the same whatever ran before it.</summary>
        public static void Reset()
        {
            foreach (GameObject go in sceneObjects.ToList())
                if (go.transform.parent == null) Object.DestroyImmediate(go);
            sceneObjects.Clear();
            behaviours.Clear();
            tickers.Clear();
            toDestroy.Clear();
            pendingDown = pendingUp = null;
            pendingTouches.Clear();
            PlayerPrefs.Flush();
            Time.time = 0;
            Time.deltaTime = 0;
            FrameCount = 0;
            Errors.Clear();
            Log.Clear();
            DrawCalls = 0;
            OpenedUrls.Clear();
            Input.Reset();
            Shader.globals.Clear();
            GuiButton = _ => false;
            Random.Seed(0);
        }

        internal static void Print(string line)
        {
            Log.Add(line);
            if (!Quiet) Console.WriteLine(line);
        }

        internal static object Guard(Func<object> call, Object context, string what, Action onFail = null)
        {
            try { return call(); }
            catch (Exception e)
            {
                Exception inner = e is System.Reflection.TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
                Errors.Add(inner);
                Print("[Exception] " + inner.GetType().Name + ": " + inner.Message + " (in " + context?.GetType().Name + "." + what + ")");
                if (!Quiet) Console.WriteLine(inner.StackTrace);
                onFail?.Invoke();
                if (ThrowExceptions) ExceptionDispatchInfo.Capture(inner).Throw();
                return null;
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, System.Collections.IEnumerator routine, string methodName)
        {
            var c = new Coroutine(owner, routine, methodName);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            owner.coroutines.Add(c);
            c.Advance();
            return c;
        }
    }
}
