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
        internal static void DestroyGameObject(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return;
            }

            Undo.DestroyObjectImmediate(gameObject);
        }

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
            return existing != null ? existing : Undo.AddComponent<T>(gameObject);
        }

        internal static T AddNimbleComponent<T>(GameObject gameObject) where T : Component
        {
            return Undo.AddComponent<T>(gameObject);
        }

        /// <summary>
        /// Records the particle system and its renderer for undo under the given name and pauses
        /// it, so the settings written next land on a system that is not simulating.
        /// </summary>
        internal static void WhilePaused(ParticleSystem particleSystem, string name)
        {
            Undo.RecordObject(particleSystem, name);
            ParticleSystemRenderer renderer = particleSystem.GetComponent<ParticleSystemRenderer>();
            if (renderer != null)
            {
                Undo.RecordObject(renderer, name);
            }

            particleSystem.Pause();
        }

        /// <summary>
        /// Ends the pause WhilePaused began: with paused false a paused system plays again.
        /// </summary>
        internal static void DisableOnPaused(ParticleSystem particleSystem, bool paused)
        {
            if (!paused && particleSystem.isPaused)
            {
                particleSystem.Play();
            }
        }
    }
}
