/*
 * Holds a prompt's categorization as fields that serialize both to JSON and through Unity, and
 * renders them as prompt text. Every constructor that takes values ends with Normalize. So copies,
 * JSON-built instances and instances made by FromCategorizer all have trimmed, non-null strings,
 * confidence in 0–100 and mass placement in 0–1. The parameterless constructor gets the same state
 * from the field initializers.
 */
using System;

using Newtonsoft.Json;

using UnityEngine;

using ElvoLia.WebDataTypes;

using Localization;

namespace ElvoLia;

[Serializable]
internal class PromptCategorizationData
{
	[JsonProperty("confidence")]
	[SerializeField]
	internal int Confidence;

	[JsonProperty("massPlacement")]
	[SerializeField]
	internal int MassPlacement;

	[JsonProperty("intent")]
	[SerializeField]
	internal string Intent = string.Empty;

	[JsonProperty("scope")]
	[SerializeField]
	internal string Scope = string.Empty;

	[JsonProperty("context")]
	[SerializeField]
	internal string Context = string.Empty;

	[JsonProperty("complexity")]
	[SerializeField]
	internal string Complexity = string.Empty;

	internal PromptCategorizationData()
	{
	}

	internal PromptCategorizationData(PromptCategorizationData other)
	{
		// A null source leaves the initializer defaults, which Normalize keeps as they are.
		if (other == null)
		{
			Normalize();
			return;
		}
		Intent = other.Intent;
		Scope = other.Scope;
		Confidence = other.Confidence;
		Context = other.Context;
		Complexity = other.Complexity;
		MassPlacement = other.MassPlacement;
		Normalize();
	}

	/// <summary>
	/// If the JSON omits complexity or massPlacement, they default to null and 0, and Normalize
	/// turns the null into an empty string.
	/// </summary>
	[JsonConstructor]
	internal PromptCategorizationData([JsonProperty("intent")] string intent, [JsonProperty("scope")] string scope, [JsonProperty("confidence")] int confidence, [JsonProperty("context")] string context, [JsonProperty("complexity")] string complexity = null, [JsonProperty("massPlacement")] int massPlacement = 0)
	{
		Intent = intent;
		Scope = scope;
		Confidence = confidence;
		Context = context;
		Complexity = complexity;
		MassPlacement = massPlacement;
		Normalize();
	}

	internal static PromptCategorizationData FromCategorizer(PromptCategorizer categorizer)
	{
		if (categorizer == null)
		{
			return new PromptCategorizationData();
		}
		return new PromptCategorizationData(categorizer.Intent, categorizer.Scope, categorizer.Confidence, categorizer.Context, categorizer.Complexity, categorizer.MassPlacement);
	}

	internal void Normalize()
	{
		Intent = Intent?.Trim() ?? string.Empty;
		Scope = Scope?.Trim() ?? string.Empty;
		Context = Context?.Trim() ?? string.Empty;
		Complexity = Complexity?.Trim() ?? string.Empty;
		// Out-of-range values are clamped, not rejected: confidence 140 becomes 100, -5 becomes 0,
		// and mass placement 3 becomes 1.
		Confidence = Mathf.Clamp(Confidence, 0, 100);
		MassPlacement = Mathf.Clamp(MassPlacement, 0, 1);
	}

	internal string ToPromptText()
	{
		return string.Format(StringTable.PromptCategorizationFormat(), Intent, Scope, Confidence, Context, Complexity, MassPlacement);
	}
}
