using System;
using App.Config;
using App.Factories;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// The pushed "scene.search_source" command: searches the open scene and answers with the
    /// found objects as a context group, which the ticket keeps unstaged until a manage command
    /// stages it. A payload that does not parse leaves ErrorMessage set and the command does
    /// nothing.
    /// </summary>
    [Serializable]
    internal class SearchScene : IResultProvider<object>
    {
        [JsonProperty("Command_SeS")] [SerializeField] internal string Command;
        [JsonProperty("Arguments_SeS")] [SerializeField] internal SearchArguments Arguments;
        [JsonProperty("ContextGroup_SeS")] [SerializeField] internal ObjectContextGroup ContextGroup;
        [JsonProperty("ErrorMessage_SeS")] [SerializeField] internal string ErrorMessage;
        [JsonProperty("ContextName_SeS")] [SerializeField] internal string ContextName;
        [JsonProperty("CollapseContext_SeS")] [SerializeField] internal bool CollapseContext;
        [JsonProperty("Result_SeS")] [SerializeField] internal UnifiedBuilderObjectContextGroupDto Result;

        internal SearchScene(string payload)
        {
            try
            {
                SearchScene parsed = CommandFactory.CreateSceneSearch(payload);
                Command = parsed.Command;
                Arguments = parsed.Arguments;
                ContextGroup = parsed.ContextGroup;
                ContextName = parsed.ContextName;
                CollapseContext = parsed.CollapseContext;
                ErrorMessage = string.Empty;
            }
            catch (Exception ex)
            {
                Command = string.Empty;
                ContextGroup = new ObjectContextGroup();
                ErrorMessage = "[ERROR] Invalid scene search payload: " + ex.Message;
                TicketProcessing.Logger.LogNote(ErrorMessage + "\n" + payload);
            }
        }

        [JsonConstructor]
        internal SearchScene(
            [JsonProperty("Command_SeS")] string command,
            [JsonProperty("Arguments_SeS")] SearchArguments arguments,
            [JsonProperty("ContextGroup_SeS")] ObjectContextGroup contextGroup,
            [JsonProperty("ErrorMessage_SeS")] string errorMessage,
            [JsonProperty("ContextName_SeS")] string contextName,
            [JsonProperty("CollapseContext_SeS")] bool collapseContext,
            [JsonProperty("Result_SeS")] UnifiedBuilderObjectContextGroupDto result = null)
        {
            Command = command ?? string.Empty;
            Arguments = arguments;
            ContextGroup = contextGroup ?? new ObjectContextGroup();
            ErrorMessage = errorMessage ?? string.Empty;
            ContextName = contextName ?? string.Empty;
            CollapseContext = collapseContext;
            Result = result;
        }

        internal void ClearResult()
        {
            Result = null;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Runs the search against the ticket's registry and names the found group after the
        /// requested context, with an id that is new in the ticket's context.
        /// </summary>
        internal void RunSearch(Ticket ticket)
        {
            if (!string.IsNullOrEmpty(ErrorMessage) || ticket == null)
            {
                return;
            }

            if (!SceneSearch.RunSearch(this, ticket.registry))
            {
                return;
            }

            ContextGroup.Name = ContextName;
            ContextGroup.CollapseContext = CollapseContext;
            ContextGroup.Id = ticket.ticketContext?.NewGroupId(ContextName) ?? ContextName;
        }

        public bool CanProcess(TicketProcessData ticketData)
        {
            Ticket ticket = ticketData?.Ticket;
            RunSearch(ticket);
            if (!string.IsNullOrEmpty(ErrorMessage) || ticket == null)
            {
                return false;
            }

            ticket.ticketContext?.sceneContext.unstagedGroups.Add(ContextGroup);
            Result = ToResult(ContextGroup);
            return true;
        }

        /// <summary>
        /// The found group as it is answered: its id, name, collapse flag and printed data.
        /// </summary>
        internal static UnifiedBuilderObjectContextGroupDto ToResult(ObjectContextGroup group)
        {
            return new UnifiedBuilderObjectContextGroupDto
            {
                Id = group.Id,
                Name = group.Name,
                CollapseContext = group.CollapseContext,
                Data = ObjectContextGroupPrinter.BuildDataJSON(group)
            };
        }

        public string GetName() => string.IsNullOrEmpty(ErrorMessage) ? ContextGroup.ToReadableString() : ErrorMessage;

        public object GetResult() => Result;
    }

    /// <summary>
    /// The pushed "prefabs.search_source" command, the prefab twin of SearchScene.
    /// </summary>
    [Serializable]
    internal class SearchPrefabs : IResultProvider<object>
    {
        [JsonProperty("Command_SeP")] [SerializeField] internal string Command;
        [JsonProperty("Arguments_SeP")] [SerializeField] internal SearchArguments Arguments;
        [JsonProperty("ContextGroup_SeP")] [SerializeField] internal ObjectContextGroup ContextGroup;
        [JsonProperty("ErrorMessage_SeP")] [SerializeField] internal string ErrorMessage;
        [JsonProperty("ContextName_SeP")] [SerializeField] internal string ContextName;
        [JsonProperty("CollapseContext_SeP")] [SerializeField] internal bool CollapseContext;
        [JsonProperty("Result_SeP")] [SerializeField] internal UnifiedBuilderObjectContextGroupDto Result;

        internal SearchPrefabs(string payload)
        {
            try
            {
                SearchPrefabs parsed = CommandFactory.CreatePrefabsSearch(payload);
                Command = parsed.Command;
                Arguments = parsed.Arguments;
                ContextGroup = parsed.ContextGroup;
                ContextName = parsed.ContextName;
                CollapseContext = parsed.CollapseContext;
                ErrorMessage = string.Empty;
            }
            catch (Exception ex)
            {
                Command = string.Empty;
                ContextGroup = new ObjectContextGroup();
                ErrorMessage = "[ERROR] Invalid prefab search payload: " + ex.Message;
                TicketProcessing.Logger.LogNote(ErrorMessage + "\n" + payload);
            }
        }

        [JsonConstructor]
        internal SearchPrefabs(
            [JsonProperty("Command_SeP")] string command,
            [JsonProperty("Arguments_SeP")] SearchArguments arguments,
            [JsonProperty("ContextGroup_SeP")] ObjectContextGroup contextGroup,
            [JsonProperty("ErrorMessage_SeP")] string errorMessage,
            [JsonProperty("ContextName_SeP")] string contextName,
            [JsonProperty("CollapseContext_SeP")] bool collapseContext,
            [JsonProperty("Result_SeP")] UnifiedBuilderObjectContextGroupDto result = null)
        {
            Command = command ?? string.Empty;
            Arguments = arguments;
            ContextGroup = contextGroup ?? new ObjectContextGroup();
            ErrorMessage = errorMessage ?? string.Empty;
            ContextName = contextName ?? string.Empty;
            CollapseContext = collapseContext;
            Result = result;
        }

        public bool CanProcess(TicketProcessData ticketData)
        {
            Ticket ticket = ticketData?.Ticket;
            if (!string.IsNullOrEmpty(ErrorMessage) || ticket == null)
            {
                return false;
            }

            Result = null;
            if (!PrefabSearch.FillSearchContext(this, ticket.registry))
            {
                return false;
            }

            ContextGroup.Name = ContextName;
            ContextGroup.CollapseContext = CollapseContext;
            ContextGroup.Id = ticket.ticketContext?.NewGroupId(ContextName) ?? ContextName;
            ticket.ticketContext?.prefabsContext.unstagedGroups.Add(ContextGroup);
            Result = SearchScene.ToResult(ContextGroup);
            return true;
        }

        public string GetName() => string.IsNullOrEmpty(ErrorMessage) ? ContextGroup.ToReadableString() : ErrorMessage;

        public object GetResult() => Result;
    }

    /// <summary>
    /// The pushed "files.search_source" command: searches the project's files and answers with
    /// the found files as a context group.
    /// </summary>
    [Serializable]
    internal class SearchFiles : IResultProvider<object>
    {
        [JsonProperty("Command_SeF")] [SerializeField] internal string Command;
        [JsonProperty("Arguments_SeF")] [SerializeField] internal FilesSearchArguments Arguments;
        [JsonProperty("ContextGroup_SeF")] [SerializeField] internal FileContextGroup ContextGroup;
        [JsonProperty("ErrorMessage_SeF")] [SerializeField] internal string ErrorMessage;
        [JsonProperty("ContextName_SeF")] [SerializeField] internal string ContextName;
        [JsonProperty("Result_SeF")] [SerializeField] internal UnifiedBuilderFileContextGroupDto Result;

        internal SearchFiles(string payload)
        {
            try
            {
                SearchFiles parsed = CommandFactory.CreateFilesSearch(payload);
                Command = parsed.Command;
                Arguments = parsed.Arguments;
                ContextGroup = parsed.ContextGroup;
                ContextName = parsed.ContextName;
                ErrorMessage = string.Empty;
            }
            catch (Exception ex)
            {
                Command = string.Empty;
                ContextGroup = new FileContextGroup();
                ErrorMessage = "[ERROR] Invalid files search payload: " + ex.Message;
                TicketProcessing.Logger.LogNote(ErrorMessage + "\n" + payload);
            }
        }

        [JsonConstructor]
        internal SearchFiles(
            [JsonProperty("Command_SeF")] string command,
            [JsonProperty("Arguments_SeF")] FilesSearchArguments arguments,
            [JsonProperty("ContextGroup_SeF")] FileContextGroup contextGroup,
            [JsonProperty("ErrorMessage_SeF")] string errorMessage,
            [JsonProperty("ContextName_SeF")] string contextName,
            [JsonProperty("Result_SeF")] UnifiedBuilderFileContextGroupDto result = null)
        {
            Command = command ?? string.Empty;
            Arguments = arguments;
            ContextGroup = contextGroup ?? new FileContextGroup();
            ErrorMessage = errorMessage ?? string.Empty;
            ContextName = contextName ?? string.Empty;
            Result = result;
        }

        internal void ClearErrorState()
        {
            ErrorMessage = string.Empty;
        }

        public bool CanProcess(TicketProcessData ticketData)
        {
            Ticket ticket = ticketData?.Ticket;
            if (!string.IsNullOrEmpty(ErrorMessage) || ticket == null)
            {
                return false;
            }

            Result = null;
            if (!FileSearchExecutor.ExecuteSearch(this, ticket.registry))
            {
                return false;
            }

            ContextGroup.Name = ContextName;
            ContextGroup.Id = ticket.ticketContext?.NewGroupId(ContextName) ?? ContextName;
            ticket.ticketContext?.filesContext.unstagedGroups.Add(ContextGroup);
            Result = new UnifiedBuilderFileContextGroupDto
            {
                Id = ContextGroup.Id,
                Name = ContextGroup.Name,
                Data = FileContextGroupPrinter.BuildDataJSON(ContextGroup, true)
            };
            return true;
        }

        public string GetName() => string.IsNullOrEmpty(ErrorMessage) ? ContextGroup.ToContextString(true, null) : ErrorMessage;

        public object GetResult() => Result;
    }
}
