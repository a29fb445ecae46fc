/*
 * Defines the JSON input for a unified builder call: project metadata, the user's request with
 * optional chat history, a scene hierarchy string, and generic options such as a forced execution
 * mode and animator controller pairs. A separate context shape sorts scene, prefab and file
 * context into named groups, each with an optional user-references group, and adds codebase data
 * made of crawler output and whole scripts. Every field has both JsonProperty and SerializeField,
 * so the same objects serialize through Newtonsoft.Json and through Unity. The classes hold no
 * logic.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElvoLia.Tickets;
using UnityEngine;

namespace ElvoLia
{
    [Serializable]
    internal class UnifiedBuilderInputDto
    {
        [JsonProperty("projectMetadata")]
        [SerializeField]
        public UnifiedBuilderProjectMetadataDto ProjectMetadata;

        [JsonProperty("request")]
        [SerializeField]
        public UnifiedBuilderRequestDto Request;

        [JsonProperty("essentialSceneHierarchy")]
        [SerializeField]
        public string EssentialSceneHierarchy;

        [JsonProperty("generic")]
        [SerializeField]
        public UnifiedBuilderGenericDto Generic;
    }

    [Serializable]
    public class UnifiedBuilderProjectMetadataDto
    {
        [JsonProperty("projectDimension")]
        [SerializeField]
        public string ProjectDimension;

        [JsonProperty("gamePerspective")]
        [SerializeField]
        public string GamePerspective;

        [JsonProperty("unitySettings")]
        [SerializeField]
        public string UnitySettings;

        [JsonProperty("gameDescription")]
        [SerializeField]
        public string GameDescription;

        [JsonProperty("elvoLiaMode")]
        [SerializeField]
        public string ElvoLiaMode;
    }

    [Serializable]
    internal class UnifiedBuilderRequestDto
    {
        [JsonProperty("userPrompt")]
        [SerializeField]
        public string UserPrompt;

        [JsonProperty("userReferences")]
        [SerializeField]
        public string UserReferences;

        [JsonProperty("answerSoFar")]
        [SerializeField]
        public string AnswerSoFar;

        /// <summary>
        /// Omitted when null, so a request with no history sends no chatHistory key rather than an
        /// explicit null.
        /// </summary>
        [JsonProperty("chatHistory", NullValueHandling = NullValueHandling.Ignore)]
        [SerializeField]
        public ChatHistory ChatHistory;
    }

    [Serializable]
    public class UnifiedBuilderContextDto
    {
        [JsonProperty("scene")]
        [SerializeField]
        public UnifiedBuilderSceneContextDto Scene;

        [JsonProperty("prefabs")]
        [SerializeField]
        public UnifiedBuilderPrefabsContextDto Prefabs;

        [JsonProperty("files")]
        [SerializeField]
        public UnifiedBuilderFilesContextDto Files;

        [JsonProperty("codebase")]
        [SerializeField]
        public UnifiedBuilderCodebaseContextDto Codebase;

        [JsonProperty("refValPopulatedHierarchy")]
        [SerializeField]
        public string RefValPopulatedHierarchy;
    }

    [Serializable]
    public class UnifiedBuilderSceneContextDto
    {
        [JsonProperty("groups")]
        [SerializeField]
        public List<UnifiedBuilderObjectContextGroupDto> Groups;

        /// <summary>
        /// Scene, prefab and file context each hold a list of groups plus this optional
        /// user-references group. The group is dropped from the JSON when null, while a null Groups
        /// list is still written as null.
        /// </summary>
        [JsonProperty("userReferences", NullValueHandling = NullValueHandling.Ignore)]
        [SerializeField]
        public UnifiedBuilderObjectContextGroupDto UserReferences;
    }

    [Serializable]
    public class UnifiedBuilderPrefabsContextDto
    {
        [JsonProperty("groups")]
        [SerializeField]
        public List<UnifiedBuilderObjectContextGroupDto> Groups;

        [JsonProperty("userReferences", NullValueHandling = NullValueHandling.Ignore)]
        [SerializeField]
        public UnifiedBuilderObjectContextGroupDto UserReferences;
    }

    [Serializable]
    public class UnifiedBuilderFilesContextDto
    {
        [JsonProperty("groups")]
        [SerializeField]
        public List<UnifiedBuilderFileContextGroupDto> Groups;

        [JsonProperty("userReferences", NullValueHandling = NullValueHandling.Ignore)]
        [SerializeField]
        public UnifiedBuilderFileContextGroupDto UserReferences;
    }

    [Serializable]
    public class UnifiedBuilderCodebaseContextDto
    {
        [JsonProperty("crawlerOutput")]
        [SerializeField]
        public string CrawlerOutput;

        [JsonProperty("wholeScripts")]
        [SerializeField]
        public List<NimbleScript> WholeScripts;
    }

    [Serializable]
    public class UnifiedBuilderGenericDto
    {
        [JsonProperty("forceExecutionMode")]
        [SerializeField]
        public string ForceExecutionMode;

        /// <summary>
        /// Only these two generic strings are omitted when null. ForceExecutionMode and the
        /// animator pairs are written as null when unset, following Newtonsoft.Json's default.
        /// </summary>
        [JsonProperty("promptEvaluationRaw", NullValueHandling = NullValueHandling.Ignore)]
        [SerializeField]
        public string PromptEvaluationRaw;

        [JsonProperty("mcpTranscript", NullValueHandling = NullValueHandling.Ignore)]
        [SerializeField]
        public string McpTranscript;

        [JsonProperty("projectTargetAnimatorControllerPairs")]
        [SerializeField]
        public Dictionary<string, string> ProjectTargetAnimatorControllerPairs;
    }

    [Serializable]
    public class UnifiedBuilderObjectContextGroupDto
    {
        [JsonProperty("id")]
        [SerializeField]
        public string Id;

        [JsonProperty("name")]
        [SerializeField]
        public string Name;

        [JsonProperty("collapseContext")]
        [SerializeField]
        public bool CollapseContext;

        /// <summary>
        /// Object groups carry any JSON value here as a JToken, while file groups below carry their
        /// data as a plain string.
        /// </summary>
        [JsonProperty("data")]
        [SerializeField]
        public JToken Data;
    }

    [Serializable]
    public class UnifiedBuilderFileContextGroupDto
    {
        [JsonProperty("id")]
        [SerializeField]
        public string Id;

        [JsonProperty("name")]
        [SerializeField]
        public string Name;

        [JsonProperty("data")]
        [SerializeField]
        public string Data;
    }
}
