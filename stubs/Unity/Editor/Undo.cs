// A plain stand-in for the Unity host: the undo stack in groups; records restore what they saw (fields, parents, created and destroyed objects).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class Undo
    {
        private sealed class Record
        {
            internal int Group;
            internal Object Target;
            internal Action Revert;
        }

        private static readonly List<Record> Records = new List<Record>();
        private static readonly Dictionary<int, string> GroupNames = new Dictionary<int, string>();
        private static int _group;

        public static int GetCurrentGroup()
        {
            return _group;
        }

        public static void IncrementCurrentGroup()
        {
            _group++;
        }

        public static void SetCurrentGroupName(string name)
        {
            GroupNames[_group] = name;
        }

        /// <summary>Every record from groupIndex on becomes part of that group.</summary>
        public static void CollapseUndoOperations(int groupIndex)
        {
            foreach (Record record in Records.Where(r => r.Group > groupIndex))
                record.Group = groupIndex;
        }

        /// <summary>Reverts, newest first, every record of groupIndex and later groups, and drops them.</summary>
        public static void RevertAllDownToGroup(int groupIndex)
        {
            for (int i = Records.Count - 1; i >= 0; i--)
            {
                if (Records[i].Group < groupIndex)
                    continue;
                Record record = Records[i];
                Records.RemoveAt(i);
                record.Revert();
            }
        }

        /// <summary>Drops the records of the object without reverting them.</summary>
        public static void ClearUndo(Object identifier)
        {
            Records.RemoveAll(r => ReferenceEquals(r.Target, identifier));
        }

        /// <summary>Snapshots the object's fields (for a Transform, its pose and parent).</summary>
        public static void RecordObject(Object objectToUndo, string name)
        {
            if (objectToUndo == null)
                return;
            Action restore;
            if (objectToUndo is Transform transform)
            {
                Transform parent = transform.parent;
                Vector3 position = transform.localPosition, scale = transform.localScale;
                Quaternion rotation = transform.localRotation;
                restore = () =>
                {
                    if (transform == null)
                        return;
                    if (transform.parent != parent)
                        transform.SetParent(parent, false);
                    transform.localPosition = position;
                    transform.localRotation = rotation;
                    transform.localScale = scale;
                };
            }
            else
            {
                restore = Snapshot(objectToUndo);
            }
            Add(objectToUndo, restore);
        }

        public static void RegisterCompleteObjectUndo(Object objectToUndo, string name)
        {
            RecordObject(objectToUndo, name);
        }

        /// <summary>Undoing destroys the object again.</summary>
        public static void RegisterCreatedObjectUndo(Object objectToUndo, string name)
        {
            if (objectToUndo == null)
                return;
            Add(objectToUndo, () =>
            {
                if (objectToUndo != null)
                    Object.DestroyImmediate(objectToUndo);
            });
        }

        public static T AddComponent<T>(GameObject gameObject) where T : Component
        {
            return (T)AddComponent(gameObject, typeof(T));
        }

        public static Component AddComponent(GameObject gameObject, Type type)
        {
            Component component = gameObject.AddComponent(type);
            RegisterCreatedObjectUndo(component, "Add Component");
            return component;
        }

        /// <summary>
        /// Destroys the object; undoing puts back a copy of it (a copy of its hierarchy for a
        /// GameObject, under the same parent at the same place).
        /// </summary>
        public static void DestroyObjectImmediate(Object objectToUndo)
        {
            if (objectToUndo == null)
                return;
            GameObject gameObject = objectToUndo as GameObject;
            if (gameObject == null)
            {
                Object.DestroyImmediate(objectToUndo);
                return;
            }
            Transform parent = gameObject.transform.parent;
            int sibling = gameObject.transform.GetSiblingIndex();
            string objectName = gameObject.name;
            // The kept copy sits outside the open scene until it is put back.
            GameObject kept = Object.Instantiate(gameObject);
            PrefabUtility.PreviewRoots.Add(kept);
            Object.DestroyImmediate(gameObject);
            Add(kept, () =>
            {
                PrefabUtility.PreviewRoots.Remove(kept);
                kept.name = objectName;
                if (parent != null)
                {
                    kept.transform.SetParent(parent, false);
                    kept.transform.SetSiblingIndex(sibling);
                }
            });
        }

        private static void Add(Object target, Action revert)
        {
            Records.Add(new Record { Group = _group, Target = target, Revert = revert });
        }

        // The fields of the object's own classes and its name; lists are copied, so that their
        // contents come back too.
        private static Action Snapshot(Object target)
        {
            var values = new List<(FieldInfo field, object value)>();
            for (Type type = target.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(target);
                    values.Add((field, value is IList list && !(value is Array) ? list.Cast<object>().ToList() : value));
                }
            }
            string name = target.name;
            return () =>
            {
                if (target == null)
                    return;
                target.name = name;
                foreach ((FieldInfo field, object value) in values)
                {
                    if (value is List<object> items && field.GetValue(target) is IList current && !(current is Array))
                    {
                        current.Clear();
                        foreach (object item in items)
                            current.Add(item);
                    }
                    else
                    {
                        field.SetValue(target, value);
                    }
                }
            };
        }
    }
}
