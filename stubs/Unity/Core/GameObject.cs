// A plain stand-in for the Unity host: game objects with their components, a real hierarchy and scene roots.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        /// <summary>Live root game objects (scene objects and asset contents alike) in sibling order.</summary>
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();

        /// <summary>
        /// Tells whether a root game object is in the open scene (not an asset's contents, not a preview); the
        /// SceneManagement stand-in sets it. Unset, every root is in the scene. FindObjectsByType asks it.
        /// </summary>
        internal static Func<GameObject, bool> isInOpenScene;

        private readonly Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        private bool m_ActiveSelf = true;
        private string m_Tag = "Untagged";

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            lock (s_Roots)
            {
                s_Roots.Add(this);
            }
        }

        public GameObject(string name, params Type[] components)
            : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        /// <summary>Whether the root of this object's hierarchy is in the open scene.</summary>
        internal bool inOpenScene => isInOpenScene == null || isInOpenScene(transform.root.gameObject);

        /// <summary>Live root game objects, in order.</summary>
        internal static List<GameObject> RootObjects()
        {
            lock (s_Roots)
            {
                return s_Roots.ToList();
            }
        }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        public int layer { get; set; }

        public bool isStatic { get; set; }

        public string tag
        {
            get => m_Tag;
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public bool CompareTag(string tag) => m_Tag == tag;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; (object)t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            m_ActiveSelf = value;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null) AddComponent(required);
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.m_GameObject = this;
            m_Components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T found) return found;
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        /// <summary>The first component whose type has this name.</summary>
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                {
                    if (t.Name == type || t.FullName == type) return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && !(component is Object o && o == null);
        }

        public bool TryGetComponent(Type type, out Component component)
        {
            component = GetComponent(type);
            return component != null;
        }

        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(m_Components.OfType<T>());
        }

        public Component[] GetComponents(Type type) => m_Components.Where(type.IsInstanceOfType).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (Component c in ComponentsInChildren(includeInactive))
            {
                if (c is T found) return found;
            }
            return default;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return ComponentsInChildren(includeInactive).FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => ComponentsInChildren(includeInactive).OfType<T>().ToArray();

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            result.AddRange(ComponentsInChildren(includeInactive).OfType<T>());
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return ComponentsInChildren(includeInactive).Where(type.IsInstanceOfType).ToArray();
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            foreach (Component c in ComponentsInParent(includeInactive))
            {
                if (c is T found) return found;
            }
            return default;
        }

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive) => ComponentsInParent(includeInactive).OfType<T>().ToArray();

        /// <summary>Components of this object and its descendants, depth first (inactive objects skipped unless asked).</summary>
        private IEnumerable<Component> ComponentsInChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            Stack<Transform> stack = new Stack<Transform>();
            stack.Push(transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.m_ActiveSelf) continue;
                foreach (Component c in go.m_Components.ToList())
                {
                    yield return c;
                }
                for (int i = t.m_Children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.m_Children[i]);
                }
            }
        }

        /// <summary>Components of this object and its ancestors, nearest first.</summary>
        private IEnumerable<Component> ComponentsInParent(bool includeInactive)
        {
            for (Transform t = transform; (object)t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToList())
                {
                    yield return c;
                }
            }
        }

        internal bool m_BeingDestroyed;

        internal override void DestroyNow()
        {
            if (isDestroyed || m_BeingDestroyed) return;
            m_BeingDestroyed = true;
            Transform t = transform;
            foreach (Transform child in t.m_Children.ToList())
            {
                child.m_GameObject.DestroyNow();
            }
            t.DetachFromParent();
            lock (s_Roots)
            {
                s_Roots.Remove(this);
            }
            for (int i = m_Components.Count - 1; i >= 0; i--)
            {
                m_Components[i].DestroyNow();
            }
            base.DestroyNow();
        }
    }
}
