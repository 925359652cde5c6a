// Stand-in for the Unity player loop, Time and Input. Engine is stand-in only: the engine's part
// (the example, a test's helper) runs frames with it, holds keys, and resets everything.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(Object target, double due)> destroyQueue = new List<(Object, double)>();
        internal static List<(int frame, Action action)> nextFrame = new List<(int, Action)>();
        internal static string sceneToLoad;
        private static double fixedAccumulator;
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Unscaled seconds each frame lasts.</summary>
        private const float frameTime = 0.02f;

        /// <summary>Runs one frame: Start, fixed steps with physics, Update, coroutines, end of frame.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.inFixedStep = false;
            // Each frame here lasts a fixed 0.02 unscaled seconds instead of Unity's measured real
            // time. With the default fixedDeltaTime of 0.02 and timeScale 1, the loop below runs
            // exactly one fixed step per frame; at timeScale 0.5 deltaTime is 0.01 and a step runs
            // every second frame.
            Time.deltaTime = frameTime * Time.timeScale;
            Time.timeD += Time.deltaTime;
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Call("FixedUpdate");
                Physics2D.Step();
                Time.inFixedStep = false;
                RunStarts();
            }
            Call("Update");
            ResumeCoroutines(false);
            foreach (var later in nextFrame.ToArray())
            {
                if (later.frame < Time.frameCount)
                {
                    nextFrame.Remove(later);
                    later.action();
                }
            }
            ResumeCoroutines(true);
            EndOfFrame();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>Destroys every object, clears prefs, time, input and loaded assets: a fresh start for a test.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            nextFrame.Clear();
            sceneToLoad = null;
            fixedAccumulator = 0;
            Time.timeD = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            Input.held.Clear();
            Input.BeginFrame();
            Input.BeginFrame();
            PlayerPrefs.DeleteAll();
            Resources.loaded.Clear();
            AudioListener.pause = false;
            AndroidJavaObject.answerPaid = false;
            SceneManagement.SceneManager.activeName = "Boot";
        }

        private static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return objects.ToArray().SelectMany(go => go.components.ToArray()).OfType<MonoBehaviour>();
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.live && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    Invoke(mb, "Start");
                }
            }
        }

        private static void Call(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.live && mb.started && !mb.destroyed)
                {
                    Invoke(mb, message);
                }
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                }
                if (!co.done && co.Ready(endOfFrame))
                {
                    co.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void EndOfFrame()
        {
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.due <= Time.timeD + 1e-6)
                {
                    destroyQueue.Remove(entry);
                    if (entry.target != null)
                    {
                        DestroyNow(entry.target);
                    }
                }
            }
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                foreach (GameObject go in objects.ToArray())
                {
                    if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed)
                    {
                        DestroyNow(go);
                    }
                }
                SceneManagement.SceneManager.Loaded(scene);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target is GameObject go)
            {
                Deactivate(go, false);
                foreach (Transform child in go.transform)
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (target is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (target is Component c)
            {
                if (c is MonoBehaviour mb && mb.live)
                {
                    SetLive(mb, false);
                }
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                target.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
            {
                Invoke(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        /// <summary>Awake and OnEnable for the behaviours of an object that has become active, and its children.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Wake(mb);
                }
            }
            foreach (Transform child in go.transform)
            {
                Activate(child.gameObject);
            }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Invoke(mb, "Awake");
            }
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                SetLive(mb, true);
            }
        }

        internal static void Deactivate(GameObject go, bool children)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.live)
                {
                    SetLive(mb, false);
                }
            }
            if (children)
            {
                foreach (Transform child in go.transform)
                {
                    if (child.gameObject.activeSelf)
                    {
                        Deactivate(child.gameObject, true);
                    }
                }
            }
        }

        internal static void SetLive(MonoBehaviour mb, bool live)
        {
            mb.live = live;
            Invoke(mb, live ? "OnEnable" : "OnDisable");
        }

        internal static void Invoke(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(mb, null);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // Update and Awake included; Unity does this for Start but reports an error for an
                // Update written as a coroutine.
                if (result is System.Collections.IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>The nearest method of that name, public or private, taking at most one argument.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            }
            methods[(type, name)] = found;
            return found;
        }
    }

    public static class Time
    {
        internal static double timeD;
        internal static bool inFixedStep;
        private static float frameDelta;

        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        /// <summary>
        /// Here frameCount is a public writable field, while Unity's Time.frameCount is a read-only
        /// property.
        /// </summary>
        public static int frameCount;

        public static float time
        {
            get { return (float)timeD; }
        }

        /// <summary>Scaled seconds of this frame; inside FixedUpdate, the fixed step.</summary>
        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta; }
            internal set { frameDelta = value; }
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Values start at zero with Space; in Unity KeyCode.None is zero and Space is 32, so a key
        /// cast to or from int differs from Unity's.
        /// </summary>
        Space,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow,
        Z,
    }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        private static HashSet<KeyCode> heldThisFrame = new HashSet<KeyCode>();

        /// <summary>Stand-in only: the engine's part holds or releases a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        internal static void BeginFrame()
        {
            heldLastFrame = heldThisFrame;
            heldThisFrame = new HashSet<KeyCode>(held);
        }

        public static bool GetKey(KeyCode key)
        {
            return heldThisFrame.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return heldThisFrame.Contains(key) && !heldLastFrame.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !heldThisFrame.Contains(key) && heldLastFrame.Contains(key);
        }
    }
}
