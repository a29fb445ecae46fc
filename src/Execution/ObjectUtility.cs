using System;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Execution
{
    /// <summary>
    /// The editor's undo and dirty bookkeeping around the plug-in's scene changes: each change runs
    /// in an undo group whose index the modification keeps, so that reverting it undoes down to
    /// that group.
    /// </summary>
    internal static class ObjectUtility
    {
        /// <summary>
        /// Opens a new named undo group, records the target (when given; a GameObject with its
        /// transform) into it and returns the group's index.
        /// </summary>
        internal static int BeginUndoGroup(string name, Object target)
        {
            Undo.IncrementCurrentGroup();
            Undo.SetCurrentGroupName(name);
            int group = Undo.GetCurrentGroup();
            if (target != null)
            {
                Undo.RegisterCompleteObjectUndo(target, name);
                if (target is GameObject gameObject)
                {
                    Undo.RecordObject(gameObject.transform, name);
                }
            }

            return group;
        }

        /// <summary>
        /// Folds everything recorded since the group began into it. Negative ids mean no group.
        /// </summary>
        internal static void EndUndoGroup(int group)
        {
            if (group < 0)
            {
                return;
            }

            Undo.CollapseUndoOperations(group);
        }

        /// <summary>
        /// Undoes the group and every later one.
        /// </summary>
        internal static void RevokeUndo(int group)
        {
            Undo.RevertAllDownToGroup(group);
            GameObjectLocator.RaiseRecordedUndoGroupsChanged();
        }

        /// <summary>
        /// Tells the listeners that a modification recorded another undo group.
        /// </summary>
        internal static void PushUndoGroupEvent(int group)
        {
            GameObjectLocator.RaiseRecordedUndoGroupsChanged();
        }

        internal static void RecordUndo(Object target, string name)
        {
            Undo.RecordObject(target, name);
        }

        internal static void RegisterObjectUndo(GameObject target, string name)
        {
            Undo.RegisterCompleteObjectUndo(target, name);
        }

        internal static void RegisterCreatedObjectUndo(GameObject created, string name)
        {
            Undo.RegisterCreatedObjectUndo(created, name);
        }

        /// <summary>
        /// Marks the object changed for saving; isPrefabOverride also records the change as an
        /// override of the prefab instance it belongs to.
        /// </summary>
        internal static void MarkDirty(Object target, bool isPrefabOverride)
        {
            if (target == null)
            {
                return;
            }

            EditorUtility.SetDirty(target);
            if (isPrefabOverride)
            {
                PrefabUtility.RecordPrefabInstancePropertyModifications(target);
            }
        }

        /// <summary>
        /// Destroys the object as an undoable step.
        /// </summary>
        internal static void DestroyGameObject(GameObject gameObject) => DestroySafely(gameObject);

        internal static Component AddComponent(GameObject gameObject, Type type)
        {
            return Undo.AddComponent(gameObject, type);
        }

        internal static T AddComponent<T>(GameObject gameObject) where T : Component
        {
            return Undo.AddComponent<T>(gameObject);
        }

        internal static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            T existing = gameObject.GetComponent<T>();
            return existing != null ? existing : AddComponent<T>(gameObject);
        }

        internal static T AddNimbleComponent<T>(GameObject gameObject) where T : Component => AddComponent<T>(gameObject);

        /// <summary>
        /// Puts the child under the new parent as an undoable step (as Undo.SetTransformParent
        /// does): the child's place is recorded, then it is reparented keeping its world pose.
        /// </summary>
        internal static void Deprecated_BeginObjectMutation(Transform target, Transform parent, string name)
        {
            Undo.RecordObject(target, name);
            target.SetParent(parent, true);
        }

        internal static void Deprecated_RenameObject(GameObject gameObject, string name)
        {
            Undo.RecordObject(gameObject, name);
            gameObject.name = name;
        }

        /// <summary>
        /// Unpacks the outermost prefab instance the object belongs to, with its nested ones.
        /// </summary>
        internal static void Deprecated_BreakPrefabInstanceInHierarchy(GameObject gameObject)
        {
            GameObject root = PrefabUtility.GetOutermostPrefabInstanceRoot(gameObject);
            PrefabUtility.UnpackPrefabInstance(root != null ? root : gameObject, PrefabUnpackMode.Completely, InteractionMode.AutomatedAction);
        }

        /// <summary>
        /// A new scene instance of the prefab asset the object belongs to (its root), as an
        /// undoable creation.
        /// </summary>
        internal static GameObject Deprecated_CloneOutermostToScene(GameObject gameObject)
        {
            GameObject instance = PrefabUtility.InstantiatePrefab(gameObject.transform.root.gameObject) as GameObject;
            if (instance != null)
            {
                Undo.RegisterCreatedObjectUndo(instance, instance.name);
            }

            return instance;
        }

        /// <summary>
        /// Destroys any object, a component as well as a game object, as an undoable step.
        /// </summary>
        internal static void DestroySafely(Object target)
        {
            if (target == null)
            {
                return;
            }

            Undo.DestroyObjectImmediate(target);
        }

        /// <summary>
        /// Drops the undo history of an object that only lives for the current step.
        /// </summary>
        internal static void Sanitize(Object target)
        {
            if (target != null)
            {
                Undo.ClearUndo(target);
            }
        }

        internal static void NameAsset(Object asset, string name)
        {
            if (asset != null)
            {
                asset.name = name;
            }
        }
    }
}
