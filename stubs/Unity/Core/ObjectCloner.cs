// A plain stand-in for the Unity host: the deep copy behind Object.Instantiate.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies an object as the host's Instantiate does: a game object with its components and children (fields
    /// copied by reflection, references to objects inside the copied hierarchy pointing at their copies, other
    /// host objects shared), or any other host object with its serializable data copied.
    /// </summary>
    internal sealed class ObjectCloner
    {
        private readonly Dictionary<object, object> m_Map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        private static readonly Dictionary<Type, bool> s_PlainTypes = new Dictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            ObjectCloner cloner = new ObjectCloner();
            GameObject sourceGo = Object.GameObjectOf(original);
            if ((object)sourceGo == null)
            {
                Object copy = cloner.CloneLooseObject(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = cloner.CloneHierarchy(sourceGo);
            clone.name = sourceGo.name + "(Clone)";
            Transform source = sourceGo.transform;
            Transform t = clone.transform;
            if ((object)parent != null)
            {
                t.SetParent(parent, false);
                if (worldPositionStays)
                {
                    t.rotation = source.rotation;
                    t.position = source.position;
                }
            }
            else
            {
                t.rotation = source.rotation;
                t.position = source.position;
            }
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            return (Object)cloner.m_Map[original];
        }

        private GameObject CloneHierarchy(GameObject source)
        {
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CreateShell(source, null, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, typeof(Component));
            }
            return root;
        }

        private GameObject CreateShell(GameObject source, Transform parent, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.isStatic = source.isStatic;
            copy.hideFlags = source.hideFlags;
            copy.SetActive(source.activeSelf);
            m_Map[source] = copy;
            m_Map[source.transform] = copy.transform;
            if ((object)parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.m_Components)
            {
                if (component is Transform) continue;
                Component c = NewInstance<Component>(component.GetType());
                c.m_GameObject = copy;
                c.hideFlags = component.hideFlags;
                if (component is Behaviour behaviour) ((Behaviour)c).enabled = behaviour.enabled;
                copy.m_Components.Add(c);
                m_Map[component] = c;
                pairs.Add(new KeyValuePair<Component, Component>(component, c));
            }
            foreach (Transform child in source.transform.m_Children)
            {
                CreateShell(child.gameObject, copy.transform, pairs);
            }
            return copy;
        }

        private static T NewInstance<T>(Type type) where T : Object
        {
            try
            {
                return (T)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                T obj = (T)RuntimeHelpers.GetUninitializedObject(type);
                obj.Register();
                return obj;
            }
        }

        private Object CloneLooseObject(Object original)
        {
            Object copy = NewInstance<Object>(original.GetType());
            m_Map[original] = copy;
            CopyFields(original, copy, typeof(Object));
            copy.hideFlags = original.hideFlags;
            return copy;
        }

        /// <summary>Copies the instance fields declared below stopAt.</summary>
        private void CopyFields(object source, object target, Type stopAt)
        {
            for (Type t = source.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(target, CloneValue(field.GetValue(source)));
                }
            }
        }

        private object CloneValue(object value)
        {
            if (value == null) return null;
            if (m_Map.TryGetValue(value, out object mapped)) return mapped;
            Type type = value.GetType();
            if (value is Object || value is string || value is Type || value is Delegate || value is MemberInfo) return value;
            if (IsPlain(type)) return value;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                m_Map[value] = copy;
                if (array.Rank == 1 && !IsPlain(type.GetElementType()))
                {
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i)), i);
                }
                return copy;
            }
            if (type.IsValueType)
            {
                object boxed = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, boxed, typeof(object));
                return boxed;
            }
            if (!IsCopiedClass(type)) return value;
            object instance = RuntimeHelpers.GetUninitializedObject(type);
            m_Map[value] = instance;
            CopyFields(value, instance, typeof(object));
            return instance;
        }

        /// <summary>Classes whose contents a copy duplicates: serializable data and collections.</summary>
        private static bool IsCopiedClass(Type type)
        {
            if ((type.Attributes & TypeAttributes.Serializable) != 0) return true;
            string ns = type.Namespace ?? "";
            return ns.StartsWith("System.Collections", StringComparison.Ordinal) || type.Assembly == typeof(Object).Assembly;
        }

        /// <summary>Value types without references inside, copied as they are.</summary>
        private static bool IsPlain(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type.IsPointer) return true;
            if (!type.IsValueType) return false;
            lock (s_PlainTypes)
            {
                if (s_PlainTypes.TryGetValue(type, out bool known)) return known;
            }
            bool plain = true;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.FieldType == type || !IsPlain(field.FieldType))
                {
                    plain = false;
                    break;
                }
            }
            lock (s_PlainTypes)
            {
                s_PlainTypes[type] = plain;
            }
            return plain;
        }
    }
}
