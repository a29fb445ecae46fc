/*
 * Plain data holders that carry a ticket's input and gathered context to the unified builder;
 * PromptBuilder fills them, with BuildInput producing the input tree and BuildContext the context
 * tree. The properties hold no logic. The three Groups lists start as empty lists, so they are
 * non-null on a new object, while every other reference property starts null until it is assigned.
 */
using System.Collections.Generic;

namespace ElvoLia
{
    public class UnifiedBuilderContextDto
    {
        public UnifiedBuilderSceneContextDto Scene { get; set; }
        public UnifiedBuilderPrefabsContextDto Prefabs { get; set; }
        public UnifiedBuilderFilesContextDto Files { get; set; }
        public UnifiedBuilderCodebaseContextDto Codebase { get; set; }
        /// <summary>
        /// BuildContext fills this with the serialized ticket context, or "[]" when blank, cut at a
        /// line boundary once it exceeds 150000 characters.
        /// </summary>
        public string RefValPopulatedHierarchy { get; set; }
    }

    public class UnifiedBuilderInputDto
    {
        public UnifiedBuilderProjectMetadataDto ProjectMetadata { get; set; }
        public UnifiedBuilderRequestDto Request { get; set; }
        /// <summary>
        /// Readable text of the first scene group only, or "[]" when there is no first group or it
        /// prints blank.
        /// </summary>
        public string EssentialSceneHierarchy { get; set; }
        public UnifiedBuilderGenericDto Generic { get; set; }
    }

    public class UnifiedBuilderProjectMetadataDto
    {
        public string ProjectDimension { get; set; }
        public string GamePerspective { get; set; }
        public string UnitySettings { get; set; }
        public string GameDescription { get; set; }
        public string ElvoLiaMode { get; set; }
    }

    public class UnifiedBuilderRequestDto
    {
        public string UserPrompt { get; set; }
        public string UserReferences { get; set; }
        public string AnswerSoFar { get; set; }
        /// <summary>
        /// BuildInput leaves this null when the history is null or empty, rather than sending an
        /// empty history.
        /// </summary>
        public Tickets.ChatHistory ChatHistory { get; set; }
    }

    public class UnifiedBuilderGenericDto
    {
        /// <summary>
        /// Set only when GlobalState.Settings.ForceFullMode is on; otherwise null.
        /// </summary>
        public string ForceExecutionMode { get; set; }
        public string PromptEvaluationRaw { get; set; }
        public string McpTranscript { get; set; }
        public List<AnimatorTargetData> ProjectTargetAnimatorControllerPairs { get; set; }
    }

    public class UnifiedBuilderSceneContextDto
    {
        public List<UnifiedBuilderObjectContextGroupDto> Groups { get; set; } = new();
        /// <summary>
        /// Null when the ticket's user-reference group is missing or holds no objects.
        /// </summary>
        public UnifiedBuilderObjectContextGroupDto UserReferences { get; set; }
    }

    public class UnifiedBuilderPrefabsContextDto
    {
        public List<UnifiedBuilderObjectContextGroupDto> Groups { get; set; } = new();
        public UnifiedBuilderObjectContextGroupDto UserReferences { get; set; }
    }

    public class UnifiedBuilderFilesContextDto
    {
        public List<UnifiedBuilderFileContextGroupDto> Groups { get; set; } = new();
        public UnifiedBuilderFileContextGroupDto UserReferences { get; set; }
    }

    public class UnifiedBuilderCodebaseContextDto
    {
        public string CrawlerOutput { get; set; }
        public List<NimbleScript> WholeScripts { get; set; }
    }

    public class UnifiedBuilderObjectContextGroupDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool CollapseContext { get; set; }
        /// <summary>
        /// JSON text built by ObjectContextGroupPrinter.BuildDataJSON from the source group.
        /// </summary>
        public string Data { get; set; }
    }

    public class UnifiedBuilderFileContextGroupDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Data { get; set; }
    }
}
