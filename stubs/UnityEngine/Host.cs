// Stand-in for the Unity player loop: the calls a host makes to run frames, set the touches of the
// next frame and read the scene. Messages (Awake, Start, Update, OnDestroy) are found by name
// whatever their access, as Unity finds them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class Host {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Seconds of game time one frame takes.</summary>
        public static float FrameTime = 1f / 64f;
        public static bool QuitRequested { get; internal set; }
        /// <summary>Exceptions thrown by messages and listeners; Unity logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static IReadOnlyList<GameObject> Roots => roots;

        /// <summary>Empties the scene and points saves and preferences at dataPath.</summary>
        public static void Reset(string dataPath) {
            foreach (GameObject root in roots.ToArray()) {
                DestroyNow(root);
            }
            pendingDestroys.Clear();
            Errors.Clear();
            Input.touches = new Touch[0];
            QuitRequested = false;
            Application.persistentDataPath = dataPath;
        }

        public static void SetTouches(params Touch[] touches) {
            Input.touches = touches;
        }

        /// <summary>
        /// One frame: Start where due, Update for active behaviours, then the deferred destroys.
        /// </summary>
        public static void RunFrame() {
            // deltaTime is always the fixed FrameTime here, unlike Unity, where it is the measured
            // length of the last frame.
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour b in behaviours) {
                // Start goes to a behaviour whether or not it is enabled, unlike Unity, which
                // holds Start until the script is enabled.
                if (!b.started && b && b.gameObject.activeInHierarchy) {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours) {
                if (b && b.enabled && b.gameObject.activeInHierarchy) {
                    Send(b, "Update");
                }
            }
            while (pendingDestroys.Count > 0) {
                Object o = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                DestroyNow(o);
            }
            Input.touches = new Touch[0];
        }

        /// <summary>Runs a listener as the event system does: an exception is logged, not thrown.</summary>
        public static void Guard(Action action) {
            try {
                action();
            } catch (Exception e) {
                Report(e);
            }
        }

        static void Report(Exception e) {
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }

        static List<MonoBehaviour> ActiveBehaviours() {
            var list = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray()) {
                Collect(root, list);
            }
            return list;
        }

        static void Collect(GameObject go, List<MonoBehaviour> list) {
            if (!go.activeSelf) {
                return;
            }
            foreach (Component c in go.components) {
                if (c is MonoBehaviour b) {
                    list.Add(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) {
                Collect(child.gameObject, list);
            }
        }

        /// <summary>Awake for every behaviour of an object newly active in the hierarchy.</summary>
        internal static void Awaken(GameObject go) {
            if (!go.activeInHierarchy) {
                return;
            }
            var list = new List<MonoBehaviour>();
            Collect(go, list);
            foreach (MonoBehaviour b in list) {
                if (!b.awoken) {
                    b.awoken = true;
                    Send(b, "Awake");
                }
            }
        }

        internal static void DestroyNow(Object obj) {
            if (ReferenceEquals(obj, null) || obj.destroyed) {
                return;
            }
            if (obj is GameObject go) {
                if (go.transform.parent != null) {
                    go.transform.parent.children.Remove(go.transform);
                } else {
                    roots.Remove(go);
                }
                MarkDestroyed(go);
            } else if (obj is Component c) {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                if (c is MonoBehaviour b && b.awoken) {
                    Send(b, "OnDestroy");
                }
            } else {
                obj.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go) {
            go.destroyed = true;
            foreach (Component c in go.components) {
                c.destroyed = true;
                if (c is MonoBehaviour b && b.awoken) {
                    Send(b, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) {
                MarkDestroyed(child.gameObject);
            }
        }

        /// <summary>
        /// Only Awake, Start, Update and OnDestroy are ever sent. Unity also sends OnEnable,
        /// OnDisable, LateUpdate and other messages, which no code here calls.
        /// </summary>
        static void Send(MonoBehaviour b, string message) {
            MethodInfo method = FindMessage(b.GetType(), message);
            if (method == null) {
                return;
            }
            try {
                method.Invoke(b, null);
            } catch (TargetInvocationException e) {
                Report(e.InnerException);
            }
        }

        static MethodInfo FindMessage(Type type, string message) {
            if (!messages.TryGetValue((type, message), out MethodInfo method)) {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            return method;
        }
    }
}
