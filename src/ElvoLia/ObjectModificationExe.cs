/*
 * Runs a tree of object modifications (create, delete or edit a scene object plus its component,
 * script, terrain and particle assignments) through a fixed series of phases, each gated by a bit
 * in CompletedExecutionPhases so a phase runs only once and only after every lower bit is set.
 * Each phase method resolves its target GameObject through GetTargetGameObject, which checks the
 * local cache, then the tracker's ExeId map, then the ticket registry, and writes any hit back to
 * both caches. Phase work is wrapped in undo groups whose indices are kept in UndoGroupIndices, so
 * CountEntries can later revoke everything from the earliest group. Children are stored as nested
 * instances and most phases recurse into them with undo tracking off, so their changes fall into
 * the parent's group. The four typed assignment lists are exposed as one concatenated read-only
 * view that reads the live lists.
 */
using System;
using ElvoLia;
using System.Collections.Generic;
using System.Linq;
using ElvoLia.Interactors;
using UnityEngine;
using ElvoLia.NimbleModifications;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using Execution;
using AnimatorExport;
using App.AssetPaths;
using App.Config;
using App.Factories;
using TicketProcessing;

namespace ElvoLia
{
    /// <summary>
    /// One node of the modification tree, stored in both Unity serialization and JSON; the "_PME"
    /// JSON keys must match the parameter names on the JSON constructor, or those values come in as
    /// null or default.
    /// </summary>
    [Serializable]
    internal class ObjectModificationExe : IObjectLocator
    {
        /// <summary>
        /// Identity of this node: a fresh GUID from the main constructor, carried over unchanged by
        /// the copy constructor, and used as the key into the tracker's GameObject map.
        /// </summary>
        [JsonProperty("ExeId_PME")] [SerializeField] internal string ExeId;
        /// <summary>
        /// Drives branching throughout: CREATE and DELETE_AFTER_CUT count as create-like, and
        /// DELETE and DELETE_AFTER_CUT are the only types TryCreateEntry acts on.
        /// </summary>
        [JsonProperty("OperationType_PME")] [SerializeField] internal OperationType OperationType;
        /// <summary>
        /// Indices of undo groups closed through EndUndoGroup; CountEntries revokes from the
        /// smallest one and clears the list, and IsEntryEmpty treats a non-empty list as pending
        /// work.
        /// </summary>
        [JsonProperty("UndoGroupIndices_PME")] [SerializeField] internal List<int> UndoGroupIndices;
        /// <summary>
        /// Identifier used to find the scene object in the ticket registry; AddChild and
        /// FindByTargetId compare it case-insensitively.
        /// </summary>
        [JsonProperty("TargetId_PME")] [SerializeField] internal string TargetObjectId;
        /// <summary>
        /// Settings read by the phases, such as EffectiveSourceID, ParentID, Name and IsPrefab; the
        /// JSON constructor replaces a null value with a default instance.
        /// </summary>
        [JsonProperty("ObjectSettings_PME")] [SerializeField] internal ObjectSettings ObjectSettings;
        /// <summary>
        /// Bit set of finished phases, one bit per Capabilities value; Reset sets it back to zero
        /// so every phase can run again.
        /// </summary>
        [JsonProperty("CompletedExecutionPhases_PME")] [SerializeField] internal int CompletedExecutionPhases;

        /// <summary>
        /// Nested modifications; SerializeReference lets Unity store the recursive list by
        /// reference.
        /// </summary>
        [JsonProperty("ObjectModChildren_PME")] [SerializeReference]
        private List<ObjectModificationExe> _objectModChildren;

        /// <summary>
        /// One of the four typed lists behind NimbleAssignments; the constructors always set it to
        /// a fresh list of copies.
        /// </summary>
        [JsonProperty("ComponentAssignments_PME")] [SerializeField]
        internal List<ComponentAssignment> _componentAssignments;

        /// <summary>
        /// Second list in the NimbleAssignments view order.
        /// </summary>
        [JsonProperty("ScriptAssignments_PME")] [SerializeField]
        internal List<ScriptAssignment> _scriptAssignments;

        /// <summary>
        /// Script member setups used only by CreateEntry; unlike the nimble lists they are not part
        /// of NimbleAssignments, and copies share the element instances.
        /// </summary>
        [JsonProperty("ScriptMemberAssignments_PME")] [SerializeField]
        internal List<ScriptMemberSetup> _scriptMemberAssignments;

        /// <summary>
        /// Third list in the NimbleAssignments view order.
        /// </summary>
        [JsonProperty("TerrainAssignments_PME")] [SerializeField]
        internal List<TerrainAssignment> _terrainAssignments;

        /// <summary>
        /// Last list in the view order; AddAssignment creates it on demand if it is null.
        /// </summary>
        [JsonProperty("ParticleSystemAssignments_PME")] [SerializeField]
        internal List<ParticleSystemAssignment> _particleSystemAssignments;

        /// <summary>
        /// Last resolved target; not written to JSON, dropped when it no longer passes
        /// PrefabHelpers.IsValidForContext, and rebuilt by later lookups.
        /// </summary>
        [JsonIgnore] private GameObject _cachedTargetObject;

        /// <summary>
        /// Lazily built wrapper over the four lists; it keeps only a reference to this object, so
        /// it never goes stale and is not serialized.
        /// </summary>
        [NonSerialized] [JsonIgnore]
        private AssignmentView _nimbleAssignmentsView;

        /// <summary>
        /// True if this object mod represents create-like operations (create or delete after cut).
        /// </summary>
        [JsonIgnore]
        private bool IsCreateLikeOperation =>
            OperationType == OperationType.CREATE || OperationType == OperationType.DELETE_AFTER_CUT;

        /// <summary>
        /// Provides a read-only view of nimble assignments (component, script, terrain, particle) as a single collection.
        /// IMPORTANT: Do not mutate the returned list structurally. Use the dedicated Add*/Remove* helpers below.
        /// </summary>
        [JsonIgnore]
        internal IReadOnlyList<IModificationHandler> NimbleAssignments => _nimbleAssignmentsView ?? (_nimbleAssignmentsView = new AssignmentView(this));

        /// <summary>
        /// Adds a single nimble assignment to the appropriate internal typed list.
        /// </summary>
        internal void AddAssignment(IModificationHandler assignment)
        {
            // Dispatch is by runtime type, so a handler must be one of the four concrete
            // assignment classes; anything else throws rather than being dropped silently.
            switch (assignment)
            {
                case ComponentAssignment ca:
                    _componentAssignments.Add(ca);
                    break;
                case ScriptAssignment sa:
                    _scriptAssignments.Add(sa);
                    break;
                case TerrainAssignment ta:
                    _terrainAssignments.Add(ta);
                    break;
                case ParticleSystemAssignment pa:
                    // Only the particle list is created on demand here; the other three rely on
                    // the constructors having set them.
                    _particleSystemAssignments ??= new List<ParticleSystemAssignment>();
                    _particleSystemAssignments.Add(pa);
                    break;
                default:
                    throw new ArgumentException("Unsupported nimble assignment type.");
            }
        }

        /// <summary>
        /// Adds a collection of nimble assignments, distributing each to its typed list.
        /// </summary>
        internal void AddAssignments(IEnumerable<IModificationHandler> assignments)
        {
            // Stops at the first unsupported item with the exception from AddAssignment, leaving
            // items added before it in place.
            foreach (var assignment in assignments)
            {
                AddAssignment(assignment);
            }
        }

        /// <summary>
        /// Removes a single nimble assignment instance from the appropriate typed list.
        /// </summary>
        /// <returns>True if the reference was removed.</returns>
        internal bool RemoveAssignment(IModificationHandler assignment)
        {
            // List.Remove removes only the first equal element, so a duplicate added twice needs
            // two calls.
            bool removed;
            switch (assignment)
            {
                case ComponentAssignment ca:
                    removed = _componentAssignments.Remove(ca);
                    break;
                case ScriptAssignment sa:
                    removed = _scriptAssignments.Remove(sa);
                    break;
                case TerrainAssignment ta:
                    removed = _terrainAssignments.Remove(ta);
                    break;
                case ParticleSystemAssignment pa:
                    removed = _particleSystemAssignments.Remove(pa);
                    break;
                default:
                    // Unknown handler types are reported as not removed instead of throwing, which
                    // differs from AddAssignment.
                    removed = false;
                    break;
            }
            return removed;
        }

        /// <summary>
        /// Removes multiple nimble assignments.
        /// </summary>
        /// <returns>True if all provided assignments were removed.</returns>
        internal bool RemoveAssignments(IEnumerable<IModificationHandler> assignments)
        {
            // Every item is attempted even after a failure; an empty input yields true.
            bool allRemoved = true;
            foreach (var a in assignments)
            {
                var r = RemoveAssignment(a);
                if (!r) allRemoved = false;
            }
            return allRemoved;
        }

        /// <summary>
        /// Exposes the child nodes as locators; when the list is null a shared empty array is
        /// returned so callers never see null.
        /// </summary>
        [JsonIgnore]
        internal IReadOnlyList<IObjectLocator> Children =>
            _objectModChildren ?? EmptyChildren;

        /// <summary>
        /// Adds a child to this mod
        /// </summary>
        internal void AddChild(ObjectModificationExe obj)
        {
            // Ignoring self stops the simplest cycle; deeper cycles are not checked.
            if (obj == null || obj == this)
            {
                return;
            }
            _objectModChildren ??= new List<ObjectModificationExe>();
            // A second child with the same TargetObjectId, in any letter case, is ignored; only
            // direct children are compared, not grandchildren.
            if (_objectModChildren.Any(ch => ch != null && string.Equals(ch.TargetObjectId, obj.TargetObjectId, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            _objectModChildren.Add(obj);
        }

        /// <summary>
        /// Cleared by CleanupForMods and CountEntries; the initializer also runs for the
        /// deserializing and copy constructors.
        /// </summary>
        [JsonIgnore] private List<GameObject> _cachedCreatedObjects = new List<GameObject>();

        /// <summary>
        /// Builds a new node with no phases done; the typed lists start empty.
        /// </summary>
        internal ObjectModificationExe(string targetObjectId, ObjectSettings settings, OperationType operationType)
        {
            // Each new node gets a unique ExeId, so two nodes for the same target still have
            // separate tracker map slots.
            ExeId = Guid.NewGuid().ToString();
            OperationType = operationType;
            UndoGroupIndices = new List<int>();
            TargetObjectId = targetObjectId;
            CompletedExecutionPhases = 0;
            ObjectSettings = settings;

            _objectModChildren = new List<ObjectModificationExe>();
            _scriptMemberAssignments = new List<ScriptMemberSetup>();
            // Passing empty lists goes through the same path as the other constructors, so all
            // four fields end up non-null.
            this.InitializeNimbleAssignments(new List<ComponentAssignment>(),new List<ScriptAssignment>(), new List<TerrainAssignment>(), new List<ParticleSystemAssignment>());
        }

        /// <summary>
        /// Constructs an object modification exe from its JSON serialization.
        /// </summary>
        [JsonConstructor]
        internal ObjectModificationExe([JsonProperty("ExeId_PME")] string ExeId,
            [JsonProperty("OperationType_PME")] int operationType,
            [JsonProperty("UndoGroupIndices_PME")] List<int> UndoGroupIndices,
            [JsonProperty("TargetId_PME")] string TargetId,
            [JsonProperty("ObjectSettings_PME")] ObjectSettings ProjectBuilderSettings,
            [JsonProperty("CompletedExecutionPhases_PME")]
            int completedExecutionPhases,
            [JsonProperty("ObjectModChildren_PME")]
            List<ObjectModificationExe> objectModChildren,
            [JsonProperty("ComponentAssignments_PME")]
            List<ComponentAssignment> componentAssignments,
            [JsonProperty("ScriptAssignments_PME")]
            List<ScriptAssignment> scriptAssignments,
            [JsonProperty("ScriptMemberAssignments_PME")]
            List<ScriptMemberSetup> scriptMemberAssignments,
            [JsonProperty("TerrainAssignments_PME")]
            List<TerrainAssignment> terrainAssignments,
            [JsonProperty("ParticleSystemAssignments_PME")]
            List<ParticleSystemAssignment> particleSystemAssignments)
        {
            // Every null collection or settings value from JSON is replaced with an empty or
            // default instance, so phase code can iterate without null checks.
            this.ExeId = ExeId;
            // The operation type arrives as an integer and is cast without a range check, so an
            // unknown number gives an enum value outside the named members.
            this.OperationType = (OperationType)operationType;
            this.UndoGroupIndices = UndoGroupIndices ?? new List<int>();
            TargetObjectId = TargetId;
            CompletedExecutionPhases = completedExecutionPhases;
            this.ObjectSettings = ProjectBuilderSettings ?? new ObjectSettings();
            _objectModChildren = objectModChildren ?? new List<ObjectModificationExe>();
            _scriptMemberAssignments = scriptMemberAssignments ?? new List<ScriptMemberSetup>();
            // Assignments read from JSON are copied again through their copy constructors before
            // being stored.
            InitializeNimbleAssignments(componentAssignments, scriptAssignments, terrainAssignments, particleSystemAssignments);
        }

        /// <summary>
        /// Builds an independent copy with the same ExeId and phase bits, so it shares the
        /// original's tracker map slot.
        /// </summary>
        internal ObjectModificationExe(ObjectModificationExe original)
        {
            TargetObjectId = original.TargetObjectId;
            ExeId = original.ExeId;
            OperationType = original.OperationType;
            UndoGroupIndices = new List<int>(original.UndoGroupIndices);
            CompletedExecutionPhases = original.CompletedExecutionPhases;
            // Settings and the undo index list are fresh copies, so editing them on the copy
            // leaves the original untouched.
            ObjectSettings = new ObjectSettings(original.ObjectSettings);
            _objectModChildren = new List<ObjectModificationExe>();
            // Children are copied recursively; the cached target object is not carried over and is
            // resolved again on first use.
            foreach (var child in original._objectModChildren)
            {
                _objectModChildren.Add(new ObjectModificationExe(child));
            }

            // Only the list is new here; the ScriptMemberSetup elements are the same instances as
            // in the original.
            _scriptMemberAssignments = original._scriptMemberAssignments != null ? new List<ScriptMemberSetup>(original._scriptMemberAssignments) : new List<ScriptMemberSetup>();
            InitializeNimbleAssignments(original._componentAssignments, original._scriptAssignments, original._terrainAssignments, original._particleSystemAssignments);
        }

        /// <summary>
        /// Resets all four typed lists and fills them with copies, treating a null source list as
        /// empty.
        /// </summary>
        private void InitializeNimbleAssignments(
            List<ComponentAssignment> componentAssignments, 
            List<ScriptAssignment> scriptAssignments, 
            List<TerrainAssignment> terrainAssignments, 
            List<ParticleSystemAssignment> particleSystemAssignments)
        {
            _componentAssignments = new List<ComponentAssignment>();
            foreach (var ca in componentAssignments ?? new List<ComponentAssignment>())
            {
                // Each entry is rebuilt through its copy constructor, so the source lists'
                // assignment objects are never shared.
                _componentAssignments.Add(new ComponentAssignment(ca));
            }
            _scriptAssignments = new List<ScriptAssignment>();
            foreach (var sa in scriptAssignments ?? new List<ScriptAssignment>())
            {
                _scriptAssignments.Add(new ScriptAssignment(sa));
            }
            _terrainAssignments = new List<TerrainAssignment>();
            foreach (var ta in terrainAssignments ?? new List<TerrainAssignment>())
            {
                _terrainAssignments.Add(new TerrainAssignment(ta));
            }
            _particleSystemAssignments = new List<ParticleSystemAssignment>();
            foreach (var pa in particleSystemAssignments ?? new List<ParticleSystemAssignment>())
            {
                _particleSystemAssignments.Add(new ParticleSystemAssignment(pa));
            }
        }

        #region State Helpers

        /// <summary>
        /// True when every bit of phase is already set in CompletedExecutionPhases.
        /// </summary>
        private bool TestExecutionPhase(Capabilities phase) =>
            (CompletedExecutionPhases & (int)phase) == (int)phase;

        /// <summary>
        /// A phase may run only if its value is a single bit, that bit is still clear, and every
        /// lower bit is already set.
        /// </summary>
        public bool CanHandleCommand(Capabilities phase)
        {
            var phaseId = (int)phase;
            // Zero, negative and multi-bit values are refused; for example 6 & 5 is 4, so a value
            // of 6 fails.
            if (phaseId <= 0 || (phaseId & (phaseId - 1)) != 0)
            {
                return false;
            }

            // A phase that is already done is refused, which makes each phase method run its work
            // once until Reset.
            if (TestExecutionPhase(phase))
            {
                return false;
            }

            // For a phase of 8 the mask is 7, so bits 1, 2 and 4 must all be set; this enforces
            // the order of the phases.
            var mask = phaseId - 1;
            return (CompletedExecutionPhases & mask) == mask;
        }

        /// <summary>
        /// Sets the phase bit without checking order; the phase methods call it only after
        /// CanHandleCommand has passed.
        /// </summary>
        public void HandleCommand(Capabilities phase) => CompletedExecutionPhases |= (int)phase;

        /// <summary>
        /// Clears every phase bit; the undo indices and the cached object are kept.
        /// </summary>
        public void Reset() => CompletedExecutionPhases = 0;

        #endregion

        #region IObjectLocator APIs

        /// <summary>
        /// The locator label is the ExeId, not the target id.
        /// </summary>
        string IObjectLocator.GetLabel() => ExeId;

        #region Main Mod Application Methods

        /// <summary>
        /// Ready means the Embed phase has not been recorded yet; once it is, the lookup-only
        /// branches in the creation phases stop returning found objects.
        /// </summary>
        private bool IsReady() => !TestExecutionPhase(Capabilities.Embed);

        /// <summary>
        /// Instance shortcut used by the phase methods; CreateChildrenDfs calls the static overload
        /// so it can resolve other nodes.
        /// </summary>
        private GameObject GetTargetGameObject(TicketTracker hiveMind, Direction needLevel = Direction.Neutral, bool fromFileExe = true)
        {
            return GetTargetGameObject(this, hiveMind, needLevel, fromFileExe);
        }
        /// <summary>
        /// Lookup order is cache, then the tracker map by ExeId, then the ticket registry by
        /// TargetObjectId; with fromFileExe false only the cache is consulted.
        /// </summary>
        private static GameObject GetTargetGameObject(ObjectModificationExe exe,TicketTracker hiveMind, Direction needLevel = Direction.Neutral, bool fromFileExe = true)
        {
            GameObject gameObject = null;
            
            if (exe._cachedTargetObject != null)
            {
                // The cached object is reused only if it still fits the requested direction;
                // otherwise the cache is cleared so later steps can search again.
                if (PrefabHelpers.IsValidForContext(exe._cachedTargetObject,needLevel))
                {
                    gameObject = exe._cachedTargetObject;
                }
                else
                {
                    exe._cachedTargetObject = null;
                }
            }
            
            // A tracker entry found under this ExeId is accepted only if it passes the same
            // context check as the cache.
            if (gameObject == null && fromFileExe && hiveMind.TryGetGameObject(exe.ExeId,out var trackedObject) && PrefabHelpers.IsValidForContext(trackedObject,needLevel))
            {
                gameObject = trackedObject;
            }
            if (gameObject == null && fromFileExe)
            {
                // Last resort: a registry search by TargetObjectId with the same direction.
                gameObject = hiveMind.GetTicket().registry.FindGameObject(exe.TargetObjectId,needLevel);
            }
            if (gameObject != null)
            {
                // A hit refreshes both the local cache and the tracker map, so later lookups for
                // this node find it without searching the registry.
                exe._cachedTargetObject = gameObject;
                hiveMind.GetGameObjects()[exe.ExeId] = gameObject;
            }

            return gameObject;
        }
        

        /// <summary>
        /// Text phase: applies every nimble assignment with no target GameObject in the context,
        /// then recurses into the children.
        /// </summary>
        public OperationResult FindEntry(TicketTracker hiveMind)
        {
            if (!CanHandleCommand(Capabilities.Text)) return OperationResult.Rejected;

            // Runs before any assignment is applied, so terrain handling sees the prefab already
            // disabled.
            ObjectModificationApplier.DisablePrefabForTerrain(this);
            var scriptModified = false;
            foreach (var nas in NimbleAssignments)
            {
                // Only a SCRIPT_MODIFIED result counts; other results leave the flag unchanged.
                if (nas.Apply(new ExecutionContext(null, this, hiveMind.GetRegistry(), hiveMind.GetTicket())) == ModificationResult.SCRIPT_MODIFIED)
                {
                    scriptModified = true;
                }
            }

            foreach (var child in _objectModChildren)
            {
                // A child's result counts toward the flag when its IsPending reports true; the
                // child still records its own Text phase.
                scriptModified |= child.FindEntry(hiveMind).IsPending();
            }
            // The phase is recorded even when scripts changed, and the result carries 2002 in that
            // case and 2000 otherwise.
            HandleCommand(Capabilities.Text);
            return new OperationResult(scriptModified ? 2002 : 2000, false, true);
        }

        /// <summary>
        /// Image phase: creates the target object through ObjectFactory, applies its component
        /// assignments and records the work as one undo group.
        /// </summary>
        public (GameObject, OperationResult) FindEntryWithObject(TicketTracker hiveMind,
            bool trackUndo)
        {
            // With no source id there is nothing to create, so the phase is marked done when
            // allowed, yet the call still reports Rejected.
            if (string.IsNullOrEmpty(ObjectSettings.EffectiveSourceID))
            {
                if (CanHandleCommand(Capabilities.Image))
                {
                    HandleCommand(Capabilities.Image);
                }
                return (null, OperationResult.Rejected);
            }

            // When the phase cannot run, the object may already exist; it is returned as long as
            // one is found or Embed is already done.
            if (!CanHandleCommand(Capabilities.Image))
            {
                var fileGo = GetTargetGameObject(hiveMind);
                if (fileGo != null || !IsReady())
                {
                    return (fileGo, OperationResult.Rejected);
                }

                // Reached when Image is already recorded but no object can be found: the creation
                // is reported as not applicable and logged.
                if (TestExecutionPhase(Capabilities.Image))
                {
                    TicketProcessing.Logger.LogNote($"\t\tobjOperations Id '{TargetObjectId}' was unable to create")
                        ;
                    return (null, OperationResult.NotApplicable);
                }

                // Otherwise an earlier phase is still open, so the call is simply refused.
                return (null, OperationResult.Rejected);
            }

            // When the source is referenced elsewhere the call returns a 2000 result with its
            // first flag set and leaves the Image bit clear, so the phase can be retried.
            if (hiveMind.IsReferencedElsewhere(ObjectSettings.EffectiveSourceID, TargetObjectId))
            {
                return (null, new OperationResult(2000, true, false));
            }

            var operationsGroup = -1;
            // Create-like operations open their undo group before creation with no object, because
            // no object exists yet.
            if (IsCreateLikeOperation)
            {
                operationsGroup = ObjectUtility.BeginUndoGroup($"{GlobalState.Text08}SCO-{ExeId}-DoObjectCreation", null);
            }

            var createdGameObject = ObjectFactory.CreateGameObject(this, hiveMind);
            var isCreatedModification = createdGameObject != null;
            // Other operations open the group after the factory call, passing the object it
            // returned.
            if (!IsCreateLikeOperation)
            {
                operationsGroup = ObjectUtility.BeginUndoGroup($"{GlobalState.Text08}SCO-{ExeId}-DoObjectCreation", createdGameObject);
            }

            if (isCreatedModification)
            {
                ObjectModificationApplier.ApplyComponentAssignments(createdGameObject, _componentAssignments, this, hiveMind.GetRegistry(),
                    hiveMind.GetTicket());
            }

            // Closing the group records its index for later revocation; a group id of -1 is
            // skipped.
            EndUndoGroup(operationsGroup);
            _cachedTargetObject = createdGameObject;
            // A failed creation leaves the phase open and returns a 2000 result whose first flag
            // is true except for the two delete types.
            if (!isCreatedModification)
            {
                var deleteLabel = OperationType == OperationType.DELETE || OperationType == OperationType.DELETE_AFTER_CUT;

                return (createdGameObject, new OperationResult(2000,
                    !deleteLabel, false));
            }

            // Only a successful creation records the Image phase.
            HandleCommand(Capabilities.Image);
            return (createdGameObject, OperationResult.Succeeded);
        }

        /// <summary>
        /// Audio phase: makes sure a target object exists, falling back to a new prefab instance
        /// for create-like operations.
        /// </summary>
        public (GameObject, OperationResult) ResolveEntryWithObject(TicketTracker hiveMind,
            bool trackUndo)
        {
            // Cache-only lookup: if this node already holds an object, the phase is marked done
            // and the object is returned without more work.
            var fileGO = GetTargetGameObject(hiveMind, fromFileExe: false);
            if (fileGO != null)
            {
                if (CanHandleCommand(Capabilities.Audio))
                {
                    HandleCommand(Capabilities.Audio);
                }
                return (fileGO, OperationResult.Rejected);
            }

            // Same refusal rules as in the Image phase, now keyed on the Audio bit.
            if (!CanHandleCommand(Capabilities.Audio))
            {
                GameObject gameObject2 = GetTargetGameObject(hiveMind);
                
                if (gameObject2 != null || !IsReady())
                {
                    return (gameObject2, OperationResult.Rejected);
                }

                if (TestExecutionPhase(Capabilities.Audio))
                {
                    TicketProcessing.Logger.LogNote($"\t\tobjOperations Id '{TargetObjectId}' was unable to create");
                    return (null, OperationResult.NotApplicable);
                }

                return (null, OperationResult.Rejected);
            }

            var operationsGroup = -1;
            if (IsCreateLikeOperation)
            {
                operationsGroup = ObjectUtility.BeginUndoGroup($"{GlobalState.Text08}SCO-{ExeId}-DoObjectCreation", null);
            }

            // A full lookup runs before creating anything, so an object that is already registered
            // is reused.
            var createdGameObject = GetTargetGameObject(hiveMind);
            if (createdGameObject == null && IsCreateLikeOperation)
            {
                // Only create-like operations may create a new instance, named from
                // ObjectSettings.Name.
                createdGameObject = ObjectFactory.CreateNewPrefabInstance(TargetObjectId,ObjectSettings.Name,hiveMind.GetTicket().registry.GameObjectRegistry);
            }
            var isCreatedModification = createdGameObject != null;

            if (!IsCreateLikeOperation)
            {
                operationsGroup = ObjectUtility.BeginUndoGroup($"{GlobalState.Text08}SCO-{ExeId}-DoObjectCreation", createdGameObject);
            }

            if (isCreatedModification)
            {
                ObjectModificationApplier.ApplyComponentAssignments(createdGameObject, _componentAssignments, this, hiveMind.GetRegistry(),
                    hiveMind.GetTicket());
            }

            EndUndoGroup(operationsGroup);
            _cachedTargetObject = createdGameObject;
            // Here a failed lookup or creation returns NotApplicable and leaves Audio clear,
            // unlike the Image phase's 2000 result.
            if (!isCreatedModification)
            {
                return (createdGameObject, OperationResult.NotApplicable);
            }

            HandleCommand(Capabilities.Audio);
            return (createdGameObject, OperationResult.Succeeded);
        }

        /// <summary>
        /// Video phase: applies parent settings to the target; it also runs again after the tracker
        /// is committed, in which case the phase bit is not changed.
        /// </summary>
        public OperationResult ResolveEntry(TicketTracker hiveMind)
        {
            // always means the normal first run; check means a re-run allowed because the tracker
            // is committed.
            var always = CanHandleCommand(Capabilities.Video);

            var check = hiveMind.IsCommitted() && !always;

            if (!always && !check)
            {
                return OperationResult.Rejected;
            }

            // With no parent id, or one equal to GlobalState.Text35, there is nothing to reparent:
            // the first run just records the phase and a re-run is refused.
            if (string.Equals(ObjectSettings.ParentID, GlobalState.Text35) || string.IsNullOrEmpty(ObjectSettings.ParentID))
            {
                if (!always)
                {
                    return OperationResult.Rejected;
                }
                HandleCommand(Capabilities.Video);
                return OperationResult.Succeeded;
            }

            var targetGameObject = GetTargetGameObject(hiveMind);
            
            var hasTarget = targetGameObject != null;
            var hasParent = true;

            // The parent is checked only when a target exists; a missing target already fails the
            // test below.
            if (hasTarget && !string.IsNullOrWhiteSpace(ObjectSettings.ParentID))
            {
                hasParent = hiveMind.GetTicket().registry.FindGameObject(ObjectSettings.ParentID, Direction.Neutral) != null;
            }

            
            
            // A missing target or parent ends the first run with a 2000 result, first flag false
            // only for the delete types, and the phase left open.
            if (!hasTarget || !hasParent)
            {
                var deleteLabel = OperationType == OperationType.DELETE || OperationType == OperationType.DELETE_AFTER_CUT;
                
                if (!always)
                {
                    return OperationResult.Rejected;
                }
                
                return new OperationResult(2000,!deleteLabel, false);
            }

            // Looks the parent up in the Forward direction, and its prefab content is recorded
            // before reparenting so the change can be undone at file level.
            var foundGameObject = hiveMind.GetTicket().registry.FindGameObject(ObjectSettings.ParentID, Direction.Forward);

            if (foundGameObject != null)
            {
                
                hiveMind.GetTicket().FileUndoManager.RecordPrefabContentFromObject(ObjectSettings.ParentID, foundGameObject,
                    hiveMind.GetTicket().registry.GameObjectRegistry, hiveMind.GetRegistry());
            }
            

            var operationGroup = ObjectUtility.BeginUndoGroup($"{GlobalState.Text08}SCO-{ExeId}-DoParentDefinition", targetGameObject);

            // The parent change is made inside its own undo group around the target object.
            var madeNewParent = ObjectModificationHelpers.ApplyParentSettings(this, targetGameObject, hiveMind.GetTicket().registry);
            EndUndoGroup(operationGroup);

            // On a re-run success depends on whether a new parent was actually made; the phase bit
            // is left as it is.
            if (!always)
            {
                if (!madeNewParent) return OperationResult.Rejected;
                return OperationResult.Succeeded;
            }
            
            HandleCommand(Capabilities.Video);
            return OperationResult.Succeeded;
        }

        /// <summary>
        /// Markup phase: reverts every nimble assignment on the target after recursing into the
        /// children.
        /// </summary>
        public OperationResult LoadEntry(TicketTracker hiveMind, bool trackUndo)
        {
            if (!CanHandleCommand(Capabilities.Markup))
                return OperationResult.Rejected;

            var targetGameObject = GetTargetGameObject(hiveMind);
            // A group is opened only when trackUndo is true; children are called with false, so
            // their work falls inside this node's group.
            var operationsGroup = trackUndo ? ObjectUtility.BeginUndoGroup($"SCO-DoPhysicalModifications-{ExeId}", targetGameObject) : -1;

            // Prefab content is recorded before any child or assignment changes the object.
            hiveMind.GetTicket().FileUndoManager.RecordPrefabContentFromObject(TargetObjectId, targetGameObject,
                hiveMind.GetTicket().registry.GameObjectRegistry, hiveMind.GetRegistry());

            if (_objectModChildren != null)
            {
                // Children run even if this node's own target turns out to be missing, and their
                // results are ignored.
                foreach (var child in _objectModChildren)
                {
                    if (child != null)
                    {
                        child.LoadEntry(hiveMind, false);
                    }
                }
            }

            // The group is still closed on this path, so its index is kept for undo even though
            // the phase stays open.
            if (targetGameObject == null)
            {
                EndUndoGroup(operationsGroup);
                return OperationResult.Rejected;
            }

            if (targetGameObject != null)
            {
                foreach (var assignment in NimbleAssignments)
                {
                   
                    assignment.Revert(new ExecutionContext(targetGameObject,this, hiveMind.GetRegistry(),
                        hiveMind.GetTicket()));
                }
            }


            // The phase is recorded only after every assignment has been reverted.
            EndUndoGroup(operationsGroup);
            HandleCommand(Capabilities.Markup);
            return OperationResult.Succeeded;
        }

        /// <summary>
        /// Table phase: mirrors LoadEntry but calls Preview on each assignment, with a "-Post" undo
        /// group label.
        /// </summary>
        public OperationResult TryLoadEntry(TicketTracker hiveMind, bool trackUndo)
        {
            if (!CanHandleCommand(Capabilities.Table))
            {
                return OperationResult.Rejected;
            }

            var targetGameObject = GetTargetGameObject(hiveMind);
            var operationsGroup = trackUndo
                ? ObjectUtility.BeginUndoGroup(
                    $"SCO-DoPhysicalModifications-{ExeId}-Post", targetGameObject)
                : -1;

            hiveMind.GetTicket().FileUndoManager.RecordPrefabContentFromObject(TargetObjectId, targetGameObject,
                hiveMind.GetTicket().registry.GameObjectRegistry, hiveMind.GetRegistry());

            if (_objectModChildren != null)
            {
                foreach (var child in _objectModChildren)
                {
                    if (child != null)
                    {
                        // Children are called without undo tracking, so their changes belong to
                        // this node's group.
                        child.TryLoadEntry(hiveMind, false);
                    }
                }
            }

            if (targetGameObject == null)
            {
                EndUndoGroup(operationsGroup);
                return OperationResult.Rejected;
            }

            if (targetGameObject != null)
            {
                foreach (var assignment in NimbleAssignments)
                {
                    assignment.Preview( new ExecutionContext(targetGameObject,this, hiveMind.GetRegistry(),
                        hiveMind.GetTicket()));
                    
                }
            }


            // The phase is recorded only once the target was found and every assignment previewed.
            EndUndoGroup(operationsGroup);
            HandleCommand(Capabilities.Table);
            return OperationResult.Succeeded;
        }

        /// <summary>
        /// Converts the target object to its prefab form when the settings ask for it.
        /// </summary>
        public OperationResult LoadEntryOnly(TicketTracker hiveMind)
        {
            // Link phase: the gate uses the same bit ordering as every other phase.
            if (!CanHandleCommand(Capabilities.Link))
            {
                return OperationResult.Rejected;
            }

            // An undefined IsPrefab setting needs no conversion, so the phase is simply recorded.
            if (ObjectSettings.IsPrefab == BooleanSetState.Undefined)
            {
                HandleCommand(Capabilities.Link);
                return OperationResult.Succeeded;
            }

            // Both caches are dropped first so the lookup below searches again in the Forward
            // direction instead of reusing an older object.
            _cachedTargetObject = null;
            hiveMind.GetGameObjects().Remove(ExeId);
            var targetGameObject = GetTargetGameObject(hiveMind, Direction.Forward);
            if (targetGameObject == null)
            {
                return OperationResult.Rejected;
            }

            var operationsGroup = ObjectUtility.BeginUndoGroup($"{GlobalState.Text08}SCO-{ExeId}-DoPrefabConversion", null);
            hiveMind.GetTicket().FileUndoManager.RecordPrefabContentFromObject(TargetObjectId, targetGameObject,
                hiveMind.GetTicket().registry.GameObjectRegistry, hiveMind.GetRegistry());

            // The helper may return a different object; converted tells whether a conversion
            // happened.
            targetGameObject = PrefabConversionHelpers.ResolvePrefabTarget(this, targetGameObject, hiveMind.GetTicket().registry,
                hiveMind.GetTicket(), hiveMind.GetRegistry(), out var converted);
            EndUndoGroup(operationsGroup);

            // When nothing was converted the phase stays open and the caches stay empty until a
            // later lookup.
            if (!converted)
            {
                return OperationResult.Rejected;
            }

            // The converted object replaces the old one in both caches for later phases.
            _cachedTargetObject = targetGameObject;
            hiveMind.GetGameObjects()[ExeId] = targetGameObject;
            HandleCommand(Capabilities.Link);
            return OperationResult.Succeeded;
        }

        /// <summary>
        /// Applies the object settings of this object and all of its children.
        /// </summary>
        public OperationResult TryLoadEntryOnly(TicketTracker hiveMind)
        {
            // Code phase: the holder carries the tracker through the recursive pass by reference.
            var ctx = new ExecutionContextHolder(hiveMind);
            if (!CanHandleCommand(Capabilities.Code))
            {
                return OperationResult.Rejected;
            }

            var targetGameObject = GetTargetGameObject(ctx.ExecutionContext);
            if (targetGameObject == null)
            {
                return OperationResult.Rejected;
            }

            var operationsGroup = ObjectUtility.BeginUndoGroup($"{GlobalState.Text08}SCO-{ExeId}-DoTransformModifications", targetGameObject);
            // Settings are applied to the children before this node; see CreateChildrenDfs.
            CreateChildrenDfs(this, ref ctx);
            // The registry is reloaded after the pass so later lookups see the modified objects.
            ctx.ExecutionContext.GetTicket().registry.ReloadGameObjects();
            EndUndoGroup(operationsGroup);
            HandleCommand(Capabilities.Code);
            return OperationResult.Succeeded;
        }

        /// <summary>
        /// Applies all script-based members this object
        /// </summary>
        public OperationResult CreateEntry(TicketTracker hiveMind, bool trackUndo)
        {
            if (!CanHandleCommand(Capabilities.Embed))
            {
                return OperationResult.Rejected;
            }

            var targetGameObject = GetTargetGameObject(hiveMind);
            if (targetGameObject == null)
            {
                return OperationResult.Rejected;
            }

            // The undo group exists only when trackUndo is true; children always run with false.
            var operationsGroup = trackUndo
                ? ObjectUtility.BeginUndoGroup(
                    $"{GlobalState.Text08}SCO-{ExeId}-ApplyBruteScriptMembers", targetGameObject)
                : -1;

            if (_objectModChildren != null)
            {
                foreach (var child in _objectModChildren)
                {
                    if (child != null)
                    {
                        child.CreateEntry(hiveMind, false);
                    }
                }
            }

            var hadModification = false;

            if (targetGameObject != null && _scriptMemberAssignments != null)
            {
                foreach (var scriptMemberSetup in _scriptMemberAssignments)
                {
                    // Only setups that fail to bind are examined further; null entries are
                    // skipped.
                    if (scriptMemberSetup != null && !ScriptMemberBinder.TryBindScriptMember(hiveMind.GetTicket(), scriptMemberSetup))
                    {
                        // Each failed setup's asset paths are checked, and the first one with a
                        // pending modification stops that setup's scan.
                        var fullscript = ScriptMemberBinder.CollectUniqueAssetPaths(scriptMemberSetup.memberValue);

                        foreach (var script in fullscript)
                        {
                            if (hiveMind.HasPendingModification(script))
                            {
                                hadModification = true;
                                break;
                            }
                        }
                    }
                }
            }


            EndUndoGroup(operationsGroup);
            // A pending modification returns a 2000 result with the first flag set and leaves
            // Embed clear so the phase can run again.
            if (hadModification)
            {
                return new OperationResult(2000,
                    true, false);
            }
            // Recording Embed also makes IsReady false, which changes how the Image and Audio
            // phases answer later.
            HandleCommand(Capabilities.Embed);
            return OperationResult.Succeeded;
        }
        /// <summary>
        /// Tracks that this modification exe completed scripting methods.
        /// </summary>
        internal void ClearCheckedPhase()
        {
            // Marks Embed done without binding anything; it does nothing when the phase is out of
            // order or already recorded.
            if (!CanHandleCommand(Capabilities.Embed))
            {
                return;
            }

            HandleCommand(Capabilities.Embed);
        }

        /// <summary>
        /// Destroys the target for DELETE and DELETE_AFTER_CUT; other operation types do nothing
        /// and get Rejected, and no phase bit is read or set.
        /// </summary>
        public OperationResult TryCreateEntry(TicketTracker hiveMind, bool b)
        {
            int undoId = -1;
            bool actuallyRan = false;
            try
            {
                if (this.OperationType == OperationType.DELETE ||
                    this.OperationType == OperationType.DELETE_AFTER_CUT)
                {
                    var fileGo = GetTargetGameObject(hiveMind);
                    // The undo group is opened only when b is true, even if no object is found.
                    undoId = b ? ObjectUtility.BeginUndoGroup($"{GlobalState.Text08}SCO-{ExeId}-DoPostPrefabCreationModifications-Destroy",fileGo) : -1;
                    if (fileGo != null)
                    {
                        // Prefab content is recorded before destruction so the file-level undo can
                        // restore the object.
                        hiveMind.GetTicket().FileUndoManager.RecordPrefabContentFromObject(TargetObjectId, fileGo,
                            hiveMind.GetTicket().registry.GameObjectRegistry, hiveMind.GetRegistry());

                        ObjectUtility.DestroyGameObject(fileGo);
                        // The cache is cleared at once because the destroyed object must not be
                        // returned by later lookups.
                        this._cachedTargetObject = null;
                        actuallyRan = true;
                        if (this.OperationType == OperationType.DELETE_AFTER_CUT)
                        {
                            hiveMind.GetTicket().registry.GameObjectRegistry.RemoveBindingsById(TargetObjectId);
                            hiveMind.GetTicket().registry.GameObjectRegistry.RemoveBindingsById(TargetObjectId);
                        }

                        // The tracker slot is set to null only when the key is already present; no
                        // new key is added.
                        if (hiveMind.GetGameObjects().ContainsKey(ExeId))
                        {
                            hiveMind.GetGameObjects()[ExeId] = null;
                        }
                    }
                }
            }
            finally
            {
                // Runs even if destruction throws, so the undo group is closed and the registry
                // reloaded in every case.
                EndUndoGroup(undoId);
                CleanupForMods(hiveMind);
            }
            
            if (!actuallyRan)
            {
                return OperationResult.Rejected;
            }
            return OperationResult.Succeeded;
        }

        /// <summary>
        /// Clears the list of created objects and reloads the registry's GameObjects.
        /// </summary>
        private void CleanupForMods(TicketTracker hiveMind)
        {
            _cachedCreatedObjects ??= new List<GameObject>();
            _cachedCreatedObjects.Clear();
            // Clear information on the hive mind that doesn't to be retained
            hiveMind.GetTicket().registry.ReloadGameObjects();
        }
        
        #endregion

        /// <summary>
        /// A negative id means no group was opened; valid ids are closed and kept for later
        /// revocation.
        /// </summary>
        private void EndUndoGroup(int undoId)
        {
            if (undoId >= 0)
            {
                ObjectUtility.EndUndoGroup(undoId);
                (UndoGroupIndices ??= new List<int>()).Add(undoId);
            }
        }

        /// <summary>
        /// Executes every nimble assignment against the target found in the registry, after the
        /// children, and returns 2002 if any of them or any child reported a script change, else
        /// 2000.
        /// </summary>
        int IObjectLocator.GetEntryCount(TicketTracker hiveMind)
        {
            var iModificationInfo = new ExecutionContext(hiveMind.GetTicket().registry.FindGameObject(TargetObjectId, Direction.Neutral),this, hiveMind.GetRegistry(), hiveMind.GetTicket());
                
            var labelGameObjectModded = false;
            foreach (var child in _objectModChildren)
            {
                // A child counts only if its own count returns exactly 2002.
                labelGameObjectModded |=
                    ((IObjectLocator)child).GetEntryCount(hiveMind) == 2002;
            }
            foreach (var nas in NimbleAssignments)
            {
                labelGameObjectModded |= nas.Execute(iModificationInfo) == ModificationResult.SCRIPT_MODIFIED;
            }

            // Change flags on component assignments and revert state on particle assignments are
            // reset after execution, whatever the result.
            foreach (var assignment in _componentAssignments)
            {
                assignment.ResetChangeFlags();
            }

            foreach (var assignment in _particleSystemAssignments)
            {
                assignment.ResetRevert();
            }

            if (!labelGameObjectModded)
            {
                return 2000;
            }

            return 2002;
        }

        /// <summary>
        /// Undoes recorded work: children first, then this node's undo groups, then, unless told
        /// otherwise, executes the assignments again; it always returns 2000.
        /// </summary>
        int IObjectLocator.CountEntries(TicketTracker hiveMind, bool didRevertUndos)
        {
            _cachedCreatedObjects?.Clear();
            // Children are always called with didRevertUndos true, so only the top-level caller
            // decides whether assignments are executed again.
            foreach (var child in _objectModChildren)
            {
                ((IObjectLocator)child).CountEntries(hiveMind, true);
            }

            if (UndoGroupIndices.Count > 0)
            {
                // Revoking from the smallest recorded index rewinds back to this node's earliest
                // group; the list is then cleared so the same groups are not revoked twice.
                ObjectUtility.RevokeUndo(UndoGroupIndices.Min());
                UndoGroupIndices.Clear();
            }

            if (!didRevertUndos)
            {
                // The registry object is preferred; the cached object is the fallback when the
                // registry no longer finds it.
                var information = new ExecutionContext(hiveMind.GetTicket().registry.FindGameObject(TargetObjectId, Direction.Neutral) ?? _cachedTargetObject,this, hiveMind.GetRegistry(), hiveMind.GetTicket());
                foreach (var nas in NimbleAssignments)
                {
                    nas.Execute(information);
                }
            }

            return 2000;
        }

        /// <summary>
        /// Returns true when recorded undo groups exist, when any child returns true, or when any
        /// assignment can be reverted on the tracked object.
        /// </summary>
        bool IObjectLocator.IsEntryEmpty(TicketTracker hiveMind)
        {
            if (UndoGroupIndices is { Count: > 0 })
            {
                return true;
            }
            

            // The result of the lookup is ignored; when nothing is tracked, go stays null and is
            // passed on in the context.
            hiveMind.TryGetGameObject(ExeId,out var go);
            var infoGo = new ExecutionContext(go,this, hiveMind.GetRegistry(), hiveMind.GetTicket());
            var isModifying = false;
            foreach (var child in _objectModChildren)
            {
                if (((IObjectLocator)child).IsEntryEmpty(hiveMind))
                {
                    isModifying = true;
                    break;
                }
            }
            

            // Otherwise, check the mod exe self
            if (!isModifying)
            {
                // Stops at the first assignment that reports it can be reverted.
                foreach (var nas in NimbleAssignments)
                {
                    if (nas.CanRevert(infoGo))
                    {
                        isModifying = true;
                    }

                    if (isModifying)
                    {
                        break;
                    }
                }
            }

            return isModifying;
        }

        /// <summary>
        /// Reports whether this node has applicable work: the target must exist unless the
        /// operation is create-like, and a DELETE with a target always qualifies.
        /// </summary>
        bool IObjectLocator.IsAvailable(TicketTracker hiveMind)
        {
            GameObject gameObject = null;
            if (!IsCreateLikeOperation)
            {
                gameObject = hiveMind.GetTicket().registry.FindGameObject(TargetObjectId, Direction.Neutral);
                if (gameObject == null)
                {
                    return false;
                }
            }
            
            if (OperationType == OperationType.DELETE && gameObject != null)
            {
                return true;
            }

            // A node with no assignments returns false here, before its children are consulted.
            if (this.NimbleAssignments == null || this.NimbleAssignments.Count == 0)
            {
                return false;
            }

            var hasModifying = false;
            // Any available child makes this node available.
            foreach (var child in _objectModChildren)
            {
                if (((IObjectLocator)child).IsAvailable(hiveMind))
                {
                    hasModifying = true;
                    break;
                }
            }

            if (!hasModifying)
            {
                foreach (var nas in this.NimbleAssignments)
                {
                    // For create-like operations gameObject is still null here, so CanApply sees a
                    // context without a target.
                    if (nas.CanApply(new ExecutionContext(gameObject,this)))
                    {
                        hasModifying = true;
                        break;
                    }
                }
            }

            return hasModifying;
        }

        /// <summary>
        /// Returns the indented tree text built by BuildTreeDescription for this node.
        /// </summary>
        string IObjectLocator.GetEntryDescription(TicketTracker hiveMind)
        {
            var gameObject = hiveMind.GetTicket().registry.FindGameObject(TargetObjectId, Direction.Neutral);
            if (gameObject != null) 
            {
                var _ = gameObject.name;
            }
            return BuildTreeDescription(this,hiveMind.GetTicket(),0);
        }

        /// <summary>
        /// Pre-order search: this node is tested first, then each child's subtree in list order, so
        /// the first match wins.
        /// </summary>
        internal ObjectModificationExe FindByTargetId(string objectId)
        {
            // Depth-first over this node and its children
            if (string.Equals(TargetObjectId, objectId, StringComparison.OrdinalIgnoreCase)) return this;
            if (_objectModChildren == null) return null;
            foreach (var ch in _objectModChildren)
            {
                if (ch == null) continue;
                if (ch.FindByTargetId(objectId) is { } found) return found;
            }
            return null;
        }
#endregion
        /// <summary>
        /// Shared empty list returned by Children when the child list is null.
        /// </summary>
        private static readonly IReadOnlyList<IObjectLocator> EmptyChildren =
            Array.Empty<IObjectLocator>();

        // Depth-first pass that applies object settings to the children first, then to this object
        private static void CreateChildrenDfs(ObjectModificationExe fileExe, ref ExecutionContextHolder ctx)
        {
            if (fileExe == null) return;
            
            if (fileExe._objectModChildren != null)
            {
                foreach (var child in fileExe._objectModChildren)
                {
                    CreateChildrenDfs(child,ref ctx);
                }                
            }

            // Uses the full lookup for each node, so it also fills the caches of nodes not yet
            // resolved.
            var created = GetTargetGameObject(fileExe, ctx.ExecutionContext);

            if (created != null)
            {
                // Prefab content is recorded before the settings change, so the file-level undo
                // can restore the object.
                ctx.ExecutionContext.GetTicket().FileUndoManager.RecordPrefabContentFromObject(fileExe.TargetObjectId, created,
                    ctx.ExecutionContext.GetTicket().registry.GameObjectRegistry, ctx.ExecutionContext.GetRegistry());
            }

            if (created != null)
            {
                ObjectModificationHelpers.ApplyObjectSettings(fileExe, created, ctx.ExecutionContext.GetTicket().registry, ctx.ExecutionContext.GetRegistry(),out List<GameObject> _);
            }
        }

        /// <summary>
        /// One line per node, indented by one tab per depth, showing the object name, or NULL when
        /// the registry finds none, and its assignment count; for example depth 1, object Cube and
        /// three assignments gives a tab followed by "Cube (3)".
        /// </summary>
        internal static string BuildTreeDescription(ObjectModificationExe fileExe, ElvoLia.Tickets.Ticket hive, int depth)
        {
            var go = hive.registry.FindGameObject(fileExe.TargetObjectId, Direction.Neutral);
            var name = go != null ? go.name : "NULL";

            var line = string.Format("{0}{1} ({2})",
                new string('\t', depth),
                name,
                fileExe.NimbleAssignments.Count);

            if (fileExe.Children.Count == 0)
            {
                return line;
            }

            // Child lines follow the parent line, each child built one level deeper and joined by
            // newlines.
            return line + "\n" + string.Join("\n", fileExe.Children.OfType<ObjectModificationExe>().Select(ch => BuildTreeDescription(ch, hive, depth + 1)));
        }

        /// <summary>
        /// Read-only list over the owner's four typed lists in the fixed order component, script,
        /// terrain, particle, reading them live on every access.
        /// </summary>
        private sealed class AssignmentView : IReadOnlyList<IModificationHandler>
        {
            private readonly ObjectModificationExe owner;

            internal AssignmentView(ObjectModificationExe owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Sum of the four list sizes, counting a null list as zero.
            /// </summary>
            public int Count
            {
                get
                {
                    var c0 = owner._componentAssignments?.Count ?? 0;
                    var c1 = owner._scriptAssignments?.Count ?? 0;
                    var c2 = owner._terrainAssignments?.Count ?? 0;
                    var c3 = owner._particleSystemAssignments?.Count ?? 0;
                    return c0 + c1 + c2 + c3;
                }
            }

            /// <summary>
            /// Maps a flat index by subtracting each list's size in turn; with sizes 2, 1, 0 and 3,
            /// index 4 becomes 2, then 1, then stays 1 and returns the second particle assignment.
            /// </summary>
            public IModificationHandler this[int index]
            {
                get
                {
                    var componentCount = owner._componentAssignments?.Count ?? 0;
                    // A negative index is passed straight to the component list's indexer.
                    if (index < componentCount)
                    {
                        return owner._componentAssignments[index];
                    }
                    index -= componentCount;

                    var scriptCount = owner._scriptAssignments?.Count ?? 0;
                    if (index < scriptCount)
                    {
                        return owner._scriptAssignments[index];
                    }
                    index -= scriptCount;

                    var terrainCount = owner._terrainAssignments?.Count ?? 0;
                    if (index < terrainCount)
                    {
                        return owner._terrainAssignments[index];
                    }
                    index -= terrainCount;

                    var particleCount = owner._particleSystemAssignments?.Count ?? 0;
                    if (index < particleCount)
                    {
                        return owner._particleSystemAssignments[index];
                    }

                    // An index past the end is logged and yields null instead of an exception, so
                    // callers may receive null.
                    TicketProcessing.Logger.LogNote($"Index '{index}' outside of NimbleModification '{owner.ExeId}' assignments.");
                    return null;
                }
            }

            /// <summary>
            /// Yields items in the same order as the indexer; the view holds no copies, so items
            /// added during the loop may also appear.
            /// </summary>
            public IEnumerator<IModificationHandler> GetEnumerator()
            {
                if (owner._componentAssignments != null)
                {
                    for (var i = 0; i < owner._componentAssignments.Count; i++)
                    {
                        yield return owner._componentAssignments[i];
                    }
                }

                if (owner._scriptAssignments != null)
                {
                    for (var i = 0; i < owner._scriptAssignments.Count; i++)
                    {
                        yield return owner._scriptAssignments[i];
                    }
                }

                if (owner._terrainAssignments != null)
                {
                    for (var i = 0; i < owner._terrainAssignments.Count; i++)
                    {
                        yield return owner._terrainAssignments[i];
                    }
                }

                if (owner._particleSystemAssignments != null)
                {
                    for (var i = 0; i < owner._particleSystemAssignments.Count; i++)
                    {
                        yield return owner._particleSystemAssignments[i];
                    }
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Read-only wrapper that carries the tracker through CreateChildrenDfs.
        /// </summary>
        private readonly struct ExecutionContextHolder
        {
            public readonly TicketTracker ExecutionContext;

            public ExecutionContextHolder(TicketTracker executionContext)
            {
                ExecutionContext = executionContext;
            }
        }
    }
}
