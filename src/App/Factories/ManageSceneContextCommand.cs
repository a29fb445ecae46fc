/*
 * Wraps a request to manage scene context groups for a ticket and runs it. Unlike the prefab
 * command, it carries a CollapseContext flag from the payload or request through to the groups it
 * creates. Every successful constructor ends in NormalizeFields. CanProcess routes through
 * ManageDispatcher.ManageScene and falls back to RunContextGroups. ProcessTicket calls
 * RunContextGroups directly. Either way, the text that GetName later returns ends up in
 * Result.Context.
 */
using Newtonsoft.Json;
using ElvoLia;
using ElvoLia.Interactors.Commands;
using System;
using UnityEngine;

namespace App.Factories {
	/// <summary>
	/// Fields carry the JSON names given in their attributes, and SerializeField lets Unity
	/// serialize these non-public fields.
	/// </summary>
	internal class ManageSceneContextCommand : App.Config.IResultProvider<ManageSceneContextCommandResult> {
		[JsonProperty("Command_IC"), SerializeField]
		internal string Command;
		[JsonProperty("Operation_IC"), SerializeField]
		internal string Operation;
		[JsonProperty("BaseId_IC"), SerializeField]
		internal string BaseContextGroupId;
		[JsonProperty("OtherIds_IC"), SerializeField]
		internal string[] OtherContextGroupIds;
		[JsonProperty("FinalName_IC"), SerializeField]
		internal string FinalContextName;
		[JsonProperty("CollapseContext_IC"), SerializeField]
		internal bool CollapseContext;
		[JsonProperty("TargetIds_IC"), SerializeField]
		internal string[] TargetObjectIds;
		[JsonProperty("Result_IC"), SerializeField]
		internal ManageSceneContextCommandResult Result;

		/// <summary>
		/// CreateObjectSearchCommand parses the payload into a temporary instance whose fields are
		/// copied here, including CollapseContext. In every catch, the strings become empty,
		/// OtherContextGroupIds becomes empty, CollapseContext becomes false and Result becomes
		/// null, and a note is logged. Three of the notes append the payload, and the general case
		/// formats the exception.
		/// </summary>
		internal ManageSceneContextCommand(string payload) { try { ManageSceneContextCommand j = App.Config.CommandFactory.CreateObjectSearchCommand(payload); Command = j.Command; Operation = j.Operation; BaseContextGroupId = j.BaseContextGroupId; OtherContextGroupIds = j.OtherContextGroupIds; FinalContextName = j.FinalContextName; CollapseContext = j.CollapseContext; TargetObjectIds = j.TargetObjectIds; Result = j.Result; NormalizeFields(); } catch (JsonSerializationException) { Command = string.Empty; Operation = string.Empty; BaseContextGroupId = string.Empty; OtherContextGroupIds = new string[0]; FinalContextName = string.Empty; CollapseContext = false; Result = null; TicketProcessing.Logger.LogNote(Localization.StringTable.uK() + payload); } catch (JsonReaderException) { Command = string.Empty; Operation = string.Empty; BaseContextGroupId = string.Empty; OtherContextGroupIds = new string[0]; FinalContextName = string.Empty; CollapseContext = false; Result = null; TicketProcessing.Logger.LogNote(Localization.StringTable.uk() + payload); } catch (ArgumentException l) { Command = string.Empty; Operation = string.Empty; BaseContextGroupId = string.Empty; OtherContextGroupIds = new string[0]; FinalContextName = string.Empty; CollapseContext = false; Result = null; TicketProcessing.Logger.LogNote(l.Message + Localization.StringTable.Up() + payload); } catch (Exception k) { Command = string.Empty; Operation = string.Empty; BaseContextGroupId = string.Empty; OtherContextGroupIds = new string[0]; FinalContextName = string.Empty; CollapseContext = false; Result = null; TicketProcessing.Logger.LogNote(string.Format(Localization.StringTable.Un(), k.Message, k)); } }

		/// <summary>
		/// A null source yields empty values, CollapseContext false and a new Result. A non-null
		/// source is copied field by field, and its Result object is shared rather than duplicated.
		/// </summary>
		internal ManageSceneContextCommand(ManageSceneContextCommand other) { if (other == null) { Command = string.Empty; Operation = string.Empty; BaseContextGroupId = string.Empty; OtherContextGroupIds = new string[0]; FinalContextName = string.Empty; CollapseContext = false; Result = new ManageSceneContextCommandResult(); return; } Command = other.Command; Operation = other.Operation; BaseContextGroupId = other.BaseContextGroupId; OtherContextGroupIds = other.OtherContextGroupIds; FinalContextName = other.FinalContextName; CollapseContext = other.CollapseContext; TargetObjectIds = other.TargetObjectIds; Result = other.Result; NormalizeFields(); }

		/// <summary>
		/// Json.NET constructor binding maps each parameter through its attribute. CollapseContext
		/// defaults to false when it is absent.
		/// </summary>
		internal ManageSceneContextCommand([JsonProperty("Command_IC")] string Command, [JsonProperty("Operation_IC")] string Operation, [JsonProperty("BaseId_IC")] string BaseContextGroupId = null, [JsonProperty("FilterId_IC")] string[] OtherContextGroupIds = null, [JsonProperty("TargetIds_IC")] string[] TargetObjectIds = null, [JsonProperty("FinalName_IC")] string FinalContextName = null, [JsonProperty("CollapseContext_IC")] bool CollapseContext = false, [JsonProperty("Result_IC")] ManageSceneContextCommandResult Result = null) { this.Command = Command; this.Operation = Operation; this.BaseContextGroupId = BaseContextGroupId; this.OtherContextGroupIds = OtherContextGroupIds; this.TargetObjectIds = TargetObjectIds; this.FinalContextName = FinalContextName; this.CollapseContext = CollapseContext; this.Result = Result; NormalizeFields(); }

		/// <summary>
		/// The getters map to fields under different names: GetContextId fills Operation,
		/// GetTargetName fills BaseContextGroupId, GetAliases fills OtherContextGroupIds, GetTags
		/// fills TargetObjectIds, GetDescription fills FinalContextName and GetIsRequired fills
		/// CollapseContext.
		/// </summary>
		internal ManageSceneContextCommand(string command, App.Config.ManageRequest request) { Command = command; Operation = request.GetContextId(); BaseContextGroupId = request.GetTargetName(); OtherContextGroupIds = request.GetAliases(); TargetObjectIds = request.GetTags(); FinalContextName = request.GetDescription(); CollapseContext = request.GetIsRequired(); Result = null; NormalizeFields(); }

		/// <summary>
		/// Strings go through OrEmpty and both arrays through NormalizeStringArray with identical
		/// flags. CollapseContext is a value type and is left as it is.
		/// </summary>
		internal void NormalizeFields() { Command = App.Config.ArgumentNormalizer.OrEmpty(Command); Operation = App.Config.ArgumentNormalizer.OrEmpty(Operation); BaseContextGroupId = App.Config.ArgumentNormalizer.OrEmpty(BaseContextGroupId); OtherContextGroupIds = App.Config.ArgumentNormalizer.NormalizeStringArray(OtherContextGroupIds, true, true, false, false); FinalContextName = App.Config.ArgumentNormalizer.OrEmpty(FinalContextName); TargetObjectIds = App.Config.ArgumentNormalizer.NormalizeStringArray(TargetObjectIds, true, true, false, false); }

		public ManageSceneContextCommandResult GetResult() => Result;

		public string GetName() { if (Result == null) return string.Empty; return Result.Context; }

		/// <summary>
		/// Result is created first because every branch assigns Context. Here the request receives
		/// the CollapseContext field, whereas the prefab command passes false. Never and Always
		/// fail with a string-table text. Sometimes returns the handler's CanProcess result and
		/// stores its name. Any other status runs the groups directly.
		/// </summary>
		public bool CanProcess(TicketProcessData data) { if (Result == null) Result = new ManageSceneContextCommandResult(); App.Config.ManageResult r = App.Config.ManageDispatcher.ManageScene(data.Ticket.ticketContext, new App.Config.ManageRequest(Operation, BaseContextGroupId, OtherContextGroupIds, TargetObjectIds, FinalContextName, CollapseContext)); switch (r.Status) { case App.Config.RetryPolicy.Never: Result.Context = Localization.StringTable.uh(); return false; case App.Config.RetryPolicy.Always: Result.Context = Localization.StringTable.uI(); return false; case App.Config.RetryPolicy.Sometimes: bool i = r.Handler.CanProcess(data); Result.Context = r.Handler.GetName(); return i; default: return RunContextGroups(data.Ticket); } }

		public bool ProcessTicket(ElvoLia.Tickets.Ticket ticket) { if (Result == null) Result = new ManageSceneContextCommandResult(); return RunContextGroups(ticket); }

		/// <summary>
		/// For each group TryRunGroup creates, the callback copies CollapseContext, sets Name,
		/// takes an Id from NewGroupId, adds it to sceneContext.unstagedGroups, binds it with
		/// BindSceneGroup and then adds it to groups. The output text is limited to 7000 with the
		/// string-table suffix and stored as Result.Context.
		/// </summary>
		private bool RunContextGroups(ElvoLia.Tickets.Ticket ticket) { bool n = App.Config.ContextGroupRunner.TryRunGroup(Operation, BaseContextGroupId, OtherContextGroupIds, FinalContextName, ticket.ticketContext.sceneContext.unstagedGroups, g => { g.CollapseContext = CollapseContext; g.Name = FinalContextName; g.Id = ticket.ticketContext.NewGroupId(FinalContextName); ticket.ticketContext.sceneContext.unstagedGroups.Add(g); Execution.GameObjectBinder.BindSceneGroup(g, ticket.registry.GameObjectRegistry); ticket.ticketContext.sceneContext.groups.Add(g); }, g => g.ToReadableString(null), out string m); Result.Context = App.AssetPaths.TicketTextHelpers.TruncateWithSuffix(m, 7000, Localization.StringTable.ui()); return n; }
	}
}
