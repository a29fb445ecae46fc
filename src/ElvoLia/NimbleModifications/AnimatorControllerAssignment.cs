/*
 * Applies a stored AnimatorController modification to a controller asset identified by a registry
 * id. Apply resolves the asset path through the owner ticket's file registry. If the id is
 * unknown, it builds a new path and registers it under that id. It then loads or creates the
 * controller, applies the modification and records what it did in two flags. Execute later uses
 * the created-flag and the same registry entry to delete a controller that Apply created, so it
 * depends on Apply having run first. Revert and Preview change nothing.
 */
using System;
using AnimatorExport;
using App.AssetPaths;
using Execution;
using Newtonsoft.Json;
using ElvoLia.Animations;
using ElvoLia.Tickets;
using UnityEditor;
using UnityEditor.Animations;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.NimbleModifications
{
    [Serializable]
    internal class AnimatorControllerAssignment : IModificationHandler
    {
        #region Properties

        /// <summary>
        /// Registry id of the controller file. When the id is not registered yet, Apply also uses
        /// it as the name of the folder that holds the new controller.
        /// </summary>
        [JsonProperty("TargetId"), SerializeField]
        internal string targetAnimatorControllerId;

        /// <summary>
        /// Set by Apply only when the id was already registered and the modification was applied.
        /// CanRevert returns this flag.
        /// </summary>
        [JsonProperty("ModifiedExistingController"), SerializeField]
        internal bool modifiedExistingController;

        /// <summary>
        /// Set by Apply whenever no controller could be loaded at the resolved path and one was
        /// created, even if the id was registered. Execute deletes the asset only while this is
        /// true.
        /// </summary>
        [JsonProperty("CreatedNewController"), SerializeField]
        internal bool createdNewController;

        [JsonProperty("AnimControllerModification"), SerializeField]
        internal AnimatorControllerModification animControllerModification;

        #endregion

        internal AnimatorControllerAssignment(string targetAnimatorControllerId, AnimatorControllerModification animControllerModification)
        {
            // Both flags start false, so CanRevert is false and Execute deletes nothing until
            // Apply has run.
            this.targetAnimatorControllerId = targetAnimatorControllerId;
            this.modifiedExistingController = false;
            this.createdNewController = false;
            this.animControllerModification = animControllerModification;
        }

        internal AnimatorControllerAssignment(AnimatorControllerAssignment source)
        {
            // A null source yields an empty id and an empty modification instead of null fields.
            if (source == null)
            {
                targetAnimatorControllerId = string.Empty;
                modifiedExistingController = false;
                createdNewController = false;
                animControllerModification = new AnimatorControllerModification();
                return;
            }

            targetAnimatorControllerId = source.targetAnimatorControllerId;
            modifiedExistingController = source.modifiedExistingController;
            createdNewController = source.createdNewController;
            // The modification is rebuilt through its copy constructor, so the copy and the source
            // do not share one modification object.
            animControllerModification = new AnimatorControllerModification(source.animControllerModification);
        }

        /// <summary>
        /// Restores both flags as saved, so an Execute after reload can still delete a controller
        /// that Apply created before the assignment was serialised.
        /// </summary>
        [JsonConstructor]
        internal AnimatorControllerAssignment(
            [JsonProperty("TargetId")] string targetAnimatorControllerId,
            [JsonProperty("ModifiedExistingController")] bool modifiedExistingController,
            [JsonProperty("CreatedNewController")] bool createdNewController,
            [JsonProperty("AnimControllerModification")] AnimatorControllerModification animControllerModification)
        {
            this.targetAnimatorControllerId = targetAnimatorControllerId;
            this.modifiedExistingController = modifiedExistingController;
            this.createdNewController = createdNewController;
            this.animControllerModification = animControllerModification;
        }

        public ModificationResult Revert(ExecutionContext arg)
        {
            return ModificationResult.NOTHING_CHANGED;
        }

        ModificationResult IModificationHandler.Preview(ExecutionContext arg)
        {
            return ModificationResult.NOTHING_CHANGED;
        }

        public bool CanApply(ExecutionContext arg)
        {
            // Apply is only worthwhile when the modification has something to apply.
            return animControllerModification.HasModifications();
        }

        public bool CanRevert(ExecutionContext arg)
        {
            return modifiedExistingController;
        }

        public ModificationResult Apply(ExecutionContext arg)
        {
            try
            {
                string assetPath;
                NimbleRegistryEntry? entry = arg.OwnerTicket.registry.FileRegistry.GetById(targetAnimatorControllerId);

                bool isOverriding = false;
                // An unknown id gets a new path: the thumbnail folder, the controllers folder, the
                // id and the file name, joined with the folder separator.
                if (entry == null)
                {
                    string fileName = Constants.AnimationContollerExtention;
                    assetPath = arg.Registry.GetThumbnailFolder() + Constants.FOLDERSLASH + Constants.AnimationContollersFolder + Constants.FOLDERSLASH + targetAnimatorControllerId + Constants.FOLDERSLASH + fileName;
                    string canonPath = AssetPathManager.ResolveFullPath(assetPath);
                    // The full path is registered under the same id before the asset exists,
                    // because Execute later looks the file up by this id.
                    arg.OwnerTicket.registry.FileRegistry.AddFileWithId(canonPath, fileName, targetAnimatorControllerId);
                }
                else
                {
                    isOverriding = true;
                    assetPath = AssetPathManager.ToAssetPath(entry.FullFilePath);
                }

                var newController =
                    AssetDatabase.LoadAssetAtPath<UnityEditor.Animations.AnimatorController>(assetPath);

                // A missing asset at either a new or a registered path is created here.
                if (newController == null)
                {
                    newController = AnimatorController.CreateAnimatorControllerAtPath(assetPath);
                    createdNewController = true;
                }

                if (newController != null)
                {
                    animControllerModification.Apply(newController,
                        arg.OwnerTicket.registry);

                    // Only a controller that was already in the registry counts as modified.
                    if (isOverriding)
                    {
                        modifiedExistingController = true;
                    }

                    return ModificationResult.OBJECT_MODIFIED;
                }
            }
            catch (Exception e)
            {
                // Any failure while resolving, creating or modifying is logged and reported as no
                // change. Flags set before the failure stay set.
                Logger.LogNote($"[AnimatorControllerAssignment Exception]: {e}");
                return ModificationResult.NOTHING_CHANGED;
            }
            return ModificationResult.NOTHING_CHANGED;
        }

        public ModificationResult Execute(ExecutionContext arg)
        {
            if (createdNewController)
            {
                // Execute resolves the path again from the registry entry for the id rather than
                // storing it, and removes that asset from the project.
                AssetDatabase.DeleteAsset(AssetPathManager.ToAssetPath(arg.OwnerTicket.registry.FileRegistry.GetById(targetAnimatorControllerId).FullFilePath));
                return ModificationResult.OBJECT_MODIFIED;
            }
            return ModificationResult.NOTHING_CHANGED;
        }

        internal void ResetFlags()
        {
            modifiedExistingController = false;
            createdNewController = false;
        }
    }
}
