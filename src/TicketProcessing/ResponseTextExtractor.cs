/*
 * Turns a raw response into display text and chooses between CREATE and CHAT mode for a
 * categorized prompt. ExtractText prefers the text key of a JSON object and otherwise falls back
 * to the whole token or to the raw text. Every non-blank result passes through
 * RemoveStructuralKeywords. The mode resolver and the message builder apply the same CREATE test,
 * so the message matches the chosen mode.
 */
using System;

using Newtonsoft.Json;

using Newtonsoft.Json.Linq;

using ElvoLia;

using ElvoLia.Tickets;

using App.AssetPaths;

using Localization;

namespace TicketProcessing;

internal static class ResponseTextExtractor
{
	private const string ChangeKey = "change";

	internal static string ExtractText(string response)
	{
		if (string.IsNullOrWhiteSpace(response))
		{
			return string.Empty;
		}
		string text = response.Trim();
		try
		{
			JToken token = JToken.Parse(text);
			if (token.Type == JTokenType.Object)
			{
				JObject obj = token as JObject;
				JToken textToken = obj[StringTable.ResponseTextKey()];
				// If the text value is missing or null, the whole object is serialized instead; a
				// non-string value becomes compact JSON, so 42 yields the text 42.
				if (textToken != null && textToken.Type != JTokenType.Null)
				{
					if (textToken.Type == JTokenType.String)
					{
						return TicketTextHelpers.RemoveStructuralKeywords(textToken.Value<string>());
					}
					return TicketTextHelpers.RemoveStructuralKeywords(textToken.ToString(Formatting.None, Array.Empty<JsonConverter>()));
				}
				return TicketTextHelpers.RemoveStructuralKeywords(obj.ToString(Formatting.None, Array.Empty<JsonConverter>()));
			}
			if (token.Type == JTokenType.String)
			{
				return TicketTextHelpers.RemoveStructuralKeywords(token.Value<string>());
			}
			return TicketTextHelpers.RemoveStructuralKeywords(token.ToString(Formatting.None, Array.Empty<JsonConverter>()));
		}
		catch
		{
			// If parsing fails, for example on plain prose, the trimmed input is used as the text.
			return TicketTextHelpers.RemoveStructuralKeywords(text);
		}
	}

	/// <summary>
	/// CREATE needs CREATE mode, the create intent matched case-insensitively, and confidence of at
	/// least 15; e.g. confidence 14 falls back to CHAT. Anything else is CHAT.
	/// </summary>
	internal static TicketProcessingMode ResolveProcessingMode(PromptCategorizationData categorization, TicketProcessingMode mode)
	{
		// A null categorization or intent counts as an empty intent with confidence 0, which
		// always resolves to CHAT.
		string intent = categorization?.Intent?.Trim() ?? string.Empty;
		int confidence = categorization?.Confidence ?? 0;
		if (mode == TicketProcessingMode.CREATE && string.Equals(intent, StringTable.CreateIntentName(), StringComparison.OrdinalIgnoreCase) && confidence >= 15)
		{
			return TicketProcessingMode.CREATE;
		}
		return TicketProcessingMode.CHAT;
	}

	internal static string BuildModeMessage(PromptCategorizationData categorization, TicketProcessingMode mode)
	{
		string intent = categorization?.Intent?.Trim() ?? string.Empty;
		int confidence = categorization?.Confidence ?? 0;
		if (mode == TicketProcessingMode.CREATE && string.Equals(intent, StringTable.CreateIntentName(), StringComparison.OrdinalIgnoreCase) && confidence >= 15)
		{
			return string.Format(StringTable.CreateModeMessageFormat(), confidence, 15);
		}
		// A create intent in CREATE mode that falls below the threshold, such as confidence 10
		// against 15, gets the low-confidence message.
		if (mode == TicketProcessingMode.CREATE && string.Equals(intent, StringTable.CreateIntentName(), StringComparison.OrdinalIgnoreCase))
		{
			return string.Format(StringTable.LowConfidenceMessageFormat(), confidence, 15);
		}
		return string.Format(StringTable.ModeMessageFormat(), mode, intent, confidence);
	}
}
