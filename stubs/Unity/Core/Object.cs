// A plain stand-in for the Unity host: the base of every host object (names, instance ids, destroy, copies, finding).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public enum FindObjectsInactive
    {
        Exclude = 0,
        Include = 1
    }

    public enum FindObjectsSortMode
    {
        None = 0,
        InstanceID = 1
    }

    public partial class Object
    {
        private static readonly object s_Lock = new object();
        private static readonly SortedDictionary<int, Object> s_Live = new SortedDictionary<int, Object>();
        private static int s_NextInstanceID;

        private int m_InstanceID;
        private string m_Name = "";
        private bool m_Destroyed;

        public Object()
        {
            Register();
        }

        /// <summary>Gives the object its id and puts it in the registry of live objects.</summary>
        internal void Register()
        {
            lock (s_Lock)
            {
                m_InstanceID = ++s_NextInstanceID;
                s_Live[m_InstanceID] = this;
            }
        }

        /// <summary>All live (not destroyed) objects, in order of creation.</summary>
        internal static List<Object> LiveObjects()
        {
            lock (s_Lock)
            {
                return s_Live.Values.ToList();
            }
        }

        /// <summary>The live object with the id, or null.</summary>
        internal static Object FindLive(int instanceID)
        {
            lock (s_Lock)
            {
                return s_Live.TryGetValue(instanceID, out Object obj) ? obj : null;
            }
        }

        internal bool isDestroyed => m_Destroyed;

        public string name
        {
            get
            {
                if (this is Component component && (object)component.m_GameObject != null) return component.m_GameObject.name;
                return m_Name;
            }
            set
            {
                if (this is Component component && (object)component.m_GameObject != null) component.m_GameObject.name = value;
                else m_Name = value ?? "";
            }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_InstanceID;

        public override int GetHashCode() => m_InstanceID;

        public override bool Equals(object other)
        {
            if (other is Object otherObject) return CompareBaseObjects(this, otherObject);
            if (other == null) return m_Destroyed;
            return false;
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>A destroyed object compares equal to null, as in the host.</summary>
        private static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null || lhs.m_Destroyed;
            bool rhsNull = (object)rhs == null || rhs.m_Destroyed;
            if (lhsNull && rhsNull) return true;
            if (lhsNull || rhsNull) return false;
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);
        public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);
        public static implicit operator bool(Object exists) => !CompareBaseObjects(exists, null);

        /// <summary>Marks this object destroyed and takes it out of the registry; overridden where an object owns others.</summary>
        internal virtual void DestroyNow()
        {
            lock (s_Lock)
            {
                m_Destroyed = true;
                s_Live.Remove(m_InstanceID);
            }
        }

        public static void Destroy(Object obj)
        {
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            obj.DestroyNow();
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            DestroyImmediate(obj);
        }

        public static Object Instantiate(Object original)
        {
            return ObjectCloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, true, position, rotation);
        }

        /// <summary>Objects of the type in the open scenes (components and game objects) or loaded (other objects).</summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            return FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);
        }

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            return FindSceneObjects(typeof(T), findObjectsInactive == FindObjectsInactive.Include).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsByType(Type type, FindObjectsSortMode sortMode)
        {
            return FindSceneObjects(type, false).ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindSceneObjects(typeof(T), false).Cast<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindSceneObjects(typeof(T), false).Cast<T>().FirstOrDefault();
        }

        /// <summary>The object itself when it is a game object, else the game object of a component.</summary>
        internal static GameObject GameObjectOf(Object obj) => obj as GameObject ?? (obj as Component)?.gameObject;

        private static IEnumerable<Object> FindSceneObjects(Type type, bool includeInactive)
        {
            foreach (Object obj in LiveObjects())
            {
                if (!type.IsInstanceOfType(obj)) continue;
                GameObject go = obj as GameObject ?? (obj as Component)?.m_GameObject;
                if (obj is Component && (object)go == null) continue;
                if ((object)go != null)
                {
                    if (!go.inOpenScene) continue;
                    if (!includeInactive && !go.activeInHierarchy) continue;
                }
                yield return obj;
            }
        }
    }

    public partial class Resources
    {
        /// <summary>Every live object of the type: scene objects, assets, windows, hidden and inactive ones.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.LiveObjects().OfType<T>().ToArray();
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Object.LiveObjects().Where(type.IsInstanceOfType).ToArray();
        }
    }
}
