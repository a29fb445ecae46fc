/*
 * Describes one component change on a target object: the component's type name and parallel lists
 * of property names and values, plus flags recording what was done. Revert does the work. It
 * either destroys the named component or hands the assignment to
 * ObjectPathAccessor.AssignComponent, setting the flags from its result. Execute undoes part of it
 * by deleting recorded AnimatorController copies and removing a component that Revert added, then
 * clears the flags. Preview handles only a MeshRenderer whose material-like property names a
 * registry block, and applies that block's cut mesh to the object's MeshFilter. Apply does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AnimatorExport;
using App.AssetPaths;
using App.Config;
using Execution;
using Newtonsoft.Json;
using ElvoLia.Assets;
using UnityEditor;
using UnityEngine;

namespace ElvoLia.NimbleModifications
{
    [Serializable]
    internal class ComponentAssignment : IModificationHandler
    {
        #region Properties

        /// <summary>
        /// Component type name. It is passed to GetComponent(string) and to ObjectPathAccessor for
        /// adding or removing the component; CanApply requires it to be non-empty.
        /// </summary>
        [JsonProperty("Name_CA"), SerializeField]
        internal string Name;

        /// <summary>
        /// Set by Revert when AssignComponent returns 1. Execute uses it to know that the component
        /// should be removed again.
        /// </summary>
        [JsonProperty("NewComponentAdded_CA"), SerializeField]
        internal bool NewComponentAdded;

        [JsonProperty("ComponentWasRemoved_CA"), SerializeField]
        internal bool ComponentWasRemoved;

        /// <summary>
        /// Selects removal mode: Revert destroys the component, Execute removes nothing, and
        /// Preview does nothing.
        /// </summary>
        [JsonProperty("RemoveComponent_CA"), SerializeField]
        internal bool RemoveComponent;

        [JsonProperty("HasModifiedComponent_CA"), SerializeField]
        internal bool HasModifiedComponent;

        /// <summary>
        /// Parallel to PropertyValues by index: the name at position i belongs to the value at
        /// position i.
        /// </summary>
        [JsonProperty("PropertyNames_CA"), SerializeField]
        internal List<string> PropertyNames;

        [JsonProperty("PropertyValues_CA"), SerializeField]
        internal List<string> PropertyValues;

        /// <summary>
        /// Project-relative paths of <c>AnimatorController</c> copies that belong to this
        /// assignment. They are deleted again, and the list cleared, when the assignment is
        /// executed.
        /// </summary>
        [JsonProperty("CreatedAnimCtrlAssetPaths_CA"), SerializeField]
        internal List<string> CreatedAnimCtrlAssetPaths;

        #endregion

        internal ComponentAssignment()
        {
            Name = string.Empty;
            NewComponentAdded = false;
            ComponentWasRemoved = false;
            RemoveComponent = false;
            HasModifiedComponent = false;
            PropertyNames = new List<string>();
            PropertyValues = new List<string>();
            CreatedAnimCtrlAssetPaths = new List<string>();
        }

        /// <summary>
        /// Lists are copied, so editing the copy's lists leaves the source unchanged. A null path
        /// list becomes an empty list.
        /// </summary>
        internal ComponentAssignment(ComponentAssignment assignment)
        {
            Name = assignment.Name;
            NewComponentAdded = assignment.NewComponentAdded;
            ComponentWasRemoved = assignment.ComponentWasRemoved;
            RemoveComponent = assignment.RemoveComponent;
            HasModifiedComponent = assignment.HasModifiedComponent;
            PropertyNames = new List<string>(assignment.PropertyNames);
            PropertyValues = new List<string>(assignment.PropertyValues);
            CreatedAnimCtrlAssetPaths = assignment.CreatedAnimCtrlAssetPaths != null
                ? new List<string>(assignment.CreatedAnimCtrlAssetPaths)
                : new List<string>();
        }

        /// <summary>
        /// Lists are taken as given without copying. CreatedAnimCtrlAssetPaths may be null here,
        /// which is why Execute and CanRevert test it with a pattern that also rejects null.
        /// </summary>
        [JsonConstructor]
        internal ComponentAssignment(
            [JsonProperty("Name_CA")] string name,
            [JsonProperty("NewComponentAdded_CA")] bool newComponentAdded,
            [JsonProperty("ComponentWasRemoved_CA")] bool componentWasRemoved,
            [JsonProperty("RemoveComponent_CA")] bool removeComponent,
            [JsonProperty("HasModifiedComponent_CA")] bool hasModifiedComponent,
            [JsonProperty("PropertyNames_CA")] List<string> propertyNames,
            [JsonProperty("PropertyValues_CA")] List<string> propertyValues,
            [JsonProperty("CreatedAnimCtrlAssetPaths_CA")] List<string> createdAnimCtrlAssetPaths)
        {
            Name = name;
            NewComponentAdded = newComponentAdded;
            ComponentWasRemoved = componentWasRemoved;
            RemoveComponent = removeComponent;
            HasModifiedComponent = hasModifiedComponent;
            PropertyNames = propertyNames;
            PropertyValues = propertyValues;
            CreatedAnimCtrlAssetPaths = createdAnimCtrlAssetPaths;
        }
        
        /// <summary>
        /// RemoveComponent is left alone because it describes the requested change, not its
        /// outcome.
        /// </summary>
        internal void ResetChangeFlags()
        {
            NewComponentAdded = false;
            ComponentWasRemoved = false;
            HasModifiedComponent = false;
        }

        ModificationResult IModificationHandler.Execute(ExecutionContext arg)
        {
            bool changed = false;

            // Delete any AnimatorController copies recorded for this assignment.
            if (CreatedAnimCtrlAssetPaths is { Count: > 0 })
            {
                foreach (string copiedPath in CreatedAnimCtrlAssetPaths)
                {
                    // Each recorded path is deleted first, and the list is then cleared so a
                    // second Execute deletes nothing.
                    AssetPathManager.DeleteAssetAt(copiedPath, false);
                }

                CreatedAnimCtrlAssetPaths.Clear();
                changed = true;
            }

            // Only a component that Revert added is removed again. A component destroyed in
            // removal mode is not restored here.
            if (NewComponentAdded && !RemoveComponent)
            {
                if (arg?.SourceObject != null)
                {
                    int rs = ObjectPathAccessor.RemoveComponentFromObject(Name, arg.SourceObject);
                    ResetChangeFlags();
                    // The outcome counts as a change only when the removal call returns 1. Without
                    // a source object, only the asset deletions above can count.
                    changed = rs == 1;
                }
            }

            ResetChangeFlags();

            return changed ? ModificationResult.OBJECT_MODIFIED : ModificationResult.NOTHING_CHANGED;
        }

        bool IModificationHandler.CanRevert(ExecutionContext arg)
        {
            // Reverting is possible when any outcome flag is set or copies are still recorded.
            // Execute clears all of these.
            return NewComponentAdded || ComponentWasRemoved || HasModifiedComponent
                    || (CreatedAnimCtrlAssetPaths is { Count: > 0 });
        }

        bool IModificationHandler.CanApply(ExecutionContext arg)
        {
            return !string.IsNullOrEmpty(Name);
        }

        ModificationResult IModificationHandler.Apply(ExecutionContext action)
        {
            return ModificationResult.NOTHING_CHANGED;
        }

        ModificationResult IModificationHandler.Revert(ExecutionContext arg)
        {
            // Removal mode destroys the first component matching Name. Without one, nothing
            // happens but the result still reports a modification.
            if (RemoveComponent)
            {
                var component = arg.SourceObject.GetComponent(Name);
                if (component != null)
                {
                    // The component is destroyed immediately, so it is gone before the method
                    // returns.
                    GameObject.DestroyImmediate(component);
                    ComponentWasRemoved = true;
                }
            }
            else
            {
                // Return value 1 means a component was added and 0 means an existing one was
                // modified. Any other value leaves both flags false.
                int rs = ObjectPathAccessor.AssignComponent(arg.OwnerTicket.registry, this, arg.SourceObject);

                NewComponentAdded = rs == 1;
                HasModifiedComponent = rs == 0;
            }

            // OBJECT_MODIFIED is reported on every path, whatever the calls above did.
            return ModificationResult.OBJECT_MODIFIED;
        }

        ModificationResult IModificationHandler.Preview(ExecutionContext arg)
        {
            // Preview is limited to adding or modifying a MeshRenderer, with the name compared
            // case-insensitively.
            if (RemoveComponent || arg.SourceObject == null ||
                !Name.Equals("MeshRenderer", StringComparison.OrdinalIgnoreCase))
            {
                return ModificationResult.NOTHING_CHANGED;
            }

            // Example: names ["x", P] with values ["a", "b"], where P matches either constant,
            // gives index 1. Its value "b" is then looked up as a block id.
            int materialIndex = PropertyNames.FindIndex(static name =>
                name != null &&
                (name.Equals(Constants.PropertyModificationPropertyName, StringComparison.OrdinalIgnoreCase) ||
                 name.Equals(Constants.PropertyModificationName, StringComparison.OrdinalIgnoreCase)));

            // The index must also be in range of PropertyValues, because the two lists may differ
            // in length.
            if (materialIndex < 0 || materialIndex >= PropertyValues.Count)
            {
                return ModificationResult.NOTHING_CHANGED;
            }

            string mesh = PropertyValues[materialIndex]?.Trim();
            if (string.IsNullOrWhiteSpace(mesh))
            {
                return ModificationResult.NOTHING_CHANGED;
            }

            if (!arg.OwnerTicket.registry.TryGetBlock(mesh, out NimbleBlock? block) || block == null)
            {
                return ModificationResult.NOTHING_CHANGED;
            }

            var assignMesh = arg.SourceObject.GetComponent<MeshFilter>();

            // The cut mesh needs a MeshFilter that already holds a shared mesh.
            if (assignMesh == null || assignMesh.sharedMesh == null)
            {
                return ModificationResult.NOTHING_CHANGED;
            }

            block.GetCutMesh(arg.OwnerTicket.registry, assignMesh);
            return ModificationResult.OBJECT_MODIFIED;
        }

        public override string ToString()
        {
            // Example: Name "Light", 2 names, 2 values, RemoveComponent true and NewComponentAdded
            // false gives "Light - 2 - 2 RemoveComp " with a trailing space.
            string removeComponentStr = RemoveComponent ? "RemoveComp" : "" ;
            string assignCompStr = NewComponentAdded ? "AssignComp" : "";
            return $"{Name} - {PropertyNames.Count} - {PropertyValues.Count} {removeComponentStr} {assignCompStr}";
        }
    }
}
