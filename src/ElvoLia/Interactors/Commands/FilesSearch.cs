using System;
using System.Collections.Generic;
using App.Config;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Interactors.Commands;

[Serializable]
internal class FilesSearchArguments
{
	[JsonProperty("SearchQueries_FSA")]
	[SerializeField]
	internal List<string> SearchQueries;

	[JsonProperty("SearchArea_FSA")]
	[SerializeField]
	internal List<string> SearchAreas;

	[JsonProperty("MaxDepth_FSA")]
	[SerializeField]
	internal int MaxDepth;

	[JsonProperty("Extensions_FSA")]
	[SerializeField]
	internal List<string> Extensions;

	[JsonProperty("Targets_FSA")]
	[SerializeField]
	internal List<string> Targets;

	[JsonProperty("Include_FSA")]
	[SerializeField]
	internal FilesSearchIncludeArguments Include;

	[JsonProperty("MaxResults_FSA")]
	[SerializeField]
	internal int MaxResults;

	internal FilesSearchArguments()
	{
		SearchQueries = new List<string>();
		SearchAreas = new List<string>();
		// -1 is the default depth; Normalize leaves MaxDepth as it is, with no range check.
		MaxDepth = -1;
		Extensions = new List<string>();
		Targets = new List<string>();
		Include = new FilesSearchIncludeArguments();
		MaxResults = 75;
	}

	internal FilesSearchArguments(FilesSearchArguments other)
	{
		if (other == null)
		{
			SearchQueries = new List<string>();
			SearchAreas = new List<string>();
			MaxDepth = -1;
			Extensions = new List<string>();
			Targets = new List<string>();
			Include = new FilesSearchIncludeArguments();
			MaxResults = 75;
			return;
		}
		// The query list is reused from the source rather than copied, unlike the other lists, so
		// changes to it show up in both objects.
		SearchQueries = other.SearchQueries ?? new List<string>();
		SearchAreas = ((other.SearchAreas == null) ? new List<string>() : new List<string>(other.SearchAreas));
		MaxDepth = other.MaxDepth;
		Extensions = ((other.Extensions == null) ? new List<string>() : new List<string>(other.Extensions));
		Targets = ((other.Targets == null) ? new List<string>() : new List<string>(other.Targets));
		Include = ((other.Include == null) ? new FilesSearchIncludeArguments() : new FilesSearchIncludeArguments(other.Include));
		MaxResults = other.MaxResults;
		// Normalize replaces the copied lists with normalized results, so the copies above only
		// guard against null before that step.
		Normalize();
	}

	/// <summary>
	/// Newtonsoft.Json calls this when deserializing; a missing MaxResults_FSA arrives as 75, and
	/// missing lists arrive as null before Normalize.
	/// </summary>
	[JsonConstructor]
	internal FilesSearchArguments([JsonProperty("SearchQueries_FSA")] List<string> searchQueries, [JsonProperty("SearchArea_FSA")] List<string> searchAreas, [JsonProperty("MaxDepth_FSA")] int maxDepth, [JsonProperty("Extensions_FSA")] List<string> extensions, [JsonProperty("Targets_FSA")] List<string> targets, [JsonProperty("Include_FSA")] FilesSearchIncludeArguments include, [JsonProperty("MaxResults_FSA")] int maxResults = 75)
	{
		SearchQueries = searchQueries;
		SearchAreas = searchAreas;
		MaxDepth = maxDepth;
		Extensions = extensions;
		Targets = targets;
		Include = include;
		MaxResults = maxResults;
		Normalize();
	}

	internal void Normalize()
	{
		SearchQueries = ArgumentNormalizer.NormalizeStrings(SearchQueries, true, true, true, false);
		SearchAreas = ArgumentNormalizer.NormalizeStrings(SearchAreas, true, true, true, false);
		// Extensions go through the resource-path normalizer instead of the plain string one used
		// for the other lists.
		Extensions = ArgumentNormalizer.NormalizeResourcePaths(Extensions);
		Targets = ArgumentNormalizer.NormalizeStrings(Targets, true, true, true, false);
		// Null Include is replaced here so callers can read its flags without a null check.
		if (Include == null)
		{
			Include = new FilesSearchIncludeArguments();
		}
		Include.Validate();
		// Only -1 and positive limits survive: 0 and anything below -1 fall back to the default of
		// 75.
		if (MaxResults == 0)
		{
			MaxResults = 75;
		}
		if (MaxResults < -1)
		{
			MaxResults = 75;
		}
	}
}
/// <summary>
/// All three detail flags default to false, so a search returns none of these details unless asked.
/// </summary>
[Serializable]
internal class FilesSearchIncludeArguments
{
	[JsonProperty("Path_FSIA")]
	[SerializeField]
	internal bool Path;

	[JsonProperty("Size_FSIA")]
	[SerializeField]
	internal bool Size;

	[JsonProperty("LineCount_FSIA")]
	[SerializeField]
	internal bool LineCount;

	internal FilesSearchIncludeArguments()
	{
		Path = false;
		Size = false;
		LineCount = false;
	}

	internal FilesSearchIncludeArguments(FilesSearchIncludeArguments other)
	{
		if (other == null)
		{
			Path = false;
			Size = false;
			LineCount = false;
		}
		else
		{
			Path = other.Path;
			Size = other.Size;
			LineCount = other.LineCount;
			Validate();
		}
	}

	[JsonConstructor]
	internal FilesSearchIncludeArguments([JsonProperty("Path_FSIA")] bool path, [JsonProperty("Size_FSIA")] bool size, [JsonProperty("LineCount_FSIA")] bool lineCount)
	{
		Path = path;
		Size = size;
		LineCount = lineCount;
		Validate();
	}

	internal void Validate()
	{
	}
}
