/*
 * STAND-IN ONLY: this class is not part of Unity. It plays the host engine's part for the engine
 * stand-in: it steps frames (fixed deltaTime) in Unity's order (Start, Update, coroutines,
 * LateUpdate, end-of-frame destruction and level loads), keeps the log, holds the settings the
 * engine reads (platform, persistent data folder, network reachability, the server that http(s)
 * requests are sent to) and lets the start program and the tests press keys, change focus and
 * register assets that a Unity project would hold. Nothing in the game calls it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Seconds per frame.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Every line written through Debug, in order.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Errors and exceptions logged by scripts (Unity logs them and goes on).</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Whether Debug output is also written to standard output.</summary>
        public static bool EchoLog = true;

        /// <summary>URLs handed to Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Calls made through the Android bridge, as "class.method(args)".</summary>
        public static readonly List<string> AndroidCalls = new List<string>();

        /// <summary>Raised when a level load completes, with the level name and whether it was additive.</summary>
        public static event Action<string, bool> LevelLoaded;

        // ---- settings (environment variables, overridable by the host) ----
        public static RuntimePlatform Platform;
        public static string PersistentDataPath;
        public static NetworkReachability InternetReachability;
        /// <summary>host:port that every http(s) request of WWW is sent to.</summary>
        public static string Server;
        public static bool DebugBuild;
        public static DeviceOrientation Orientation;
        public static string ResourcesPath;

        internal static int s_Frame;
        internal static float s_Time;
        internal static bool CreatingAsset;
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<Object, float>> s_Destroy = new List<KeyValuePair<Object, float>>();
        static readonly List<AsyncOperation> s_LevelLoads = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static Host()
        {
            ApplySettings();
        }

        static void ApplySettings()
        {
            Platform = Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM") ?? "", out RuntimePlatform p) ? p : RuntimePlatform.Android;
            PersistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Environment.CurrentDirectory, "PersistentData");
            InternetReachability = Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_INTERNET_REACHABILITY") ?? "", out NetworkReachability r) ? r : NetworkReachability.ReachableViaLocalAreaNetwork;
            Server = Environment.GetEnvironmentVariable("UNITY_SERVER") ?? "127.0.0.1:8080";
            DebugBuild = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD") == "1";
            Orientation = DeviceOrientation.LandscapeLeft;
            ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        }

        /// <summary>Destroys every object and puts the engine back in its starting state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_Scene.ToArray())
                if (!go.m_Destroyed && go.transform.parent == null)
                    DestroyNow(go);
            GameObject.s_Scene.Clear();
            s_Destroy.Clear();
            s_LevelLoads.Clear();
            s_Resources.Clear();
            Resources.s_Loaded.Clear();
            s_KeysDown.Clear();
            s_PendingKeys.Clear();
            Log.Clear();
            Errors.Clear();
            OpenedUrls.Clear();
            AndroidCalls.Clear();
            LevelLoaded = null;
            s_Frame = 0;
            s_Time = 0f;
            Application.s_LoadedLevelName = string.Empty;
            RenderSettings.Reset();
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Random.seed = 0;
            ApplySettings();
        }

        // ---- what the host does ----

        /// <summary>Runs the given number of frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                Frame();
        }

        /// <summary>Runs frames until the given seconds of game time have passed.</summary>
        public static void RunFor(float seconds)
        {
            float end = s_Time + seconds;
            while (s_Time < end - 1e-5f)
                Frame();
        }

        /// <summary>Runs frames until the condition holds; false if it still doesn't after maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return true;
                Frame();
                if (i % 10 == 9)
                    System.Threading.Thread.Sleep(1);
            }
            return condition();
        }

        /// <summary>Makes Input.GetKeyDown true for the key during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            s_PendingKeys.Add(key);
        }

        /// <summary>Sends OnApplicationFocus to every active script, as the OS does.</summary>
        public static void ApplicationFocus(bool focus)
        {
            Broadcast("OnApplicationFocus", focus);
        }

        /// <summary>Sends OnApplicationPause to every active script, as the OS does.</summary>
        public static void ApplicationPause(bool pause)
        {
            Broadcast("OnApplicationPause", pause);
        }

        static void Broadcast(string message, object value)
        {
            foreach (GameObject go in GameObject.s_Scene.ToArray())
                go.Deliver(message, value);
        }

        /// <summary>Makes an asset available to Resources.Load under the path, as the project's Resources folder would.</summary>
        public static void AddResource(string path, Object asset)
        {
            s_Resources[path] = asset;
        }

        /// <summary>A GameObject that is an asset (a prefab), outside the scene: its scripts don't run until it is instantiated.</summary>
        public static GameObject CreatePrefab(string name)
        {
            CreatingAsset = true;
            try
            {
                return new GameObject(name);
            }
            finally
            {
                CreatingAsset = false;
            }
        }

        /// <summary>An animation clip of the given length, as an imported model would hold it.</summary>
        public static AnimationClip CreateClip(string name, float length)
        {
            return new AnimationClip { name = name, m_Length = length };
        }

        /// <summary>A blank audio clip of the given length, as an imported sound would be.</summary>
        public static AudioClip CreateAudioClip(string name, float length)
        {
            return AudioClip.Create(name, (int)(length * 1000f), 1, 1000, false, false);
        }

        /// <summary>Every live object of the scene, in creation order.</summary>
        public static GameObject[] SceneObjects()
        {
            return GameObject.s_Scene.Where(go => !go.m_Destroyed).ToArray();
        }

        // ---- frame ----

        static void Frame()
        {
            s_Frame++;
            s_Time += FrameTime;
            s_KeysDown.Clear();
            foreach (KeyCode k in s_PendingKeys)
                s_KeysDown.Add(k);
            s_PendingKeys.Clear();

            CompleteLevelLoads();
            foreach (GameObject go in GameObject.s_Scene.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    ITicking t = c as ITicking;
                    Behaviour b = c as Behaviour;
                    if (t != null && !c.m_Destroyed && (b == null || b.m_Enabled))
                        t.Tick(FrameTime);
                }
            }

            List<MonoBehaviour> scripts = ActiveScripts();
            foreach (MonoBehaviour mb in scripts)
            {
                if (!mb.m_Started && IsRunning(mb))
                {
                    mb.m_Started = true;
                    CallLifecycle(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in scripts)
                if (mb.m_Started && IsRunning(mb))
                    CallLifecycle(mb, "Update");
            foreach (MonoBehaviour mb in ActiveScripts(true))
                foreach (Coroutine c in mb.m_Coroutines.ToArray())
                    if (c.Ready() && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                        c.Advance();
            foreach (MonoBehaviour mb in scripts)
                if (mb.m_Started && IsRunning(mb))
                    CallLifecycle(mb, "LateUpdate");

            ProcessDestroyQueue();
            LoadPendingLevels();
        }

        static bool IsRunning(Behaviour b)
        {
            return !b.m_Destroyed && b.m_Enabled && b.m_Awoken && b.gameObject.activeInHierarchy;
        }

        static List<MonoBehaviour> ActiveScripts(bool disabledToo = false)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.s_Scene.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_Components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.m_Awoken && (disabledToo || mb.m_Enabled))
                        list.Add(mb);
                }
            }
            return list;
        }

        // ---- lifecycle ----

        internal static void CallLifecycle(MonoBehaviour mb, string name)
        {
            MethodInfo m = Messages.Lifecycle(mb.GetType(), name);
            if (m == null)
                return;
            object result = Invoke(mb, m, null);
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
                Coroutine.Start(mb, routine, null);
        }

        /// <summary>Calls a script method; like Unity, an exception is logged and the frame goes on.</summary>
        internal static object Invoke(Component target, MethodInfo method, object value)
        {
            object[] args = null;
            ParameterInfo[] ps = method.GetParameters();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void ComponentAdded(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null)
                return;
            Awaken(b);
            if (b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy && !b.m_EnableCalled)
            {
                b.m_EnableCalled = true;
                CallScript(b, "OnEnable");
            }
        }

        static void Awaken(Behaviour b)
        {
            if (b.m_Awoken)
                return;
            b.m_Awoken = true;
            CallScript(b, "Awake");
        }

        static void CallScript(Behaviour b, string name)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null)
                CallLifecycle(mb, name);
            else if (name == "OnEnable")
                b.EngineOnEnable();
        }

        internal static void HierarchyActivationChanged(GameObject go, bool active)
        {
            List<GameObject> affected = new List<GameObject>();
            Collect(go, affected);
            if (active)
            {
                foreach (GameObject o in affected)
                {
                    o.m_WasActive = true;
                    foreach (Component c in o.m_Components.ToArray())
                    {
                        Behaviour b = c as Behaviour;
                        if (b == null || b.m_Destroyed || !o.activeInHierarchy)
                            continue;
                        Awaken(b);
                        if (b.m_Enabled && !b.m_EnableCalled && o.activeInHierarchy)
                        {
                            b.m_EnableCalled = true;
                            CallScript(b, "OnEnable");
                        }
                    }
                }
            }
            else
            {
                foreach (GameObject o in affected)
                {
                    foreach (Component c in o.m_Components.ToArray())
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null)
                            Disable(b);
                    }
                }
            }
        }

        /// <summary>A script leaving the running scene: its coroutines stop, then OnDisable if it was enabled.</summary>
        static void Disable(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null)
                mb.StopAllCoroutines();
            if (b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                CallScript(b, "OnDisable");
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf)
                    Collect(child.gameObject, into);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Enabled && !b.m_EnableCalled)
            {
                b.m_EnableCalled = true;
                CallScript(b, "OnEnable");
            }
            else if (!b.m_Enabled && b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                CallScript(b, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float when)
        {
            s_Destroy.Add(new KeyValuePair<Object, float>(obj, when));
        }

        static void ProcessDestroyQueue()
        {
            foreach (KeyValuePair<Object, float> entry in s_Destroy.ToArray())
            {
                if (entry.Value > s_Time + 1e-5f)
                    continue;
                s_Destroy.Remove(entry);
                if (!entry.Key.m_Destroyed)
                    DestroyNow(entry.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.m_Children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.m_Components.ToArray())
                    DestroyComponent(c);
                go.m_Destroyed = true;
                go.transform.SetParentRaw(null);
                GameObject.s_Scene.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                DestroyComponent(comp);
                comp.gameObject.m_Components.Remove(comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
                return;
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                Disable(b);
                if (b.m_Awoken)
                    CallScript(b, "OnDestroy");
            }
            c.m_Destroyed = true;
        }



        internal static AsyncOperation RequestLevel(string name, bool additive, bool async)
        {
            AsyncOperation op = new AsyncOperation();
            op.m_Level = name;
            op.m_Additive = additive;
            // An async load finishes at the start of the next stepped frame, before any Update, so
            // isDone turns true after exactly one frame; Unity takes as many frames as the load
            // needs. A plain LoadLevel gets -1 and finishes at the end of the current frame.
            op.m_ReadyFrame = async ? s_Frame + 1 : -1;
            s_LevelLoads.Add(op);
            return op;
        }

        internal static bool IsLoadingLevel
        {
            get { return s_LevelLoads.Count > 0; }
        }

        static void CompleteLevelLoads()
        {
            foreach (AsyncOperation op in s_LevelLoads.ToArray())
                if (op.m_ReadyFrame >= 0 && op.m_ReadyFrame <= s_Frame)
                    FinishLevel(op);
        }

        static void LoadPendingLevels()
        {
            foreach (AsyncOperation op in s_LevelLoads.ToArray())
                if (op.m_ReadyFrame < 0)
                    FinishLevel(op);
        }

        static void FinishLevel(AsyncOperation op)
        {
            s_LevelLoads.Remove(op);
            if (!op.m_Additive)
            {
                foreach (GameObject go in GameObject.s_Scene.ToArray())
                    if (!go.m_Destroyed && go.transform.parent == null && !go.m_KeepOnLoad)
                        DestroyNow(go);
                s_Destroy.RemoveAll(e => e.Key.m_Destroyed);
                Application.s_LoadedLevelName = op.m_Level;
            }
            Debug.Log("Level loaded: " + op.m_Level + (op.m_Additive ? " (additive)" : string.Empty));
            op.m_Done = true;
            if (LevelLoaded != null)
                LevelLoaded(op.m_Level, op.m_Additive);
        }

        // ---- log ----

        internal static void Write(string line, bool error)
        {
            Log.Add(line);
            if (error)
                Errors.Add(line);
            if (EchoLog)
                Console.WriteLine(line);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>A running coroutine: nested IEnumerators are run in place, each yield waits as Unity's does.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        float m_WaitUntil;
        int m_YieldFrame;
        internal bool m_Done;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_MethodName = methodName;
            if (routine == null)
            {
                c.m_Done = true;
                return c;
            }
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal bool Runs(IEnumerator routine)
        {
            return m_Stack.Contains(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
            m_Owner.m_Coroutines.Remove(this);
        }

        internal bool Ready()
        {
            if (m_Done || m_YieldFrame >= Host.s_Frame)
                return false;
            object w = m_Wait;
            if (w is WaitForSeconds)
                return Host.s_Time >= m_WaitUntil - 1e-5f;
            if (w is AsyncOperation)
                return ((AsyncOperation)w).isDone;
            if (w is WWW)
                return ((WWW)w).isDone;
            if (w is Coroutine)
                return ((Coroutine)w).m_Done;
            return true;
        }

        internal void Advance()
        {
            while (!m_Done && m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (m_Done)
                    return;
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = y;
                m_YieldFrame = Host.s_Frame;
                if (y is WaitForSeconds)
                    m_WaitUntil = Host.s_Time + ((WaitForSeconds)y).m_Seconds;
                return;
            }
            if (!m_Done)
                Stop();
        }
    }
}
