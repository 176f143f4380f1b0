// Stands in for the Unity engine (part 1: objects, game objects, components, transforms, cloning, rendering).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>Base of everything the scene holds; a destroyed object equals null and is false.</summary>
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);
        /// <summary>
        /// The rotation argument is ignored and the copy keeps the source's local Euler angles,
        /// while Unity applies the given rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, position);

        /// <summary>Takes effect at the end of the frame (OnDestroy then).</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Runner.doomed.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // On a child object this keeps its whole root hierarchy, while Unity only logs a
            // warning and keeps nothing, because DontDestroyOnLoad works only for root objects
            // there.
            if (go) go.Root.kept = true;
        }

        static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (!source) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            }
            copy.transform.localPosition = position ?? source.transform.position;
            if (parent != null)
            {
                copy.transform.SetParentRaw(parent);
                copy.transform.localPosition = source.transform.localPosition;
            }
            Runner.Refresh();
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            go.activeSelf = source.activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            foreach (var c in source.components.Skip(1)) map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in source.transform.children) CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform);
            return go;
        }

        /// <summary>Copies what Unity serializes: public or [SerializeField] fields of serializable types.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(flags))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && Serialized(f.FieldType))
                        f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        /// <summary>
        /// Fields of other reference types, such as plain [Serializable] classes, keep whatever the
        /// new instance's constructor set, while Unity deep-copies them; a UnityEvent is shared by
        /// reference between original and clone, not copied.
        /// </summary>
        static bool Serialized(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t == typeof(Events.UnityEvent)
            || t.IsArray && Serialized(t.GetElementType())
            || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var clone) ? clone : o;
            if (value is Array a)
            {
                var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Remap(a.GetValue(i), map), i);
                return r;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var r = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) r.Add(Remap(item, map));
                return r;
            }
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset, kept;

        /// <summary>Created in the scene, active, with a (Rect)Transform.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new RectTransform());
            Runner.objects.Add(this);
        }

        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal GameObject Root => transform.parent == null ? this : transform.parent.gameObject.Root;
        internal bool IsAsset => Root.asset;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Runner.Refresh();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>Awake runs at once when the object is active in a scene. Every object already has a RectTransform.</summary>
        public T AddComponent<T>() where T : Component
        {
            if (typeof(Transform).IsAssignableFrom(typeof(T))) return transform as T;
            var c = (T)Attach((T)Activator.CreateInstance(typeof(T), true));
            Runner.Refresh();
            return c;
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b) Runner.behaviours.Add(b);
            return c;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// <summary>Runs the first step at once; logs an error and runs nothing on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Runner.StartRoutine(this, routine);

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Runner.Find(GetType(), methodName, 0);
            if (m != null) return StartCoroutine((IEnumerator)m.Invoke(this, null));
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
    }

    /// <summary>Position only adds up the parents' positions: no rotation or scale math.</summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles { get; set; }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Vector3 eulerAngles
        {
            get => parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles;
            set => localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles;
        }

        /// <summary>Re-parents keeping the world position, as Unity does.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var p = position;
                var e = eulerAngles;
                SetParentRaw(value);
                position = p;
                eulerAngles = e;
                Runner.Refresh();
            }
        }

        internal void SetParentRaw(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Matches only a direct child's name, so a path like "a/b" is compared as one name, while
        /// Unity walks such a path down the hierarchy.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
    }

    public class RectTransform : Transform { }

    public class Collider2D : Component { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
        public string sortingLayerName = "Default";
    }

    public class Texture2D : Object
    {
        /// <summary>
        /// Width and height are ignored, and the texture holds no pixels or size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        /// <summary>In pixels, as Unity reports it.</summary>
        public Vector2 pivot { get; private set; }

        /// <summary>
        /// The texture argument is ignored, so the sprite keeps no link to it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
    }

    public class Camera : Component
    {
        /// <summary>The first active scene camera tagged "MainCamera", else the first active one, else null.</summary>
        public static Camera main
        {
            get
            {
                var all = Runner.SceneObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).Where(c => c != null).ToList();
                // The fallback to an untagged camera differs from Unity, which gives null when no
                // active camera is tagged MainCamera.
                return all.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? all.FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the point unchanged, with none of the projection through the camera that Unity
        /// performs.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Canvas : Component
    {
        public Camera worldCamera;
    }
}
