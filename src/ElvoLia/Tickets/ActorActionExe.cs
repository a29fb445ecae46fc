/*
 * Describes an actor as a name, instance type, appearance and parent id, together with its
 * component, script and script-member assignments and a tree of nested child actors. The same keys
 * serve both Unity serialization and Newtonsoft JSON, which uses the _AAE property names. The
 * parameterless constructor starts every list empty. The copy constructor builds new lists and
 * recursively copies the child tree. The JSON constructor stores what it receives and supplies a
 * default only for the setups list.
 */
using System;
using System.Collections.Generic;
using ElvoLia.Interactors;
using ElvoLia.NimbleModifications;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    [Serializable]
    internal class ActorActionExe
    {
        [JsonProperty("Name_AAE")]
        [SerializeField] internal string Name;

        [JsonProperty("InstanceType_AAE")]
        [SerializeField] internal string InstanceType;

        [JsonProperty("Appearance_AAE")]
        [SerializeField] internal string Appearance;

        [JsonProperty("ParentID_AAE")]
        [SerializeField] internal string ParentID;

        [JsonProperty("Components_AAE")]
        [SerializeField] internal List<ComponentAssignment> Components;

        [JsonProperty("Scripts_AAE")]
        [SerializeField] internal List<ScriptAssignment> Scripts;
        
        /// <summary>
        /// SerializeReference makes Unity store this self-typed list by reference rather than
        /// inlining it by value.
        /// </summary>
        [JsonProperty("Children_AAE")]
        [SerializeReference] internal List<ActorActionExe> Children;

        [JsonProperty("Setups_AAE")]
        [SerializeField] internal List<ScriptMemberSetup> ScriptMemberAssignments;

        internal ActorActionExe()
        {
            Components = new List<ComponentAssignment>();
            Scripts = new List<ScriptAssignment>();
            Children = new List<ActorActionExe>();
            ScriptMemberAssignments = new List<ScriptMemberSetup>();
        }

        /// <summary>
        /// The source's lists must be non-null, since both the List constructor and foreach throw
        /// on null. The copy gets new lists, so adding or removing entries leaves the source
        /// unchanged. Children is copied recursively, one new ActorActionExe per child.
        /// </summary>
        internal ActorActionExe(ActorActionExe actor)
        {
            Name = actor.Name;
            InstanceType = actor.InstanceType;
            Appearance = actor.Appearance;
            ParentID = actor.ParentID;
            Components = new List<ComponentAssignment>(actor.Components);
            Scripts = new List<ScriptAssignment>(actor.Scripts);
            Children = new List<ActorActionExe>();
            foreach (var child in actor.Children)
            {
                Children.Add(new ActorActionExe(child));
            }
            ScriptMemberAssignments = new List<ScriptMemberSetup>(actor.ScriptMemberAssignments);
        }

        [JsonConstructor]
        internal ActorActionExe([JsonProperty("Name_AAE")] string Name,
            [JsonProperty("InstanceType_AAE")] string InstanceType,
            [JsonProperty("Appearance_AAE")] string Appearance,
            [JsonProperty("ParentID_AAE")] string ParentID,
            [JsonProperty("Components_AAE")] List<ComponentAssignment> Components,
            [JsonProperty("Scripts_AAE")] List<ScriptAssignment> Scripts,
            [JsonProperty("Children_AAE")] List<ActorActionExe> Children,
            [JsonProperty("Setups_AAE")] List<ScriptMemberSetup> ScriptSetups)
        {
            this.Name = Name;
            this.InstanceType = InstanceType;
            this.Appearance = Appearance;
            this.ParentID = ParentID;
            this.Components = Components;
            this.Scripts = Scripts;
            this.Children = Children;
            // Only the setups list gets a default. Other lists stay null when their JSON key is
            // absent.
            this.ScriptMemberAssignments = ScriptSetups ?? new List<ScriptMemberSetup>();
        }

        /// <summary>
        /// Refreshes the ticket's registry and does not use any of this actor's fields.
        /// </summary>
        internal void RefreshRegistry(Ticket ticket)
        {
            ticket.registry.RefreshGameObjects();
        }
    }
}
