// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform, with Unity's Instantiate, Destroy and the rule that a
// destroyed object compares equal to null.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;
        public virtual string name { get; set; }

        internal virtual bool IsDead => destroyed;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.IsDead;

        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        /// <summary>
        /// Deep-copies the object's tree, copies each component's serialized fields and points
        /// references into the tree at the copies; the copy is parented, then awoken.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneTree(map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map) {
                if (pair.Key is Component c && !(c is Transform)) {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            copy.transform.SetParent(parent, worldPositionStays);
            return (T)map[original];
        }

        /// <summary>
        /// Scripts keep their public fields (what Unity serializes); engine components keep all
        /// their state but events and owned objects, which every copy makes for itself.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType) {
                bool script = t.Assembly != typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                    bool plain = f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType);
                    // A script copy here keeps only public fields of value, string or Object type.
                    // Unity also serializes private fields marked SerializeField and serializable
                    // classes, arrays and lists, which stay at their initializer values in this
                    // copy.
                    if ((script && !f.IsPublic) || !plain) {
                        continue;
                    }
                    object value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) {
                        value = mapped;
                    }
                    f.SetValue(to, value);
                }
            }
        }

        public static void Destroy(Object obj) {
            if (!ReferenceEquals(obj, null) && !obj.destroyed) {
                Host.pendingDestroys.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj) {
            Host.DestroyNow(obj);
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which moves the object out of the scene so that it
        /// outlives a scene load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene) {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a plain Transform.
            transform = new RectTransform();
            Attach(transform);
            if (inScene) {
                Host.roots.Add(this);
            }
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            active = value;
            Host.Awaken(this);
        }

        internal void Attach(Component c) {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component, new() {
            T c = new T();
            Attach(c);
            Host.Awaken(this);
            return c;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) {
                if (c is T found) {
                    return found;
                }
            }
            return default;
        }

        /// <summary>
        /// Itself first, then active children depth-first.
        /// </summary>
        public T GetComponentInChildren<T>() {
            T own = GetComponent<T>();
            if (own != null) {
                return own;
            }
            foreach (Transform child in transform.children) {
                if (child.gameObject.activeSelf) {
                    T found = child.gameObject.GetComponentInChildren<T>();
                    if (found != null) {
                        return found;
                    }
                }
            }
            return default;
        }

        public T GetComponentInParent<T>() {
            T own = GetComponent<T>();
            if (own != null || transform.parent == null) {
                return own;
            }
            return transform.parent.gameObject.GetComponentInParent<T>();
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map) {
            var copy = new GameObject(name, false) { active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.position = transform.position;
            ((RectTransform)copy.transform).sizeDelta = ((RectTransform)transform).sizeDelta;
            foreach (Component c in components) {
                if (!(c is Transform)) {
                    var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(cc);
                    map[c] = cc;
                }
            }
            foreach (Transform child in transform.children) {
                GameObject childCopy = child.gameObject.CloneTree(map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }
    }

    public class Component : Object {
        GameObject owner;

        /// <summary>As in Unity, a destroyed component throws when its object is asked for.</summary>
        public GameObject gameObject {
            get => IsDead ? throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.") : owner;
            internal set => owner = value;
        }
        public Transform transform => gameObject.transform;

        internal override bool IsDead => destroyed || ReferenceEquals(owner, null) || owner.destroyed;

        public override string name {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class MissingReferenceException : Exception {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;
    }

    public class Transform : Component {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position { get; set; }

        public Transform parent {
            get => parentTransform;
            set => SetParent(value);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>
        /// worldPositionStays is ignored here. position is a single value with no local frame, so
        /// it is unchanged however the flag is set.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays) {
            if (parentTransform != null) {
                parentTransform.children.Remove(this);
            } else {
                Host.roots.Remove(gameObject);
            }
            parentTransform = p;
            if (p != null) {
                p.children.Add(this);
            } else {
                Host.roots.Add(gameObject);
            }
            Host.Awaken(gameObject);
        }
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta { get; set; }
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }
}
