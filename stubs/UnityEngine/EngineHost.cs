// The host program's control of the engine stand-in (not a Unity class): frames, keys, scenes, reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed class Invocation
        {
            internal readonly MonoBehaviour m_pobjOwner;
            internal readonly string m_strMethod;
            internal readonly float m_fRepeat;
            internal float m_fTime;

            internal Invocation(MonoBehaviour owner, string method, float time, float repeat)
            {
                m_pobjOwner = owner;
                m_strMethod = method;
                m_fTime = time;
                m_fRepeat = repeat;
            }
        }

        internal static readonly List<GameObject> s_listObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_listBehaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_listCoroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_listInvokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, float>> s_listDestroys = new List<KeyValuePair<Object, float>>();
        internal static readonly Dictionary<string, Object> s_dictAssets = new Dictionary<string, Object>();
        internal static string s_strPendingLevel;
        internal static string s_strLevel = string.Empty;
        private static bool s_bSceneBuilt;
        private static readonly HashSet<KeyCode> s_setPressed = new HashSet<KeyCode>();
        private static readonly Dictionary<string, Type> s_dictTypes = new Dictionary<string, Type>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> s_dictMethods = new Dictionary<(Type, string), MethodInfo[]>();
        private static readonly Stopwatch s_pobjClock = Stopwatch.StartNew();
        private static double s_dLastFrame;

        public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static bool QuitRequested { get; internal set; }

        internal static float RealTime
        {
            get { return (float)s_pobjClock.Elapsed.TotalSeconds; }
        }

        // One frame: scene change, pending Starts, Update, invokes, coroutines, LateUpdate, end of frame, destroys.
        public static void Frame()
        {
            double now = s_pobjClock.Elapsed.TotalSeconds;
            Time.s_fDeltaTime = (float)Math.Min(now - s_dLastFrame, 1.0 / 3.0) * Time.timeScale;
            s_dLastFrame = now;
            Time.s_fTime += Time.s_fDeltaTime;
            Time.s_n32FrameCount++;
            Input.s_setDown = new HashSet<KeyCode>(s_setPressed);
            s_setPressed.Clear();
            if (s_strPendingLevel != null)
            {
                LoadPendingLevel();
            }
            MonoBehaviour[] behaviours = s_listBehaviours.ToArray();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.m_bLive && !mb.m_bStarted)
                {
                    mb.m_bStarted = true;
                    Send(mb, "Start");
                }
            }
            // This frame loop sends no FixedUpdate or OnGUI, unlike Unity, which calls FixedUpdate
            // at its fixed time step and OnGUI for GUI events.
            SendAll(behaviours, "Update");
            RunInvokes();
            RunCoroutines(false);
            SendAll(behaviours, "LateUpdate");
            RunCoroutines(true);
            List<KeyValuePair<Object, float>> due = s_listDestroys.FindAll(d => d.Value <= Time.time);
            s_listDestroys.RemoveAll(d => d.Value <= Time.time);
            foreach (KeyValuePair<Object, float> d in due)
            {
                DestroyNow(d.Key);
            }
        }

        // Frames for that long at about 60 a second (stops early when the game quits).
        public static void Run(float seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            int n32Frames = 0;
            do
            {
                Frame();
                n32Frames++;
                int n32Wait = (int)(n32Frames * 1000 / 60 - clock.ElapsedMilliseconds);
                if (n32Wait > 0)
                {
                    Thread.Sleep(n32Wait);
                }
            }
            // At least the frames of that time at 60 a second, however slow the machine.
            while ((clock.Elapsed.TotalSeconds < seconds || n32Frames < seconds * 60) && !QuitRequested);
        }

        // The key is down during the next frame only.
        public static void PressKey(KeyCode key)
        {
            s_setPressed.Add(key);
        }

        // Destroys every object (again if OnDestroy made new ones) and clears the engine's state, for another game in
        // the same process.
        public static void Reset()
        {
            for (int i = 0; i < 3 && s_listObjects.Count > 0; i++)
            {
                foreach (GameObject go in s_listObjects.ToArray())
                {
                    if (go.transform.parent is null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            s_listObjects.Clear();
            s_listBehaviours.Clear();
            s_listCoroutines.Clear();
            s_listInvokes.Clear();
            s_listDestroys.Clear();
            s_dictAssets.Clear();
            s_setPressed.Clear();
            Input.s_setDown.Clear();
            Prefabs.Clear();
            s_strPendingLevel = null;
            s_strLevel = string.Empty;
            s_bSceneBuilt = false;
            QuitRequested = false;
            Time.s_fTime = 0f;
            Time.s_fDeltaTime = 0f;
            Time.s_n32FrameCount = 0;
            Time.timeScale = 1f;
            s_dLastFrame = s_pobjClock.Elapsed.TotalSeconds;
        }

        // A class of the game (or of the engine) by name, from the loaded assemblies.
        public static Type FindType(string name)
        {
            if (s_dictTypes.TryGetValue(name, out Type type))
            {
                return type;
            }
            if (s_dictTypes.Count == 0)
            {
                try
                {
                    Assembly.Load("Assembly-CSharp");
                }
                catch (Exception)
                {
                }
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(name, false);
                if (!(type is null))
                {
                    break;
                }
            }
            s_dictTypes[name] = type;
            return type;
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.m_listComponents.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Refresh(mb);
                }
            }
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                RefreshTree(t.GetChild(i).gameObject);
            }
        }

        // Brings a script in line with its object: Awake once it is active in the scene, OnEnable/OnDisable as it
        // goes live or not; an inactive object's coroutines stop.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.m_bDestroyed || mb.m_bDying)
            {
                return;
            }
            GameObject go = mb.m_pobjGameObject;
            if (!go.IsAsset && go.activeInHierarchy && !mb.m_bAwoken)
            {
                mb.m_bAwoken = true;
                Send(mb, "Awake");
            }
            bool bActive = !mb.m_bDestroyed && mb.m_bAwoken && !go.IsAsset && go.activeInHierarchy;
            if (!bActive)
            {
                mb.StopAllCoroutines();
            }
            bool bLive = bActive && mb.enabled;
            if (bLive != mb.m_bLive)
            {
                mb.m_bLive = bLive;
                Send(mb, bLive ? "OnEnable" : "OnDisable");
            }
        }

        // The method a message reaches: declared on the script's class or a base (private ones too), taking no
        // argument or one that the value fits.
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            if (!s_dictMethods.TryGetValue((type, name), out MethodInfo[] methods))
            {
                List<MethodInfo> found = new List<MethodInfo>();
                for (Type t = type; !(t is null) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        {
                            found.Add(m);
                        }
                    }
                }
                methods = found.ToArray();
                s_dictMethods[(type, name)] = methods;
            }
            MethodInfo none = null;
            MethodInfo one = null;
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] parameters = m.GetParameters();
                if (parameters.Length == 0)
                {
                    none = none ?? m;
                }
                else if (value == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value))
                {
                    one = one ?? m;
                }
            }
            return value == null ? none ?? one : one ?? none;
        }

        // Calls a script's method as the engine does: an exception is logged, a returned IEnumerator runs as a coroutine.
        internal static void Call(MonoBehaviour mb, MethodInfo method, object value)
        {
            try
            {
                object result = method.Invoke(mb, method.GetParameters().Length == 0 ? null : new object[] { value });
                if (result is IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        private static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo method = FindMethod(mb.GetType(), message, null);
            if (!(method is null) && method.GetParameters().Length == 0)
            {
                Call(mb, method, null);
            }
        }

        private static void SendAll(MonoBehaviour[] behaviours, string message)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.m_bLive && mb.m_bStarted && !mb.m_bDestroyed)
                {
                    Send(mb, message);
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (Invocation invocation in s_listInvokes.ToArray())
            {
                if (invocation.m_fTime > Time.time || !s_listInvokes.Contains(invocation))
                {
                    continue;
                }
                MonoBehaviour mb = invocation.m_pobjOwner;
                if (invocation.m_fRepeat > 0f && !mb.m_bDestroyed)
                {
                    invocation.m_fTime += invocation.m_fRepeat;
                }
                else
                {
                    s_listInvokes.Remove(invocation);
                }
                if (mb.m_bDestroyed)
                {
                    continue;
                }
                MethodInfo method = FindMethod(mb.GetType(), invocation.m_strMethod, null);
                if (method is null)
                {
                    Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + invocation.m_strMethod + " couldn't be called.");
                }
                else
                {
                    Call(mb, method, null);
                }
            }
        }

        private static void RunCoroutines(bool bEndOfFrame)
        {
            foreach (Coroutine c in s_listCoroutines.ToArray())
            {
                if (!c.m_bDone && c.Ready(bEndOfFrame))
                {
                    c.Step();
                }
            }
            s_listCoroutines.RemoveAll(c => c.m_bDone);
        }

        // Unity's destruction: OnDisable, then OnDestroy, to the scripts of the whole hierarchy; then it is gone.
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj) || obj.m_bDying)
            {
                return;
            }
            obj.m_bDying = true;
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
                obj.m_bDying = false;
                return;
            }
            List<Component> components = new List<Component>();
            List<GameObject> objects = new List<GameObject>();
            if (obj is GameObject go)
            {
                Collect(go, objects, components);
            }
            else if (obj is Component c)
            {
                components.Add(c);
            }
            foreach (Component c in components)
            {
                c.m_bDying = true;
                if (c is MonoBehaviour mb && mb.m_bLive)
                {
                    mb.m_bLive = false;
                    Send(mb, "OnDisable");
                }
            }
            foreach (Component c in components)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.m_bAwoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
            }
            if (obj is GameObject root)
            {
                root.transform.parent = null;
            }
            else
            {
                ((Component)obj).m_pobjGameObject.m_listComponents.Remove((Component)obj);
            }
            foreach (Component c in components)
            {
                c.m_bDestroyed = true;
            }
            foreach (GameObject o in objects)
            {
                o.m_bDestroyed = true;
            }
            obj.m_bDestroyed = true;
            s_listObjects.RemoveAll(o => o.m_bDestroyed);
            s_listBehaviours.RemoveAll(b => b.m_bDestroyed);
        }

        private static void Collect(GameObject go, List<GameObject> objects, List<Component> components)
        {
            objects.Add(go);
            go.m_bDying = true;
            components.AddRange(go.m_listComponents);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Collect(go.transform.GetChild(i).gameObject, objects, components);
            }
        }

        // Ends the scene (objects not kept by DontDestroyOnLoad go) and builds the next one from prefabs.txt: a UIRoot
        // holding the 2D camera of the background (layer 25) and a UICamera holding the scene's root layer, and the
        // render-to-texture root (tag RTT) with its UICamera of layer RTTUI; the first scene also gets the GameClient.
        private static void LoadPendingLevel()
        {
            string name = s_strPendingLevel;
            s_strPendingLevel = null;
            foreach (GameObject go in s_listObjects.ToArray())
            {
                if (!go.m_bDestroyed && go.transform.parent is null && !go.m_bAsset && !go.m_bKeep)
                {
                    DestroyNow(go);
                }
            }
            // This method sends no OnLevelWasLoaded message, unlike Unity, which sends it with the
            // new level's index to the scripts after a level loads.
            s_strLevel = name;
            Type client = FindType("GameClient");
            if (!s_bSceneBuilt && !(client is null) && Object.FindObjectOfType(client) == null)
            {
                GameObject go = new GameObject("GameClient");
                go.m_bPlaceholder = true;
                go.m_bScripted = true;
                go.AddComponent(client);
            }
            s_bSceneBuilt = true;
            GameObject root = new GameObject("UI Root");
            root.m_bAsset = true;
            AddByName(root, "UIRoot");
            GameObject back = new GameObject("Camera2D");
            back.transform.parent = root.transform;
            back.AddComponent<Camera>().cullingMask = 1 << 25;
            GameObject camera = new GameObject("Camera");
            camera.transform.parent = root.transform;
            Camera cam = camera.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 1f;
            AddByName(camera, "UICamera");
            GameObject layer = Prefabs.Build("Scenes/" + name);
            layer.transform.parent = camera.transform;
            layer.m_bAsset = false;
            root.m_bAsset = false;
            RefreshTree(root);
            GameObject rtt = new GameObject("RTT");
            rtt.tag = "RTT";
            GameObject rttCamera = new GameObject("Camera");
            rttCamera.transform.parent = rtt.transform;
            Camera rttCam = rttCamera.AddComponent<Camera>();
            rttCam.cullingMask = 1 << LayerMask.NameToLayer("RTTUI");
            rttCam.targetTexture = new RenderTexture();
            AddByName(rttCamera, "UICamera");
        }

        private static void AddByName(GameObject go, string className)
        {
            Type type = FindType(className);
            if (type is null)
            {
                Debug.LogError("No class " + className + " for the scene.");
                return;
            }
            go.AddComponent(type);
        }
    }
}
