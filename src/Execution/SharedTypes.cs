/*
 * Declares shared contracts and data shapes used across several namespaces. They are interfaces
 * for locating entries, providing results, building node trees, handling modifications, holding
 * project session state and listening for ticket updates. Alongside them are enums with explicit
 * numbers and serializable structs whose JSON key names are fixed by Newtonsoft's JsonProperty
 * attributes. No member here holds logic, so behaviour lives entirely in implementers and callers.
 * Where an enum passes through Newtonsoft without a string converter it is written as its number,
 * so changing a listed value changes what existing data means.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace Execution
{
	/// <summary>
	/// Every method except GetLabel, Reset, CanHandleCommand and HandleCommand takes a
	/// TicketTracker, so the tracker is an input to each of those calls.
	/// </summary>
	internal interface IObjectLocator
	{
		string GetLabel();

		bool IsAvailable(TicketTracker tracker);

		OperationResult FindEntry(TicketTracker tracker);

		(GameObject, OperationResult) FindEntryWithObject(TicketTracker tracker, bool includeObject);

		(GameObject, OperationResult) ResolveEntryWithObject(TicketTracker tracker, bool includeObject);

		OperationResult ResolveEntry(TicketTracker tracker);

		OperationResult LoadEntry(TicketTracker tracker, bool includeObject);

		OperationResult TryLoadEntry(TicketTracker tracker, bool includeObject);

		OperationResult LoadEntryOnly(TicketTracker tracker);

		OperationResult TryLoadEntryOnly(TicketTracker tracker);

		OperationResult CreateEntry(TicketTracker tracker, bool includeObject);

		OperationResult TryCreateEntry(TicketTracker tracker, bool includeObject);

		bool CanHandleCommand(App.Factories.Capabilities capabilities);

		void HandleCommand(App.Factories.Capabilities capabilities);

		void Reset();

		int CountEntries(TicketTracker tracker, bool includeObject);

		int GetEntryCount(TicketTracker tracker);

		bool IsEntryEmpty(TicketTracker tracker);

		string GetEntryDescription(TicketTracker tracker);
	}

	/// <summary>
	/// Primary is 0, so an EntryPriority field that is never assigned reads as Primary.
	/// </summary>
	internal enum EntryPriority
	{
		Primary = 0,
		Secondary = 1,
		Tertiary = 2
	}

	/// <summary>
	/// Being a struct, a ViewportRect is copied on assignment, and a default instance has Index and
	/// Count of 0 and all four vectors at zero.
	/// </summary>
	internal struct ViewportRect
	{
		internal int Index;

		internal int Count;

		internal Vector2 Origin;

		internal Vector2 Size;

		internal Vector2 Pivot;

		internal Vector2 Offset;
	}

	internal enum TransitionKind
	{
		Alpha = 0,
		Beta = 1,
		Gamma = 2,
		Delta = 3
	}
}

namespace Common
{
	/// <summary>
	/// SlotA is 0, so default(SlotKind) is SlotA.
	/// </summary>
	internal enum SlotKind
	{
		SlotA = 0,
		SlotB = 1,
		SlotC = 2,
		SlotD = 3
	}

	/// <summary>
	/// Every member is declared internal, so it can be reached only from inside this assembly, even
	/// through an IDescribable reference.
	/// </summary>
	internal interface IDescribable
	{
		internal string Title { get; }

		internal IReadOnlyList<string> Tags { get; }

		internal string Description { get; }

		internal bool IsValid(string value);

		internal bool IsKnown(string value);

		internal string ConvertFilter(App.AssetPaths.AssetPathManager pathManager);

		/// <summary>
		/// When a call goes through IDescribable and leaves out exact, the default false comes from
		/// this declaration, whatever default an implementing method declares.
		/// </summary>
		internal bool Matches(string value, bool exact = false);

		internal object ResolveValue(ElvoLia.Tickets.NimbleRegistry registry, string key);
	}

	/// <summary>
	/// Pending is 0, so an unassigned ScanResult reads as Pending.
	/// </summary>
	internal enum ScanResult
	{
		Pending = 0,
		Found = 1,
		Missing = 2
	}
}

namespace App.Config
{
	/// <summary>
	/// Values rise from Never at 0 to Always at 3, and default(RetryPolicy) is Never.
	/// </summary>
	internal enum RetryPolicy
	{
		Never = 0,
		Once = 1,
		Sometimes = 2,
		Always = 3
	}

	/// <summary>
	/// Because T is declared out and appears only as GetResult's return type, the interface is
	/// covariant. For reference types, an IResultProvider&lt;string&gt; can be used where an
	/// IResultProvider&lt;object&gt; is expected.
	/// </summary>
	internal interface IResultProvider<out T>
	{
		bool CanProcess(ElvoLia.TicketProcessData ticketData);

		string GetName();

		T GetResult();
	}

	internal interface INode
	{
		string Key { get; }

		INode Clone();

		/// <summary>
		/// The optional report defaults to null, so calls through INode that omit it pass null to
		/// the implementation. This holds for Attach, Detach and Merge alike.
		/// </summary>
		ChangeReport Attach(INode node, ChangeReport report = null);

		ChangeReport Detach(INode node, ChangeReport report = null);

		ChangeReport Merge(INode node, ChangeReport report = null);
	}

	internal interface ILongIntConverter
	{
		ElvoLia.LongC ToLongValue(ElvoLia.Interactors.Commands.FileSearchNode node);

		ElvoLia.IntValue ToIntValue(ElvoLia.Interactors.Commands.FileSearchNode node);
	}

	internal interface ISearchCollector
	{
		HashSet<string> CollectMatches(FileSearchIndex index, List<ElvoLia.Interactors.Commands.FileSearchNode> nodes, List<string> terms);
	}

	/// <summary>
	/// Same shape as IResultProvider, except that processing is awaited: ProcessAsync returns
	/// Task&lt;bool&gt; where IResultProvider has CanProcess returning bool. It is also covariant
	/// in T.
	/// </summary>
	internal interface IAsyncResultProvider<out T>
	{
		Task<bool> ProcessAsync(ElvoLia.TicketProcessData ticketData);

		string GetName();

		T GetResult();
	}
}

namespace AnimatorExport
{
	/// <summary>
	/// Every method takes the same ExecutionContext. Four return a ModificationResult, while
	/// CanApply and CanRevert return bool.
	/// </summary>
	internal interface IModificationHandler
	{
		ElvoLia.NimbleModifications.ModificationResult Apply(Execution.ExecutionContext context);

		ElvoLia.NimbleModifications.ModificationResult Revert(Execution.ExecutionContext context);

		ElvoLia.NimbleModifications.ModificationResult Preview(Execution.ExecutionContext context);

		bool CanApply(Execution.ExecutionContext context);

		ElvoLia.NimbleModifications.ModificationResult Execute(Execution.ExecutionContext context);

		bool CanRevert(Execution.ExecutionContext context);
	}

	internal interface IProjectSession
	{
		void ClearState();

		void Save();

		ElvoLia.Database.Data.UIStateData GetUiState();

		void SetUiState(ElvoLia.Database.Data.UIStateData uiState);

		ElvoLia.AssetLibraryData GetAssetLibrary();

		ElvoLia.Database.Data.UserSubscriptionData GetSubscription();

		void SetSubscription(ElvoLia.Database.Data.UserSubscriptionData subscription);

		/// <summary>
		/// The Group attribute is attached to this interface method only. Reflection on an
		/// implementing class's CountTickets will not find it, because attributes are not inherited
		/// from interface members.
		/// </summary>
		[TicketProcessing.Group("Copying tickets from database")]
		int CountTickets();

		List<ElvoLia.Tickets.Ticket> GetTickets();

		ElvoLia.Tickets.Ticket FindTicket(string ticketId);

		void AddTicket(ElvoLia.Tickets.Ticket ticket);

		bool HasTicket(string ticketId);

		int GetTicketAt(int index);

		void Refresh();

		ElvoLia.Database.Data.ProjectSourceOfTruth GetSourceOfTruth();

		void SetSourceOfTruth(ElvoLia.Database.Data.ProjectSourceOfTruth sourceOfTruth);

		string GetProjectPath();

		string GetProjectName();

		bool IsNameTaken(string name);

		List<ElvoLia.Tickets.FloatingAction> GetFloatingActions();

		void AddFloatingAction(ElvoLia.Tickets.FloatingAction action);

		void ClearFloatingActions();

		List<ElvoLia.Tickets.LoadingAction> GetLoadingActions();

		void AddLoadingAction(ElvoLia.Tickets.LoadingAction action);

		void ClearLoadingActions();

		string GetSelectedId();

		void SetSelectedId(string id);

		string GetLastError();

		string GetVersion();

		string GetTicketLabel(string ticketId);

		string GetLocale();

		void SetLocale(string locale);

		bool IsDirty();

		void SetDirty(bool dirty);

		ElvoLia.Database.Data.ElvoLiaSettings GetSettings();

		void SetSettings(ElvoLia.Database.Data.ElvoLiaSettings settings);

		void SaveDocumentAsync(string path, string content, Task task);

		void DeleteTicketById(string ticketId);

		List<string> GetTicketIds();

		List<string> GetTicketIdsFiltered(App.AssetPaths.AssetPathManager pathManager);
	}
}

namespace ElvoLia
{
	/// <summary>
	/// Newtonsoft writes these fields under the JsonProperty names. An unset is_client_request is
	/// false, and a null query is written as "query": null because no NullValueHandling is given.
	/// </summary>
	[Serializable]
	internal struct AnimationSearchRequestData
	{
		[JsonProperty("query")]
		public string query;

		[JsonProperty("is_client_request")]
		public bool is_client_request;
	}

	[Serializable]
	internal struct AudioSearchRequestData
	{
		[JsonProperty("query")]
		public string query;

		[JsonProperty("k_limit")]
		public int k_limit;

		[JsonProperty("is_client_request")]
		public bool is_client_request;
	}

	/// <summary>
	/// Undefined is -1 rather than 0, so default(BooleanSetState) and any unassigned field read as
	/// False. The unknown state therefore has to be assigned explicitly.
	/// </summary>
	[Serializable]
	internal enum BooleanSetState
	{
		Undefined = -1,
		False = 0,
		True = 1
	}

	/// <summary>
	/// Numbers skip 5, so casting 5 yields a value with no name. The listed numbers equal those of
	/// Unity's AnimatorConditionMode members with the same names.
	/// </summary>
	[Serializable]
	internal enum ConditionMode
	{
		If = 1,
		IfNot = 2,
		Greater = 3,
		Less = 4,
		Equals = 6,
		NotEqual = 7
	}

	/// <summary>
	/// With NullValueHandling.Ignore, a null project_type or History is left out of the JSON
	/// entirely. When reading, a missing key leaves that field null. prompt is always written, as
	/// null if unset.
	/// </summary>
	[Serializable]
	public struct CrawlerPromptData
	{
		[JsonProperty("prompt")]
		public string prompt;

		[JsonProperty("project_type", NullValueHandling = NullValueHandling.Ignore)]
		public string project_type;

		[JsonProperty("history", NullValueHandling = NullValueHandling.Ignore)]
		public List<CrawlerMessageData> History;
	}

	[Serializable]
	public struct GeneratedMeshResponse
	{
		[JsonProperty("signed_asset_url")]
		public string SignedAssetUrl;

		[JsonProperty("signed_thumbnail_url")]
		public string SignedThumbnailUrl;
	}

	[Serializable]
	public struct ImageSizeParameter
	{
		[JsonProperty("width")]
		public int width;

		[JsonProperty("height")]
		public int height;
	}

	[Serializable]
	public struct KeywordPlacerQueryResult
	{
		[JsonProperty("result")]
		public string result;

		[JsonProperty("aiResponse", NullValueHandling = NullValueHandling.Ignore)]
		public string aiResponse;
	}

	[Serializable]
	internal enum ObjectPlacementMode
	{
		Absolute = 0,
		RaycastDown = 1,
		RaycastDownFromSky = 2,
		RaycastDownFromY0 = 3,
		ScreenshotUvRaycast = 4
	}

	/// <summary>
	/// Values start at 3000, so default(OperationType) is 0, which is none of the named members.
	/// </summary>
	[Serializable]
	internal enum OperationType
	{
		MODIFY = 3000,
		CREATE = 3001,
		DELETE = 3002,
		DELETE_AFTER_CUT = 3003
	}

	[Serializable]
	internal enum ParameterType
	{
		Float = 0,
		Int = 1,
		Bool = 2,
		Trigger = 3
	}

	[Serializable]
	internal struct PromptData
	{
		[JsonProperty("inputData", NullValueHandling = NullValueHandling.Ignore)]
		public UnifiedBuilderInputDto inputData;
	}

	/// <summary>
	/// inputData has no NullValueHandling, so a null one is written as "inputData": null, while a
	/// null AnswerSoFar or ChatHistory is omitted. The attribute names, not the C# field names,
	/// decide the JSON keys, for example AnswerSoFar is sent as answerSoFar.
	/// </summary>
	[Serializable]
	internal struct PureChatModeRequest
	{
		[JsonProperty("prompt")]
		public string prompt;

		[JsonProperty("inputData")]
		public UnifiedBuilderInputDto inputData;

		[JsonProperty("answerSoFar", NullValueHandling = NullValueHandling.Ignore)]
		public string AnswerSoFar;

		[JsonProperty("chatHistory", NullValueHandling = NullValueHandling.Ignore)]
		public ElvoLia.Tickets.ChatHistory ChatHistory;
	}

	[Serializable]
	public struct QueryResult
	{
		[JsonProperty("result")]
		public string result;
	}

	[Serializable]
	internal enum RegistryIdType
	{
		GameObject = 0,
		Prefab = 1,
		File = 2,
		Directory = 3,
		ContextGroup = 4,
		Screenshot = 5
	}

	[Serializable]
	internal struct ScreenshotDevToolPromptData
	{
		[JsonProperty("inputData")]
		public UnifiedEvaluatorInputDto inputData;
	}

	[Serializable]
	internal enum ScriptActionType
	{
		BIND = 0,
		WRITEALL = 1,
		MODIFY = 2
	}

	[Serializable]
	internal struct SimplePromptData
	{
		[JsonProperty("prompt")]
		public string prompt;

		[JsonProperty("project_type", NullValueHandling = NullValueHandling.Ignore)]
		public string project_type;

		[JsonProperty("answerSoFar", NullValueHandling = NullValueHandling.Ignore)]
		public string answerSoFar;

		[JsonProperty("chatHistory", NullValueHandling = NullValueHandling.Ignore)]
		public ElvoLia.Tickets.ChatHistory ChatHistory;
	}

	/// <summary>
	/// tokens_renewal_date stays a plain string, so no date parsing happens during deserialization.
	/// token_amount is a float while max_tokens is an int.
	/// </summary>
	[Serializable]
	internal struct SubscriptionResponse
	{
		[JsonProperty("email")]
		public string email;

		[JsonProperty("plan")]
		public string plan;

		[JsonProperty("max_tokens")]
		public int max_tokens;

		[JsonProperty("token_amount")]
		public float token_amount;

		[JsonProperty("tokens_renewal_date")]
		public string tokens_renewal_date;
	}

	[Serializable]
	internal struct TextureData
	{
		[JsonProperty("texture_parameters")]
		public TextureQueryParameters texture_parameters;
	}

	/// <summary>
	/// image_size is written as a nested object holding width and height. A default instance
	/// therefore carries a 0 by 0 size and a false no_background.
	/// </summary>
	[Serializable]
	public struct TextureQueryParameters
	{
		[JsonProperty("description")]
		public string description;

		[JsonProperty("image_size")]
		public ImageSizeParameter image_size;

		[JsonProperty("no_background")]
		public bool no_background;

		[JsonProperty("view")]
		public string view;

		[JsonProperty("direction")]
		public string direction;
	}

	[Serializable]
	internal struct TextureSearchRequestData
	{
		[JsonProperty("query")]
		public string query;

		[JsonProperty("k_limit")]
		public int k_limit;

		[JsonProperty("type")]
		public string type;

		[JsonProperty("is_client_request")]
		public bool is_client_request;
	}

	[Serializable]
	public struct TicketBatchLikeRequest
	{
		[JsonProperty("id")]
		public string id;

		[JsonProperty("like")]
		public int like;
	}

	/// <summary>
	/// The EnumMember values equal the member names, and Newtonsoft applies them only when the enum
	/// is converted to a string, for example with StringEnumConverter. Otherwise it writes 0, 1 or
	/// 2.
	/// </summary>
	[Serializable]
	internal enum TicketRegenerationMode
	{
		[EnumMember(Value = "Standard")]
		Standard = 0,
		[EnumMember(Value = "RegenerateTicketOnly")]
		RegenerateTicketOnly = 1,
		[EnumMember(Value = "RegenerateAll")]
		RegenerateAll = 2
	}

	[Serializable]
	internal struct UnifiedEvaluatorPromptData
	{
		[JsonProperty("inputData")]
		public UnifiedEvaluatorInputDto inputData;
	}

	[Serializable]
	internal struct VersionResponse
	{
		[JsonProperty("version")]
		public string version;

		[JsonProperty("breaking")]
		public bool breaking;

		[JsonProperty("message")]
		public string message;
	}

	internal enum VisualGeometryDataPopulationProfile
	{
		CurrentScene = 0,
		AvailableObjects = 1
	}
}

namespace ElvoLia.DevTools
{
	/// <summary>
	/// With no JsonProperty attributes, Newtonsoft uses the field names themselves as keys. type
	/// holds UnityEngine's LogType.
	/// </summary>
	[Serializable]
	public struct PersistEntry
	{
		public long timeTicksUtc;

		public LogType type;

		public string message;

		public string stack;
	}
}

namespace ElvoLia.Indexing
{
	[Serializable]
	internal enum AssetRowTokenKind
	{
		Component = 0,
		Tag = 1,
		Layer = 2,
		Raw = 3
	}

	[Serializable]
	internal enum UnityRenderPipeline
	{
		BuiltIn = 0,
		URP = 1,
		HDRP = 2,
		Custom = 3
	}
}

namespace ElvoLia.Interactors
{
	[Serializable]
	internal enum AccessType
	{
		Property = 0,
		Field = 1,
		SpecialComponent = 2,
		NotFound = 3
	}

	[Serializable]
	internal enum HeightMapCombineMode
	{
		Add = 0,
		Multiply = 1
	}
}

namespace ElvoLia.Interactors.Commands
{
	[Serializable]
	internal enum FileNodeKind
	{
		Unknown = 0,
		Folder = 1,
		File = 2
	}

	[Serializable]
	internal enum ObjectKind
	{
		Unknown = 0,
		SceneRoot = 1,
		GameObject = 2,
		Prefab = 3
	}

	[Serializable]
	internal enum ObjectSettingsObjectType
	{
		GameObject = 0,
		PrefabInstance = 1,
		PrefabAsset = 2,
		PrefabAssetModel = 3,
		PrefabAssetVariant = 4,
		PrefabAssetMissingAsset = 5,
		Unknown = 6
	}
}

namespace ElvoLia.NimbleModifications
{
	[Serializable]
	internal enum ErosionStrength
	{
		None = 0,
		Low = 1,
		Medium = 2,
		High = 3
	}

	[Serializable]
	internal enum ModificationResult
	{
		NOTHING_CHANGED = 0,
		OBJECT_MODIFIED = 1,
		SCRIPT_MODIFIED = 2
	}

	[Serializable]
	internal enum OperatorType
	{
		Add = 0,
		Subtract = 1,
		Blend = 2
	}

	[Serializable]
	internal enum TerrainHeightApplyMode
	{
		Overwrite = 0,
		Blend = 1
	}
}

namespace ElvoLia.Planning
{
	[Serializable]
	internal enum NimbleNodeState
	{
		NotImplemented = 0,
		Done = 1
	}
}

namespace ElvoLia.Tickets
{
	[Serializable]
	internal enum ActionSetState
	{
		NO_ACTIONS = 0,
		NOT_APPLIED = 1,
		APPLIED = 2,
		OUTDATED = 3
	}

	[Serializable]
	internal enum TextResponseType
	{
		UNKNOWN = 0,
		PRELIMINARY = 1,
		CHAT = 2,
		FINAL = 3
	}

	/// <summary>
	/// DISLIKE is -1 and NEUTRAL is 0, so an unassigned value reads as NEUTRAL.
	/// </summary>
	[Serializable]
	internal enum TicketLikeDislike
	{
		NEUTRAL = 0,
		DISLIKE = -1,
		LIKE = 1
	}

	[Serializable]
	internal enum TicketMessageSource
	{
		User = 0,
		Assistant = 1,
		Undefined = 2
	}

	/// <summary>
	/// Numbers do not follow the listing by meaning: NEW is 3 and IN_PROGRESS is 0. A status that
	/// is never assigned therefore reads as IN_PROGRESS, not NEW.
	/// </summary>
	[Serializable]
	internal enum TicketStatus
	{
		IN_PROGRESS = 0,
		UNFINISHED = 1,
		IN_EVALUATION = 2,
		NEW = 3,
		DONE = 4,
		ERROR = 5
	}

	/// <summary>
	/// Values run 0 to 4 in declaration order, with CREATED as the default.
	/// </summary>
	[Serializable]
	internal enum TicketStep
	{
		CREATED = 0,
		PROCESESSING_USER_INPUTS = 1,
		GENERATING_ACTIONS = 2,
		PROCESSING_ACTIONS = 3,
		COMPLETED = 4
	}

	[Serializable]
	internal enum TicketProcessingMode
	{
		CREATE = 0,
		DEBUG = 1,
		CHAT = 2
	}
}

namespace ElvoLia.UI
{
	[Serializable]
	internal enum AssetType
	{
		All = 0,
		Prefab = 1,
		Model = 2,
		CloudAsset = 3
	}

	[Serializable]
	internal enum NimbleEditorMode
	{
		CreateMode = 0,
		ChatMode = 1
	}

	[Serializable]
	internal enum NotificationState
	{
		None = 0,
		Connected = 1,
		SomethingWentWrong = 2,
		Invalid = 3,
		Removed = 4
	}
}

namespace WorldKit.api.procedural.Structs
{
	/// <summary>
	/// With the default sequential struct layout, an instance holds six consecutive floats:
	/// Vertex's x, y and z, then Normal's.
	/// </summary>
	public struct VertexStruct
	{
		public Vector3 Vertex;

		public Vector3 Normal;
	}
}

namespace TicketProcessing
{
	/// <summary>
	/// OnTicketUpdated receives the Ticket instance itself, and Reset takes no arguments.
	/// </summary>
	internal interface ITicketListener
	{
		void OnTicketUpdated(ElvoLia.Tickets.Ticket ticket);

		void Reset();
	}
}
