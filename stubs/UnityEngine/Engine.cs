// Stand-in for the Unity player's frame loop, the stand-in's own class: the host loads the scene it
// built, sets each frame's input here and calls Frame. Lifecycle methods are found by name, private
// ones included, and an exception in one is logged and the loop goes on, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float DeltaTime = 1f / 60f;

        /// <summary>The touches of the next frame; cleared after each frame.</summary>
        public static readonly List<Touch> Touches = new List<Touch>();
        /// <summary>Keys pressed in the next frame; cleared after each frame.</summary>
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        /// <summary>What the accelerometer reads from now on.</summary>
        public static Vector3 Acceleration;

        public static double Now { get; private set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static Vector3 lastMousePosition;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loaded;

        /// <summary>
        /// Ends the running scene and its coroutines, as a new start of the app does: in-memory
        /// PlayerPrefs, input, time and the ad service start afresh.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
                Kill(go);
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            Touches.Clear();
            KeysDown.Clear();
            Acceleration = Vector3.zero;
            lastMousePosition = Vector3.zero;
            PlayerPrefs.values.Clear();
            Advertisements.Advertisement.Ready = false;
            Now = 0;
            loaded = false;
        }

        /// <summary>
        /// Makes the hierarchies under these roots the scene, as the saved scene loads: Awake and
        /// OnEnable on the active objects. Objects left out, such as prefabs, stay assets.
        /// </summary>
        public static void Load(params GameObject[] roots)
        {
            var scene = roots.SelectMany(Hierarchy).ToList();
            foreach (GameObject go in scene)
                go.inScene = true;
            objects.AddRange(scene);
            loaded = true;
            foreach (GameObject root in roots)
                Refresh(root);
        }

        /// <summary>One frame: Start, FixedUpdate and the physics step, Update, coroutines,
        /// LateUpdate, end-of-frame coroutines, then the deferred destroys.</summary>
        public static void Frame()
        {
            Now += DeltaTime;
            if (Touches.Count > 0)
                lastMousePosition = Touches[0].position;
            foreach (MonoBehaviour b in Live())
                if (!b.started && b.live)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            Call("FixedUpdate");
            foreach (Rigidbody2D body in Active<Rigidbody2D>())
                body.transform.position += (Vector3)body.velocity * DeltaTime;
            Call("Update");
            Resume(false);
            Call("LateUpdate");
            Resume(true);
            foreach (Object obj in destroyQueue.ToList())
                Kill(obj);
            destroyQueue.Clear();
            objects.RemoveAll(o => o.destroyed);
            Touches.Clear();
            KeysDown.Clear();
        }

        static IEnumerable<GameObject> Hierarchy(GameObject go) =>
            new[] { go }.Concat(go.transform.children.SelectMany(c => Hierarchy(c.gameObject)));

        /// <summary>The components of that type on the scene's active objects.</summary>
        internal static IEnumerable<T> Active<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>());

        static List<MonoBehaviour> Live() => Active<MonoBehaviour>().Where(b => b.live).ToList();

        static void Call(string message)
        {
            foreach (MonoBehaviour b in Live())
                if (b.live && b.enabled)
                    Send(b, message);
        }

        /// <summary>
        /// Brings the behaviours under this object in line with whether they are active: Awake the
        /// first time, then OnEnable or OnDisable.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (!loaded || !go.inScene) return;
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                if (go.activeInHierarchy && !b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                bool on = go.activeInHierarchy && b.enabled && !b.destroyed;
                if (on != b.live)
                {
                    b.live = on;
                    Send(b, on ? "OnEnable" : "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToList())
                Refresh(child.gameObject);
        }

        internal static void Send(MonoBehaviour target, string message)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                  BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, message)] = method;
            }
            try
            {
                method?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Log(e.InnerException);
            }
        }

        internal static void Log(Exception e) => Console.Error.WriteLine($"{e.GetType().Name}: {e.Message}\n{e.StackTrace}");

        /// <summary>Runs the coroutine to its next yield and notes when a WaitForSeconds ends.</summary>
        internal static void Step(Coroutine c)
        {
            try
            {
                c.done = c.done || !c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Log(e);
                c.done = true;
            }
            if (!c.done && c.routine.Current is WaitForSeconds wait)
                c.resumeAt = Now + wait.seconds - 1e-6;
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                    c.done = true;
                if (c.done || (c.routine.Current is WaitForEndOfFrame) != endOfFrame) continue;
                if (c.routine.Current is WaitForSeconds && Now < c.resumeAt) continue;
                if (c.routine.Current is AsyncOperation op && !op.isDone) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Kill(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                    Kill(child.gameObject);
                foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>().Where(b => b.live))
                {
                    b.live = false;
                    Send(b, "OnDisable");
                }
                foreach (Component c in go.components)
                    c.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
            }
            obj.destroyed = true;
        }
    }
}
