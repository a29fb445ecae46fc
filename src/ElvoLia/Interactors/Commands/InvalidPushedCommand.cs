using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Interactors.Commands;

[Serializable]
internal sealed class InvalidPushedCommand : App.Config.IResultProvider<object>
{
	[JsonProperty("ErrorMessage_IPC")]
	[SerializeField]
	internal string ErrorMessage;

	internal InvalidPushedCommand(string info)
	{
		// A blank or whitespace-only message is replaced by a fixed localized text, so
		// ErrorMessage is never blank.
		ErrorMessage = (string.IsNullOrWhiteSpace(info) ? Localization.StringTable.ti() : info);
	}

	public bool CanProcess(TicketProcessData data)
	{
		// Always false, so this command never processes any ticket.
		return false;
	}

	public string GetName()
	{
		// The error text doubles as the name, so it shows up wherever the command is listed.
		return ErrorMessage;
	}

	public object GetResult()
	{
		return null;
	}
}
