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
        internal static bool HasSkinnedRenderer(GameObject d) =>
            d != null && d.GetComponentInChildren<SkinnedMeshRenderer>(includeInactive: true) != null;

        /// <summary>
        /// True only when some renderer has skeleton data, either a root bone or a non-empty bones
        /// array. A renderer that has just a mesh does not count.
        /// </summary>
        internal static bool HasSkinnedBones(GameObject d)
        {
            if (d == null)
            {
                return false;
            }

            foreach (SkinnedMeshRenderer f in d.GetComponentsInChildren<SkinnedMeshRenderer>(includeInactive: true))
            {
                if (f.rootBone != null)
                {
                    return true;
                }

                if (f.bones != null && f.bones.Length > 0)
                {
                        return true;
                }
            }

            return false;
        }
        internal static SkinnedMeshRenderer FindSkinnedRenderer(GameObject d)
        {
            if (d == null)
            {
                return null;
            }

            SkinnedMeshRenderer[] e = d.GetComponentsInChildren<SkinnedMeshRenderer>(includeInactive: true);
            // Prefers the first renderer that actually has a mesh and falls back to the first
            // renderer of any kind. Returns null when the hierarchy has no skinned renderer.
            return (from _ in e
                    where _.sharedMesh != null
                    select _).FirstOrDefault() ?? e.FirstOrDefault();
        }

        internal static SkinnedMeshRenderer GetOrAddSkinnedRenderer(GameObject d)
        {
            if (d == null)
            {
                return null;
            }
            // Only the object itself is checked, not its children, so a skinned child never stops
            // a new renderer from being added here.
            SkinnedMeshRenderer e = d.GetComponent<SkinnedMeshRenderer>();
            return e != null ? e : ObjectUtility.AddComponent<SkinnedMeshRenderer>(d);
        }

        internal static void CopySkinnedMesh(SkinnedMeshRenderer d, SkinnedMeshRenderer e)
        {
            if ((UnityEngine.Object)d == null || (UnityEngine.Object)e == null)
            {
                return;
            }

            // Undo is recorded before any assignment so the whole copy reverts as a single step.
            ObjectUtility.RecordUndo(e, StringTable.hh());
            e.sharedMesh = d.sharedMesh;
            e.bones = d.bones;
            // Without a source root bone, the first bone stands in. The root stays null only when
            // the source has neither.
            e.rootBone = d.rootBone ?? ((d.bones != null && d.bones.Length > 0) ? d.bones[0] : null);
            e.localBounds = d.localBounds;
            // An empty source material list leaves the target's existing materials in place.
            if (d.sharedMaterials != null && d.sharedMaterials.Length > 0)
            {
                e.sharedMaterials = d.sharedMaterials;
            }
            ObjectUtility.MarkDirty(e, false);
        }

        /// <summary>
        /// Walks up from <paramref name="d"/> and returns the topmost ancestor that sits
        /// directly below <paramref name="e"/> (or has no parent), or null when that
        /// ancestor is <paramref name="e"/> itself.
        /// </summary>
        internal static Transform FindChildUnderAncestor(Transform d, Transform e)
        {
            if ((UnityEngine.Object)d == null || (UnityEngine.Object)e == null)
            {
                return null;
            }

            // If e is not an ancestor of d, the loop runs up to the scene root and returns that
            // root rather than null.
            while (d != e && d.parent != null && d.parent != e)
            {
                d = d.parent;
            }
            // Null only when d and e are the same transform.
            return d != e ? d : null;
        }

        internal static bool ReparentBones(SkinnedMeshRenderer d, Transform e, Transform f)
        {
            if (d == null || e == null || f == null)
            {
                return false;
            }

            // Several bones usually resolve to the same top-level child. The set makes sure each
            // one is cleaned and reparented only once.
            HashSet<Transform> g = new HashSet<Transform>();

            // Try every bone first
            if (d.bones != null)
            {
                foreach (Transform t in d.bones)
                {
                    Transform j = FindChildUnderAncestor(t, e);
                    if (j != null)
                    {
                        g.Add(j);
                    }
                }
            }

            // Try rootBone
            if (g.Count == 0)
            {
                // Runs only when no bone resolved. With no root bone and no bones the argument is
                // null, and the lookup then yields null.
                Transform k = FindChildUnderAncestor(d.rootBone ?? d.bones?.FirstOrDefault(), e);
                if (k != null)
                {
                    g.Add(k);
                }
            }

            // Last resort: look for a child whose name matches
            if (g.Count == 0)
            {
                Transform r = e.Find(StringTable.hI()) ??
                              e.GetComponentsInChildren<Transform>(true)
                               .FirstOrDefault(_ => _.name.IndexOf(StringTable.aal(), StringComparison.OrdinalIgnoreCase) >= 0);
                // r may be null when neither name lookup matches. The helper returns null for that
                // case.
                Transform l = FindChildUnderAncestor(r, e);
                if (l != null)
                {
                    g.Add(l);
                }
            }

            if (g.Count == 0)
            {
                return false;
            }

            foreach (Transform s in g)
            {
                // Cleanup runs before the reparent. SetParent with worldPositionStays true keeps
                // each subtree's world pose.
                DestroyHierarchyComponents(s);
                s.SetParent(f, true);
                ObjectUtility.RegisterObjectUndo(s.gameObject, StringTable.hi());
            }

            // Only the first collected transform and its first child are zeroed locally. Any
            // others keep the world position kept by SetParent.
            Transform first = g.First();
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
        internal static void AssignMatchingAvatar(GameObject d, SkinnedMeshRenderer e)
        {
            if ((UnityEngine.Object)d == null || (UnityEngine.Object)e == null)
            {
                return;
            }

            Animator f = FindAnimator(d);

            // An avatar that is already set is never overwritten, and nothing happens when no
            // Animator is found.
            if ((UnityEngine.Object)f == null || (UnityEngine.Object)f.avatar != (UnityEngine.Object)null)
            {
                return;
            }

            // The avatar is looked up from the mesh's asset path, so meshes that are not assets
            // get no avatar.
            string g = (UnityEngine.Object)e.sharedMesh != (UnityEngine.Object)null
                ? AssetDatabase.GetAssetPath((UnityEngine.Object)e.sharedMesh)
                : string.Empty;
            if (string.IsNullOrWhiteSpace(g))
            {
                return;
            }

            Avatar h = AnimationClipProvider.LoadAvatarFromPath(g);
            if ((UnityEngine.Object)h == (UnityEngine.Object)null)
            {
                return;
            }

            ObjectUtility.RecordUndo(f, StringTable.hJ());
            f.avatar = h;
            ObjectUtility.MarkDirty(f, false);
        }

        private static Animator FindAnimator(GameObject d)
        {
            if ((UnityEngine.Object)d == (UnityEngine.Object)null)
            {
                return null;
            }

            Animator f = d.GetComponent<Animator>();
            if ((UnityEngine.Object)f != (UnityEngine.Object)null)
            {
                return f;
            }

            // Excludes d itself, since its own Animator was already checked above.
            f = d.GetComponentsInChildren<Animator>(true).FirstOrDefault(_ => _ != null && _.gameObject != d);

            if ((UnityEngine.Object)f != (UnityEngine.Object)null)
            {
                return f;
            }

            // Only the direct parent is tried, not higher ancestors.
            return (UnityEngine.Object)d.transform.parent == (UnityEngine.Object)null
                ? null
                : d.transform.parent.GetComponent<Animator>();
        }

        /// <summary>
        /// Applies the object cleanup to every transform, game object and component
        /// in the hierarchy below <paramref name="d"/>.
        /// </summary>
        internal static void DestroyHierarchyComponents(Transform d)
        {
            if ((UnityEngine.Object)d == null)
            {
                return;
            }

            // The result includes d itself and inactive descendants. Each transform, its
            // GameObject and every non-null component are passed to cleanup.
            foreach (Transform f in d.GetComponentsInChildren<Transform>(true))
            {
                if ((UnityEngine.Object)f == null)
                {
                    continue;
                }

                ObjectUtility.DestroySafely((UnityEngine.Object)f);

                if ((UnityEngine.Object)f.gameObject != (UnityEngine.Object)null)
                {
                    ObjectUtility.DestroySafely((UnityEngine.Object)f.gameObject);
                }

                Component[] components = f.GetComponents<Component>();
                for (int i = 0; i < components.Length; i++)
                {
                    if ((UnityEngine.Object)components[i] != (UnityEngine.Object)null)
                    {
                        ObjectUtility.DestroySafely((UnityEngine.Object)components[i]);
                    }
                }
            }
        }
    }
}
