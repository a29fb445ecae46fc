/*
 * Turns JSON text into NimbleBlock instances and reads positions and polygon outlines from block
 * JSON. ParseBlock takes the nested block object from a root and deep-clones it. When the clone
 * lacks a position or shapes, it fills them in from the root, and it stores the merged JSON as a
 * compact string with trimmed tags and an optional center of mass. Shape data is looked up under
 * several alternative keys and, failing those, assembled from component entries whose points are
 * an array or a string matched by PointPattern. The compiled regex is the only shared state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using App.AssetPaths;
using Localization;
using Newtonsoft.Json.Linq;
using ElvoLia.Assets;
using UnityEngine;

namespace Common
{
	internal static class BlockJsonParser
	{
		/// <summary>
		/// Built once and shared by every call; its named groups, read through StringTable.Hc() and
		/// StringTable.HD(), supply the x and y of string-form points.
		/// </summary>
		private static readonly Regex PointPattern = new Regex(StringTable.HE(), RegexOptions.Compiled);

		/// <summary>
		/// Fails with a null block when root is null, when it has no nested block object, or when
		/// that object has no id string (logged). The id comes from the unmerged block object, so
		/// an id on the root alone is never used.
		/// </summary>
		internal static bool ParseBlock(JObject root, out NimbleBlock block)
		{
			block = null;
			if (root == null)
			{
				return false;
			}
			JObject blockObject;
			if (!JsonTokenReader.TryGetObject(root, StringTable.ac(), out blockObject))
			{
				return false;
			}
			string id;
			if (!JsonTokenReader.TryGetString(blockObject, StringTable.gv(), out id))
			{
				TicketProcessing.Logger.LogDetail(StringTable.gW());
				return false;
			}
			// Merging works on a deep clone, so root and blockObject stay unchanged; tags and
			// center of mass are then read from the merged copy, which may hold root-supplied
			// data.
			JObject mergedObject = MergeBlockData(root, blockObject);
			List<string> tags = ParseTags(mergedObject);
			bool hasPhysicsCenterOfMass = TryGetCenterOfMass(mergedObject, out var centerOfMass);
			block = new NimbleBlock(id, mergedObject.ToString(Newtonsoft.Json.Formatting.None), tags, hasPhysicsCenterOfMass, centerOfMass);
			return true;
		}

		/// <summary>
		/// Returns false for blank text, for malformed JSON (the exception is swallowed) and for a
		/// top-level array or scalar. When the root wraps a block object under the key ParseBlock
		/// uses, that inner object is returned instead, so callers get block-level data either way.
		/// </summary>
		internal static bool ParseRootObject(string json, out JObject result)
		{
			result = null;
			if (string.IsNullOrWhiteSpace(json))
			{
				return false;
			}
			JToken token;
			try
			{
				token = JToken.Parse(json);
			}
			catch
			{
				return false;
			}
			if (!(token is JObject rootObject))
			{
				return false;
			}
			if (JsonTokenReader.TryGetObject(rootObject, StringTable.ac(), out JObject blockObject))
			{
				result = blockObject;
				return true;
			}
			result = rootObject;
			return true;
		}

		/// <summary>
		/// Tries the primary key, then the fallback key; a key present with an unreadable vector
		/// falls through to the next key rather than failing at once. position stays zero on
		/// failure.
		/// </summary>
		internal static bool ParsePosition(JObject source, out Vector3 position)
		{
			position = Vector3.zero;
			if (source == null)
			{
				return false;
			}
			if (JsonTokenReader.TryGetToken(source, StringTable.gw(), out JToken primaryToken) && JsonTokenReader.TryGetVector3(primaryToken, out position))
			{
				return true;
			}
			if (JsonTokenReader.TryGetToken(source, StringTable.gX(), out JToken fallbackToken) && JsonTokenReader.TryGetVector3(fallbackToken, out position))
			{
				return true;
			}
			return false;
		}

		internal static bool ParseShapes(JObject source, out List<Vector2[]> shapes)
		{
			// Assigned before any check, so callers get a usable empty list even when parsing
			// fails.
			shapes = new List<Vector2[]>();
			if (source == null)
			{
				return false;
			}
			if (!TryGetShapeToken(source, out JToken shapeToken))
			{
				return false;
			}
			return CollectShapes(shapeToken, shapes);
		}

		/// <summary>
		/// Position is copied only when the block has neither key. Here the root's fallback key
		/// wins over its primary key, the reverse of ParsePosition's order, and either value is
		/// stored under the primary key. Root shapes are copied only if they normalise to at least
		/// one shape of three or more points.
		/// </summary>
		private static JObject MergeBlockData(JObject root, JObject blockObject)
		{
			JObject jObject = (JObject)blockObject.DeepClone();
			if (!JsonTokenReader.TryGetToken(jObject, StringTable.gw(), out JToken _) && !JsonTokenReader.TryGetToken(jObject, StringTable.gX(), out JToken _))
			{
				if (JsonTokenReader.TryGetToken(root, StringTable.gX(), out JToken fallbackToken))
				{
					jObject[StringTable.gw()] = fallbackToken.DeepClone();
				}
				else if (JsonTokenReader.TryGetToken(root, StringTable.gw(), out JToken primaryToken))
				{
					jObject[StringTable.gw()] = primaryToken.DeepClone();
				}
			}
			if (!TryGetShapeToken(jObject, out JToken _) && TryGetShapeToken(root, out JToken rootShapes) && TryBuildShapeArray(rootShapes, out JArray shapeArray))
			{
				jObject[StringTable.gx()] = shapeArray;
			}
			return jObject;
		}

		/// <summary>
		/// The first key present wins even if its value later fails to parse; component-derived
		/// shapes are tried only after all five keys are absent.
		/// </summary>
		private static bool TryGetShapeToken(JObject source, out JToken token)
		{
			if (JsonTokenReader.TryGetToken(source, StringTable.gx(), out token))
			{
				return true;
			}
			if (JsonTokenReader.TryGetToken(source, StringTable.gY(), out token))
			{
				return true;
			}
			if (JsonTokenReader.TryGetToken(source, StringTable.gy(), out token))
			{
				return true;
			}
			if (JsonTokenReader.TryGetToken(source, StringTable.gZ(), out token))
			{
				return true;
			}
			if (JsonTokenReader.TryGetToken(source, StringTable.gz(), out token))
			{
				return true;
			}
			if (TryGetShapesFromComponents(source, out token))
			{
				return true;
			}
			token = null;
			return false;
		}

		/// <summary>
		/// Keeps each component whose type string matches StringTable.Ha() ignoring case and whose
		/// points parse; other entries are skipped without logging. Example: three components, only
		/// one matching with two valid points, gives a token holding a single point array.
		/// </summary>
		private static bool TryGetShapesFromComponents(JObject source, out JToken token)
		{
			token = null;
			if (!JsonTokenReader.TryGetToken(source, StringTable.HA(), out JToken componentsToken) || !(componentsToken is JArray jArray) || jArray.Count == 0)
			{
				return false;
			}
			JArray shapes = new JArray();
			for (int i = 0; i < jArray.Count; i++)
			{
				if (!(jArray[i] is JObject component) || !JsonTokenReader.TryGetString(component, StringTable.BU(), out string text) || !string.Equals(text, StringTable.Ha(), StringComparison.OrdinalIgnoreCase) || !JsonTokenReader.TryGetToken(component, StringTable.HB(), out JToken pointsToken) || !TryParsePointArray(pointsToken, out JArray points))
				{
					continue;
				}
				shapes.Add(points);
			}
			if (shapes.Count == 0)
			{
				return false;
			}
			token = shapes;
			return true;
		}

		/// <summary>
		/// Accepts one string or an array; non-string entries, nulls and blank strings are dropped,
		/// the rest trimmed, duplicates kept. Example: ["  a ", 5, "", "b"] gives ["a", "b"].
		/// </summary>
		private static List<string> ParseTags(JObject source)
		{
			List<string> list = new List<string>();
			if (source == null)
			{
				return list;
			}
			if (!JsonTokenReader.TryGetToken(source, StringTable.Hb(), out JToken tagsToken) || tagsToken == null || tagsToken.Type == JTokenType.Null)
			{
				return list;
			}
			if (tagsToken.Type == JTokenType.String)
			{
				string text = tagsToken.Value<string>()?.Trim();
				if (!string.IsNullOrWhiteSpace(text))
				{
					list.Add(text);
				}
				return list;
			}
			if (!(tagsToken is JArray jArray))
			{
				return list;
			}
			for (int i = 0; i < jArray.Count; i++)
			{
				JToken jToken = jArray[i];
				if (!(jToken == null || jToken.Type != JTokenType.String))
				{
					string text = jArray[i].Value<string>()?.Trim();
					if (!string.IsNullOrWhiteSpace(text))
					{
						list.Add(text);
					}
				}
			}
			return list;
		}

		private static bool TryGetCenterOfMass(JObject source, out Vector3 centerOfMass)
		{
			centerOfMass = Vector3.zero;
			if (source == null)
			{
				return false;
			}
			if (!JsonTokenReader.TryGetToken(source, StringTable.HC(), out JToken centerToken))
			{
				return false;
			}
			return JsonTokenReader.TryGetVector3(centerToken, out centerOfMass);
		}

		/// <summary>
		/// Array input goes through TryParsePoints; string input needs at least two regex matches,
		/// and any match whose groups fail invariant-culture float parsing rejects the whole
		/// string. Both forms end as an array of objects keyed by StringTable.Hc() and
		/// StringTable.HD().
		/// </summary>
		private static bool TryParsePointArray(JToken token, out JArray points)
		{
			points = null;
			int minimumPointCount = 2;
			if (token == null || token.Type == JTokenType.Null)
			{
				return false;
			}
			if (token is JArray pointArray)
			{
				if (!TryParsePoints(pointArray, out List<Vector2> parsedPoints))
				{
					return false;
				}
				points = ToPointArray(parsedPoints);
				return true;
			}
			if (token.Type != JTokenType.String)
			{
				return false;
			}
			string text = token.Value<string>();
			if (string.IsNullOrWhiteSpace(text))
			{
				return false;
			}
			MatchCollection matchCollection = PointPattern.Matches(text);
			if (matchCollection.Count < minimumPointCount)
			{
				return false;
			}
			List<Vector2> list = new List<Vector2>(matchCollection.Count);
			for (int i = 0; i < matchCollection.Count; i++)
			{
				Match match = matchCollection[i];
				if (!float.TryParse(match.Groups[StringTable.Hc()].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float x) || !float.TryParse(match.Groups[StringTable.HD()].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
				{
					return false;
				}
				list.Add(new Vector2(x, y));
			}
			points = ToPointArray(list);
			return true;
		}

		private static JArray ToPointArray(IList<Vector2> points)
		{
			JArray jArray = new JArray();
			for (int i = 0; i < points.Count; i++)
			{
				jArray.Add(new JObject
				{
					[StringTable.Hc()] = points[i].x,
					[StringTable.HD()] = points[i].y
				});
			}
			return jArray;
		}

		/// <summary>
		/// Accepts one object with a points key, a flat point array taken as one shape, or an array
		/// of shape objects and point arrays; in that last case bad entries are skipped. The result
		/// reflects whether shapes is non-empty afterwards, including entries it held on entry.
		/// </summary>
		private static bool CollectShapes(JToken token, List<Vector2[]> shapes)
		{
			if (token == null || token.Type == JTokenType.Null)
			{
				return false;
			}
			if (token is JObject jObject)
			{
				if (JsonTokenReader.TryGetToken(jObject, StringTable.Hd(), out JToken pointsToken) && TryParsePoints(pointsToken, out List<Vector2> points))
				{
					shapes.Add(points.ToArray());
					return true;
				}
				return false;
			}
			if (!(token is JArray jArray) || jArray.Count == 0)
			{
				return false;
			}
			// Tried before the per-element loop, so an array whose elements all read as vectors is
			// treated as one shape, not as several.
			if (TryParsePoints(jArray, out List<Vector2> singleShape))
			{
				shapes.Add(singleShape.ToArray());
				return true;
			}
			for (int i = 0; i < jArray.Count; i++)
			{
				if (jArray[i] is JObject shapeObject && JsonTokenReader.TryGetToken(shapeObject, StringTable.Hd(), out JToken shapePointsToken) && TryParsePoints(shapePointsToken, out List<Vector2> shapePoints))
				{
					shapes.Add(shapePoints.ToArray());
				}
				else if (jArray[i] is JArray shapeArray && TryParsePoints(shapeArray, out List<Vector2> arrayPoints))
				{
					shapes.Add(arrayPoints.ToArray());
				}
			}
			return shapes.Count > 0;
		}

		/// <summary>
		/// Shapes under three points are dropped here though CollectShapes accepts two. Example: a
		/// root holding only two-point shapes yields false, so MergeBlockData copies no shapes.
		/// </summary>
		private static bool TryBuildShapeArray(JToken token, out JArray shapeArray)
		{
			shapeArray = null;
			List<Vector2[]> list = new List<Vector2[]>();
			if (!CollectShapes(token, list) || list.Count == 0)
			{
				return false;
			}
			shapeArray = new JArray();
			foreach (Vector2[] array in list)
			{
				if (array != null && array.Length >= 3)
				{
					JArray jArray = new JArray();
					for (int i = 0; i < array.Length; i++)
					{
						jArray.Add(new JObject
						{
							[StringTable.Hc()] = array[i].x,
							[StringTable.HD()] = array[i].y
						});
					}
					shapeArray.Add(new JObject
					{
						[StringTable.Hd()] = jArray
					});
				}
			}
			return shapeArray.Count > 0;
		}

		/// <summary>
		/// Needs an array of at least two elements; one element that TryGetVector2 rejects discards
		/// the whole array. points is never null, even on failure.
		/// </summary>
		private static bool TryParsePoints(JToken token, out List<Vector2> points)
		{
			int minimumPoints = 2;
			points = new List<Vector2>();
			if (!(token is JArray jArray) || jArray.Count < minimumPoints)
			{
				return false;
			}
			for (int i = 0; i < jArray.Count; i++)
			{
				if (!JsonTokenReader.TryGetVector2(jArray[i], out Vector2 point))
				{
					return false;
				}
				points.Add(point);
			}
			return points.Count >= minimumPoints;
		}
	}
}
