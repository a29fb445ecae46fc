// A plain stand-in for the Unity host: minimal versions of other helpers' types until their own land on main (terrain's temporary file).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        public string name { get; set; }
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null && b is not null && b.destroyed) || (b is null && a is not null && a.destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        internal bool destroyed;
        public static T Instantiate<T>(T original) where T : Object => (T)original.MemberwiseClone();
        public static void DestroyImmediate(Object o) { if (o is not null) o.destroyed = true; }
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public T GetComponent<T>() where T : Component => gameObject?.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public partial class Transform : Component
    {
        public Vector3 position { get; set; }
    }

    public partial class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeInHierarchy => true;
        public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); }
        public T AddComponent<T>() where T : Component, new() { var c = new T { gameObject = this }; components.Add(c); return c; }
        public T GetComponent<T>() where T : Component { foreach (var c in components) if (c is T t && c != null) return t; return null; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public bool Equals(Vector3 o) => this == o;
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }

    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public class Collider : Component { }
    public class Material : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class ComputeShader : Object { }
}
