using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEditor;
using AnimatorExport;
using Execution;
using Localization;

namespace Common
{
    /// <summary>
    /// Utility helpers for working with <see cref="SkinnedMeshRenderer"/> instances
    /// and the transforms they reference.
    /// </summary>
    internal static class SkinnedMeshUtils
    {
        /// <summary>
        /// Counts renderers on inactive children too, so a disabled skinned child still reports
        /// true.
        /// </summary>
        internal static bool HasSkinnedRenderer(GameObject gameObject) =>
            gameObject != null && gameObject.GetComponentInChildren<SkinnedMeshRenderer>(includeInactive: true) != null;

        /// <summary>
        /// True only when some renderer has skeleton data, either a root bone or a non-empty bones
        /// array. A renderer that has just a mesh does not count.
        /// </summary>
        internal static bool HasSkinnedBones(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return false;
            }

            foreach (SkinnedMeshRenderer renderer in gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(includeInactive: true))
            {
                if (renderer.rootBone != null)
                {
                    return true;
                }

                if (renderer.bones != null && renderer.bones.Length > 0)
                {
                        return true;
                }
            }

            return false;
        }
        internal static SkinnedMeshRenderer FindSkinnedRenderer(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return null;
            }

            SkinnedMeshRenderer[] renderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(includeInactive: true);
            // Prefers the first renderer that actually has a mesh and falls back to the first
            // renderer of any kind. Returns null when the hierarchy has no skinned renderer.
            return (from _ in renderers
                    where _.sharedMesh != null
                    select _).FirstOrDefault() ?? renderers.FirstOrDefault();
        }

        internal static SkinnedMeshRenderer GetOrAddSkinnedRenderer(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return null;
            }
            // Only the object itself is checked, not its children, so a skinned child never stops
            // a new renderer from being added here.
            SkinnedMeshRenderer renderer = gameObject.GetComponent<SkinnedMeshRenderer>();
            return renderer != null ? renderer : ObjectUtility.AddComponent<SkinnedMeshRenderer>(gameObject);
        }

        internal static void CopySkinnedMesh(SkinnedMeshRenderer source, SkinnedMeshRenderer target)
        {
            if (source == null || target == null)
            {
                return;
            }

            // Undo is recorded before any assignment so the whole copy reverts as a single step.
            ObjectUtility.RecordUndo(target, StringTable.hh());
            target.sharedMesh = source.sharedMesh;
            target.bones = source.bones;
            // Without a source root bone, the first bone stands in. The root stays null only when
            // the source has neither.
            target.rootBone = source.rootBone ?? ((source.bones != null && source.bones.Length > 0) ? source.bones[0] : null);
            target.localBounds = source.localBounds;
            // An empty source material list leaves the target's existing materials in place.
            if (source.sharedMaterials != null && source.sharedMaterials.Length > 0)
            {
                target.sharedMaterials = source.sharedMaterials;
            }
            ObjectUtility.MarkDirty(target, false);
        }

        /// <summary>
        /// Walks up from <paramref name="start"/> and returns the topmost ancestor that sits
        /// directly below <paramref name="ancestor"/> (or has no parent), or null when that
        /// ancestor is <paramref name="ancestor"/> itself.
        /// </summary>
        internal static Transform FindChildUnderAncestor(Transform start, Transform ancestor)
        {
            if (start == null || ancestor == null)
            {
                return null;
            }

            // If ancestor is not an ancestor of start, the loop runs up to the scene root and
            // returns that root rather than null.
            while (start != ancestor && start.parent != null && start.parent != ancestor)
            {
                start = start.parent;
            }
            // Null only when start and ancestor are the same transform.
            return start != ancestor ? start : null;
        }

        internal static bool ReparentBones(SkinnedMeshRenderer renderer, Transform sourceRoot, Transform newParent)
        {
            if (renderer == null || sourceRoot == null || newParent == null)
            {
                return false;
            }

            // Several bones usually resolve to the same top-level child. The set makes sure each
            // one is cleaned and reparented only once.
            HashSet<Transform> boneRoots = new HashSet<Transform>();

            // Try every bone first
            if (renderer.bones != null)
            {
                foreach (Transform t in renderer.bones)
                {
                    Transform boneRoot = FindChildUnderAncestor(t, sourceRoot);
                    if (boneRoot != null)
                    {
                        boneRoots.Add(boneRoot);
                    }
                }
            }

            // Try rootBone
            if (boneRoots.Count == 0)
            {
                // Runs only when no bone resolved. With no root bone and no bones the argument is
                // null, and the lookup then yields null.
                Transform rootBoneRoot = FindChildUnderAncestor(renderer.rootBone ?? renderer.bones?.FirstOrDefault(), sourceRoot);
                if (rootBoneRoot != null)
                {
                    boneRoots.Add(rootBoneRoot);
                }
            }

            // Last resort: look for a child whose name matches
            if (boneRoots.Count == 0)
            {
                Transform namedChild = sourceRoot.Find(StringTable.hI()) ??
                              sourceRoot.GetComponentsInChildren<Transform>(true)
                               .FirstOrDefault(_ => _.name.IndexOf(StringTable.aal(), StringComparison.OrdinalIgnoreCase) >= 0);
                // namedChild may be null when neither name lookup matches. The helper returns null for that
                // case.
                Transform namedChildRoot = FindChildUnderAncestor(namedChild, sourceRoot);
                if (namedChildRoot != null)
                {
                    boneRoots.Add(namedChildRoot);
                }
            }

            if (boneRoots.Count == 0)
            {
                return false;
            }

            foreach (Transform root in boneRoots)
            {
                // Cleanup runs before the reparent. SetParent with worldPositionStays true keeps
                // each subtree's world pose.
                DestroyHierarchyComponents(root);
                root.SetParent(newParent, true);
                ObjectUtility.RegisterObjectUndo(root.gameObject, StringTable.hi());
            }

            // Only the first collected transform and its first child are zeroed locally. Any
            // others keep the world position kept by SetParent.
            Transform first = boneRoots.First();
            first.localPosition = Vector3.zero;
            if (first.childCount > 0)
            {
                first.GetChild(0).localPosition = Vector3.zero;
            }

            return true;
        }

        /// <summary>
        /// Ensures the target object has an Animator with an appropriate avatar configured.
        /// </summary>
        internal static void AssignMatchingAvatar(GameObject target, SkinnedMeshRenderer renderer)
        {
            if (target == null || renderer == null)
            {
                return;
            }

            Animator animator = FindAnimator(target);

            // An avatar that is already set is never overwritten, and nothing happens when no
            // Animator is found.
            if (animator == null || animator.avatar != null)
            {
                return;
            }

            // The avatar is looked up from the mesh's asset path, so meshes that are not assets
            // get no avatar.
            string meshPath = renderer.sharedMesh != null
                ? AssetDatabase.GetAssetPath(renderer.sharedMesh)
                : string.Empty;
            if (string.IsNullOrWhiteSpace(meshPath))
            {
                return;
            }

            Avatar avatar = AnimationClipProvider.LoadAvatarFromPath(meshPath);
            if (avatar == null)
            {
                return;
            }

            ObjectUtility.RecordUndo(animator, StringTable.hJ());
            animator.avatar = avatar;
            ObjectUtility.MarkDirty(animator, false);
        }

        private static Animator FindAnimator(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return null;
            }

            Animator animator = gameObject.GetComponent<Animator>();
            if (animator != null)
            {
                return animator;
            }

            // Excludes gameObject itself, since its own Animator was already checked above.
            animator = gameObject.GetComponentsInChildren<Animator>(true).FirstOrDefault(_ => _ != null && _.gameObject != gameObject);

            if (animator != null)
            {
                return animator;
            }

            // Only the direct parent is tried, not higher ancestors.
            return gameObject.transform.parent == null
                ? null
                : gameObject.transform.parent.GetComponent<Animator>();
        }

        /// <summary>
        /// Applies the object cleanup to every transform, game object and component
        /// in the hierarchy below <paramref name="root"/>.
        /// </summary>
        internal static void DestroyHierarchyComponents(Transform root)
        {
            if (root == null)
            {
                return;
            }

            // The result includes root itself and inactive descendants. Each transform, its
            // GameObject and every non-null component are passed to cleanup.
            foreach (Transform node in root.GetComponentsInChildren<Transform>(true))
            {
                if (node == null)
                {
                    continue;
                }

                ObjectUtility.DestroySafely(node);

                if (node.gameObject != null)
                {
                    ObjectUtility.DestroySafely(node.gameObject);
                }

                Component[] components = node.GetComponents<Component>();
                for (int i = 0; i < components.Length; i++)
                {
                    if (components[i] != null)
                    {
                        ObjectUtility.DestroySafely(components[i]);
                    }
                }
            }
        }
    }
}
