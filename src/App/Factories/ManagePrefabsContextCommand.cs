/*
 * Wraps a request to manage prefab context groups for a ticket and runs it. The object can be
 * built from a JSON payload, another instance, JSON constructor binding or a ManageRequest, and
 * every successful path ends in NormalizeFields. CanProcess first asks
 * ManageDispatcher.ManagePrefabs how to handle the request and runs the groups itself only when no
 * other status applies. ProcessTicket skips the dispatcher and runs the groups directly. Both
 * paths write their outcome text into Result.Context, which GetName returns.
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
	internal class ManagePrefabsContextCommand : App.Config.IResultProvider<ManagePrefabsContextCommandResult> {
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
		[JsonProperty("TargetIds_IC"), SerializeField]
		internal string[] TargetObjectIds;
		[JsonProperty("Result_IC"), SerializeField]
		internal ManagePrefabsContextCommandResult Result;

		/// <summary>
		/// CommandFactory builds a temporary instance from the payload, and its fields are copied
		/// onto this one. Each exception type has its own catch, but all of them leave the strings
		/// empty, OtherContextGroupIds empty and Result null, then log a note. The first three
		/// notes include the raw payload, and the last one formats the exception message and the
		/// exception.
		/// </summary>
		internal ManagePrefabsContextCommand(string payload) { try { ManagePrefabsContextCommand j = App.Config.CommandFactory.CreateFileSearchCommand(payload); Command = j.Command; Operation = j.Operation; BaseContextGroupId = j.BaseContextGroupId; OtherContextGroupIds = j.OtherContextGroupIds; FinalContextName = j.FinalContextName; TargetObjectIds = j.TargetObjectIds; Result = j.Result; NormalizeFields(); } catch (JsonSerializationException) { Command = string.Empty; Operation = string.Empty; BaseContextGroupId = string.Empty; OtherContextGroupIds = new string[0]; FinalContextName = string.Empty; Result = null; TicketProcessing.Logger.LogNote(Localization.StringTable.uJ() + payload); } catch (JsonReaderException) { Command = string.Empty; Operation = string.Empty; BaseContextGroupId = string.Empty; OtherContextGroupIds = new string[0]; FinalContextName = string.Empty; Result = null; TicketProcessing.Logger.LogNote(Localization.StringTable.uj() + payload); } catch (ArgumentException l) { Command = string.Empty; Operation = string.Empty; BaseContextGroupId = string.Empty; OtherContextGroupIds = new string[0]; FinalContextName = string.Empty; Result = null; TicketProcessing.Logger.LogNote(l.Message + Localization.StringTable.Up() + payload); } catch (Exception k) { Command = string.Empty; Operation = string.Empty; BaseContextGroupId = string.Empty; OtherContextGroupIds = new string[0]; FinalContextName = string.Empty; Result = null; TicketProcessing.Logger.LogNote(string.Format(Localization.StringTable.Un(), k.Message, k)); } }

		/// <summary>
		/// A null source gives empty fields and a fresh Result. Otherwise the fields are copied, so
		/// this instance and other refer to the same Result object.
		/// </summary>
		internal ManagePrefabsContextCommand(ManagePrefabsContextCommand other) { if (other == null) { Command = string.Empty; Operation = string.Empty; BaseContextGroupId = string.Empty; OtherContextGroupIds = new string[0]; FinalContextName = string.Empty; Result = new ManagePrefabsContextCommandResult(); return; } Command = other.Command; Operation = other.Operation; BaseContextGroupId = other.BaseContextGroupId; OtherContextGroupIds = other.OtherContextGroupIds; FinalContextName = other.FinalContextName; TargetObjectIds = other.TargetObjectIds; Result = other.Result; NormalizeFields(); }

		/// <summary>
		/// Json.NET can bind to this constructor through the parameter attributes. Parameters left
		/// out keep their defaults and go through NormalizeFields like everything else.
		/// </summary>
		internal ManagePrefabsContextCommand([JsonProperty("Command_IC")] string Command, [JsonProperty("Operation_IC")] string Operation, [JsonProperty("BaseId_IC")] string BaseContextGroupId = null, [JsonProperty("FilterId_IC")] string[] OtherContextGroupIds = null, [JsonProperty("TargetIds_IC")] string[] TargetObjectIds = null, [JsonProperty("FinalName_IC")] string FinalContextName = null, [JsonProperty("Result_IC")] ManagePrefabsContextCommandResult Result = null) { this.Command = Command; this.Operation = Operation; this.BaseContextGroupId = BaseContextGroupId; this.OtherContextGroupIds = OtherContextGroupIds; this.TargetObjectIds = TargetObjectIds; this.FinalContextName = FinalContextName; this.Result = Result; NormalizeFields(); }

		/// <summary>
		/// The request's getters map onto differently named fields. GetContextId fills Operation,
		/// GetTargetName fills BaseContextGroupId, GetAliases fills OtherContextGroupIds, GetTags
		/// fills TargetObjectIds and GetDescription fills FinalContextName.
		/// </summary>
		internal ManagePrefabsContextCommand(string command, App.Config.ManageRequest request) { Command = command; Operation = request.GetContextId(); BaseContextGroupId = request.GetTargetName(); OtherContextGroupIds = request.GetAliases(); TargetObjectIds = request.GetTags(); FinalContextName = request.GetDescription(); Result = null; NormalizeFields(); }

		/// <summary>
		/// Each string passes through OrEmpty and each array through NormalizeStringArray with the
		/// same flag set. CanProcess and RunContextGroups read the values left here.
		/// </summary>
		internal void NormalizeFields() { Command = App.Config.ArgumentNormalizer.OrEmpty(Command); Operation = App.Config.ArgumentNormalizer.OrEmpty(Operation); BaseContextGroupId = App.Config.ArgumentNormalizer.OrEmpty(BaseContextGroupId); OtherContextGroupIds = App.Config.ArgumentNormalizer.NormalizeStringArray(OtherContextGroupIds, true, true, false, false); FinalContextName = App.Config.ArgumentNormalizer.OrEmpty(FinalContextName); TargetObjectIds = App.Config.ArgumentNormalizer.NormalizeStringArray(TargetObjectIds, true, true, false, false); }

		public ManagePrefabsContextCommandResult GetResult() => Result;

		public string GetName() { if (Result == null) return string.Empty; return Result.Context; }

		/// <summary>
		/// Result is created on demand because CanProcess writes Context on every branch. The
		/// request's last argument is always false here. Never and Always return false with a fixed
		/// string-table text. Sometimes defers to the returned handler and copies its name. Any
		/// other status runs the groups on this ticket.
		/// </summary>
		public bool CanProcess(TicketProcessData data) { if (Result == null) Result = new ManagePrefabsContextCommandResult(); App.Config.ManageResult r = App.Config.ManageDispatcher.ManagePrefabs(data.Ticket.ticketContext, new App.Config.ManageRequest(Operation, BaseContextGroupId, OtherContextGroupIds, TargetObjectIds, FinalContextName, false)); switch (r.Status) { case App.Config.RetryPolicy.Never: Result.Context = Localization.StringTable.uh(); return false; case App.Config.RetryPolicy.Always: Result.Context = Localization.StringTable.uI(); return false; case App.Config.RetryPolicy.Sometimes: bool i = r.Handler.CanProcess(data); Result.Context = r.Handler.GetName(); return i; default: return RunContextGroups(data.Ticket); } }

		public bool ProcessTicket(ElvoLia.Tickets.Ticket ticket) { if (Result == null) Result = new ManagePrefabsContextCommandResult(); return RunContextGroups(ticket); }

		/// <summary>
		/// The first lambda sets up each new group in this order: CollapseContext false, Name, an
		/// Id from NewGroupId, added to unstagedGroups, bound to the registry, then added to
		/// groups. The second lambda turns a group into text. The output message is cut to 7000
		/// through TruncateWithSuffix before it is stored.
		/// </summary>
		private bool RunContextGroups(ElvoLia.Tickets.Ticket ticket) { bool n = App.Config.ContextGroupRunner.TryRunGroup(Operation, BaseContextGroupId, OtherContextGroupIds, FinalContextName, ticket.ticketContext.prefabsContext.unstagedGroups, g => { g.CollapseContext = false; g.Name = FinalContextName; g.Id = ticket.ticketContext.NewGroupId(FinalContextName); ticket.ticketContext.prefabsContext.unstagedGroups.Add(g); Execution.GameObjectBinder.BindPrefabGroup(g, ticket.registry.GameObjectRegistry); ticket.ticketContext.prefabsContext.groups.Add(g); }, g => g.ToReadableString(null), out string m); Result.Context = App.AssetPaths.TicketTextHelpers.TruncateWithSuffix(m, 7000, Localization.StringTable.ui()); return n; }
	}
}
