// A plain stand-in for the Unity host: minimal core types until the core helper's land on main (to be deleted then).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        internal static readonly List<Object> Live = new List<Object>();
        private static int _nextId;
        private readonly int _id = ++_nextId;
        internal bool destroyed;
        public Object() { Live.Add(this); }
        public string name { get; set; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => _id;
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => _id;
        public static void DestroyImmediate(Object o)
        {
            if (o is GameObject g) { foreach (var c in g.transform.children.ToArray()) DestroyImmediate(c.gameObject); g.transform.SetParent(null); foreach (var c in g.components) { c.destroyed = true; Live.Remove(c); } }
            else if (o is Component c && c.gameObject != null) c.gameObject.components.Remove(c);
            o.destroyed = true; Live.Remove(o);
        }
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static Object Instantiate(Object original)
        {
            if (original is GameObject g) return CopyTree(g, null);
            var copy = (Object)System.Activator.CreateInstance(original.GetType());
            foreach (var f in original.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                if (f.DeclaringType != typeof(Object)) f.SetValue(copy, f.GetValue(original));
            copy.name = original.name;
            return copy;
        }
        private static GameObject CopyTree(GameObject g, Transform parent)
        {
            var n = new GameObject(g.name);
            n.transform.localPosition = g.transform.localPosition; n.transform.localRotation = g.transform.localRotation; n.transform.localScale = g.transform.localScale;
            n.transform.SetParent(parent);
            foreach (var c in g.components) if (!(c is Transform)) { var cc = n.AddComponent(c.GetType()); foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)) if (f.DeclaringType != typeof(Object) && f.DeclaringType != typeof(Component)) f.SetValue(cc, f.GetValue(c)); }
            foreach (var ch in g.transform.children) CopyTree(ch.gameObject, n.transform);
            return n;
        }
    }

    [Flags] public enum HideFlags { None = 0, HideAndDontSave = 61, DontSave = 52 }

    public partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public GameObject() : this("New Game Object") { }
        public GameObject(string name) { this.name = name; var t = new Transform(); t.gameObject = this; components.Add(t); }
        public Transform transform => (Transform)components[0];
        internal static Func<GameObject, bool> isInOpenScene;
        internal static List<GameObject> RootObjects() => Live.FindAll(o => o is GameObject g && g.transform.parent == null).ConvertAll(o => (GameObject)o);
        public bool activeSelf { get; private set; } = true;
        public void SetActive(bool v) => activeSelf = v;
        public Component AddComponent(Type t) { var c = (Component)Activator.CreateInstance(t); c.gameObject = this; components.Add(c); return c; }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var r = new List<T>(); Walk(transform, r); return r.ToArray(); }
        private static void Walk<T>(Transform t, List<T> r) { foreach (var c in t.gameObject.components) if (c is T x) r.Add(x); foreach (var ch in t.children) Walk(ch, r); }
        public Component[] GetComponents(Type t) => components.FindAll(t.IsInstanceOfType).ToArray();
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
    }

    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }

    public partial class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = new Quaternion(0, 0, 0, 1);
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays) { parent?.children.Remove(this); parent = p; p?.children.Add(this); }
        public int GetSiblingIndex() => parent == null ? 0 : parent.children.IndexOf(this);
        public void SetSiblingIndex(int i) { if (parent == null) return; parent.children.Remove(this); parent.children.Insert(Math.Min(i, parent.children.Count), this); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t) => (ScriptableObject)Activator.CreateInstance(t);
    }

    public static class Application
    {
        public static string dataPath { get; set; } = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "Assets");
    }

    public partial class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { var r = new List<T>(); foreach (var o in Object.Live) if (o is T t) r.Add(t); return r.ToArray(); }
    }

    public struct Vector2 { public float x, y; public Vector2(float x, float y) { this.x = x; this.y = y; } }
    public struct Vector3 { public float x, y, z; public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; } }
    public struct Vector4 { public float x, y, z, w; }
    public struct Vector2Int { public int x, y; }
    public struct Vector3Int { public int x, y, z; }
    public struct Quaternion { public float x, y, z, w; public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; } }
    public struct Color { public float r, g, b, a; }
    public struct Rect { public float x, y, width, height; }
    public struct Bounds { public Vector3 center, size; }
    public struct LayerMask { public int value; }
    public class AnimationCurve { }
}

namespace UnityEngine.UIElements
{
    public class VisualElement { }
}
