// Stand-in for the part of Unity's player that runs a scene: the objects of the scene, the frame
// loop (Start, FixedUpdate with physics, Update, Invoke, tweens, destruction, scene loads), input,
// the background and quitting. A plain replacement written for this project; the start drives it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// The frames a second that the device runs.
        /// </summary>
        public static int frameRate = 60;

        public static bool inBackground { get; private set; }
        public static bool quitting { get; private set; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<KeyValuePair<float, Action>> later = new List<KeyValuePair<float, Action>>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool loading;
        internal static string pendingScene;

        static float fixedTime;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float remaining;
        }

        public static IEnumerable<GameObject> Objects => objects.ToArray();

        /// <summary>
        /// A new launch of the app: no objects, the clock at zero, saved data read again.
        /// </summary>
        public static void Launch()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            objects.Clear();
            components.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            later.Clear();
            keysDown.Clear();
            pendingScene = null;
            inBackground = quitting = false;
            fixedTime = 0;
            frameRate = 60;
            Random.InitState(System.Random.Shared.Next());
            Time.Reset();
            PlayerPrefs.Load();
            Physics2D.Reset();
            DOTween.tweens.Clear();
            DoozyUI.UIManager.Reset();
            VoxelBusters.NativePlugins.NPBinding.Reset();
            PublishingService.Instance = new PublishingService();
        }

        /// <summary>
        /// Runs frames for that much time. In the background no frame runs; only the clock goes on.
        /// </summary>
        public static void Wait(float seconds)
        {
            if (inBackground)
            {
                Time.realtimeSinceStartup += seconds;
                return;
            }
            for (int i = Mathf.RoundToInt(seconds * frameRate); i > 0 && !quitting; i--)
                Frame();
        }

        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
            Frame();
        }

        public static void SetBackground(bool background)
        {
            if (background == inBackground)
                return;
            inBackground = background;
            // Unity also sends OnApplicationFocus when a phone app goes to or leaves the
            // background; this stub sends only OnApplicationPause, and only to enabled behaviours
            // on active objects.
            SendToAll("OnApplicationPause", background);
        }

        internal static void Quit()
        {
            SendToAll("OnApplicationQuit");
            quitting = true;
        }

        public static void Frame()
        {
            // Unlike Unity, where deltaTime is the measured time between frames, every frame here
            // advances the clock by exactly 1/frameRate, so runs are repeatable. At 60 frames a
            // second, "wait 1" is 60 frames of 1/60 s each.
            float frameTime = 1f / frameRate;
            Time.Advance(frameTime);

            foreach (var answer in later.ToArray())
                if (answer.Key <= Time.realtimeSinceStartup && later.Remove(answer))
                    Safely(answer.Value);

            foreach (var behaviour in Running(false))
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }

            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime && Time.timeScale > 0)
            {
                fixedTime -= Time.fixedDeltaTime;
                float deltaTime = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var behaviour in Running(true))
                    Send(behaviour, "FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.deltaTime = deltaTime;
            }

            foreach (var behaviour in Running(true))
                Send(behaviour, "Update");

            foreach (var invocation in invokes.ToArray())
            {
                invocation.remaining -= Time.deltaTime;
                if (!invocation.target)
                    invokes.Remove(invocation);
                else if (invocation.remaining <= 0 && invokes.Remove(invocation))
                    Send(invocation.target, invocation.method);
            }

            DOTween.Update();
            keysDown.Clear();

            foreach (var obj in destroyQueue.ToArray())
                DestroyNow(obj);
            destroyQueue.Clear();

            if (pendingScene != null)
                LoadPendingScene();
        }

        /// <summary>
        /// The enabled behaviours on active objects, each checked when its turn comes.
        /// </summary>
        static IEnumerable<MonoBehaviour> Running(bool startedOnly)
        {
            foreach (var component in components.ToArray())
                if (component is MonoBehaviour behaviour && behaviour.enabled && (behaviour.started || !startedOnly)
                    && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                    yield return behaviour;
        }

        static void LoadPendingScene()
        {
            string scene = pendingScene;
            pendingScene = null;
            foreach (var obj in objects.ToArray())
                if (obj.transform.parent == null)
                    DestroyNow(obj);
            loading = true;
            // Unlike Unity, which loads a scene from its built scene asset, the scene here is
            // whatever the function registered under that name creates. While it runs, loading
            // makes Activate return early, so the new behaviours get Awake and OnEnable only in
            // the loop below, after the whole scene exists.
            Safely(SceneManager.scenes[scene]);
            loading = false;
            foreach (var obj in objects.ToArray())
                if (obj.activeInHierarchy)
                    foreach (var component in obj.components.ToArray())
                        if (component is MonoBehaviour behaviour && !behaviour.awoken)
                            Wake(behaviour);
        }

        /// <summary>
        /// Awake once, then OnEnable when enabled.
        /// </summary>
        internal static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.destroyed)
                Send(behaviour, "OnEnable");
        }

        /// <summary>
        /// The object and its children became active (or inactive) in the hierarchy.
        /// </summary>
        internal static void Activate(GameObject obj, bool active)
        {
            if (loading)
                return;
            foreach (var component in obj.components.ToArray())
                if (component is MonoBehaviour behaviour)
                {
                    if (active)
                        Wake(behaviour);
                    else if (behaviour.awoken && behaviour.enabled)
                        Send(behaviour, "OnDisable");
                }
            foreach (var child in obj.transform.children.ToArray())
                if (child.gameObject.active)
                    Activate(child.gameObject, active);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject gameObject)
            {
                if (gameObject.activeInHierarchy)
                    Activate(gameObject, false);
                gameObject.active = false;
                foreach (var child in gameObject.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (var component in gameObject.components.ToArray())
                    DestroyNow(component);
                gameObject.transform.SetParentQuietly(null);
                objects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour && behaviour.awoken)
                {
                    if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                        Send(behaviour, "OnDisable");
                    Send(behaviour, "OnDestroy");
                }
                components.Remove(component);
            }
            obj.destroyed = true;
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (var behaviour in Running(false))
                Send(behaviour, message, args);
        }

        /// <summary>
        /// Calls the method of that name, private ones too, if the behaviour has one; an exception
        /// is printed and the frame goes on, as Unity logs it.
        /// </summary>
        internal static void Send(Component target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type type = target.GetType(); method == null && type != typeof(Component); type = type.BaseType)
                    foreach (var candidate in type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (candidate.Name == message && candidate.GetParameters().Length == args.Length)
                            method = candidate;
                methods[key] = method;
            }
            if (method != null)
                Safely(() => method.Invoke(target, args));
        }

        internal static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Print("exception " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            }
        }

        /// <summary>
        /// A service's answer, arriving that much later in real time, never inside the call.
        /// </summary>
        internal static void Later(float delay, Action answer)
        {
            later.Add(new KeyValuePair<float, Action>(Time.realtimeSinceStartup + delay, answer));
        }

        public static void Print(string line)
        {
            Console.WriteLine(line);
        }
    }
}
