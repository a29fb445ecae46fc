/*
 * Typed, lenient readers over Newtonsoft JSON tokens: TryGetToken does the one case-insensitive
 * property lookup that the other property readers build on. The float reader serves as the element
 * parser for both vector readers. Every reader resets its out value to null, empty or zero before
 * any check, so on a false return the caller still gets a defined default. A JSON null is treated
 * the same as a missing property. Vectors may be written as an array, as an object with one key
 * per axis, or as a string handed to ValueConverter.
 */
using System;
using Localization;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace App.AssetPaths;

internal static class JsonTokenReader
{
    /// <summary>
    /// Succeeds only when the property exists, is not JSON null and holds an object; a property
    /// holding an array or a scalar returns false with value left null.
    /// </summary>
    internal static bool TryGetObject(JObject source, string propertyName, out JObject value)
    {
        value = null;
        if (source is null || TryGetToken(source, propertyName, out var token) is false)
            return false;

        value = token as JObject;
        return value is not null;
    }

    /// <summary>
    /// The property name is matched ignoring case, so "Scale" and "scale" find the same entry; a
    /// blank name, a missing property and an explicit JSON null all give false with a null token.
    /// </summary>
    internal static bool TryGetToken(JObject source, string propertyName, out JToken token)
    {
        token = null;
        if (source is null || string.IsNullOrWhiteSpace(propertyName))
            return false;

        var property = source.Property(propertyName, StringComparison.OrdinalIgnoreCase);
        if (property is null || property.Value is null || property.Value.Type == JTokenType.Null)
            return false;

        token = property.Value;
        return true;
    }

    /// <summary>
    /// Only string tokens count, so a number such as 5 is rejected rather than turned into "5"; the
    /// text is trimmed, and a whitespace-only string returns false with value set to empty.
    /// </summary>
    internal static bool TryGetString(JObject source, string propertyName, out string value)
    {
        value = string.Empty;
        if (!TryGetToken(source, propertyName, out var token) || token.Type != JTokenType.String)
            return false;

        value = token.Value<string>()?.Trim() ?? string.Empty;
        return !string.IsNullOrWhiteSpace(value);
    }

    /// <summary>
    /// Integer and float tokens convert directly; a string such as "1.5" is handed to
    /// ValueConverter.TryParseFloat, and any other token type (boolean, array, object) returns
    /// false with zero.
    /// </summary>
    internal static bool TryGetFloat(JToken token, out float value)
    {
        value = 0f;
        if (token is null || token.Type == JTokenType.Null)
            return false;

        if (token.Type == JTokenType.Float || token.Type == JTokenType.Integer)
        {
            value = token.Value<float>();
            return true;
        }

        return token.Type == JTokenType.String &&
               ValueConverter.TryParseFloat(token.Value<string>(), out value);
    }

    internal static bool TryGetVector2(JToken token, out Vector2 value)
    {
        value = Vector2.zero;
        if (token is null || token.Type == JTokenType.Null)
            return false;

        // At least two elements are needed and extras are ignored, so [1, 2, 9] gives (1, 2); each
        // element may itself be a number or a numeric string. An array shorter than two falls
        // through every branch and returns false.
        if (token is JArray array && array.Count >= 2)
        {
            if (TryGetFloat(array[0], out var x) && TryGetFloat(array[1], out var y))
            {
                value = new Vector2(x, y);
                return true;
            }

            return false;
        }

        if (token is JObject objectToken)
        {
            // The object form needs the keys from StringTable.Hc() and StringTable.HD() and must
            // not carry the key from StringTable.oj(); an object carrying all three is rejected
            // here rather than cut down to two components.
            if (TryGetToken(objectToken, StringTable.Hc(), out var xToken) &&
                TryGetToken(objectToken, StringTable.HD(), out var yToken) &&
                TryGetToken(objectToken, StringTable.oj(), out _) is false)
            {
                if (TryGetFloat(xToken, out var x) &&
                    TryGetFloat(yToken, out var y))
                {
                    value = new Vector2(x, y);
                    return true;
                }
            }

            return false;
        }

        return token.Type == JTokenType.String && ValueConverter.TryParseVector2(token.Value<string>(), out value);
    }

    internal static bool TryGetVector3(JToken token, out Vector3 value)
    {
        value = Vector3.zero;
        if (token is null || token.Type == JTokenType.Null)
            return false;

        // Needs three or more elements and ignores the rest, so [1, 2] returns false, while [1, 2,
        // 3, 4] gives (1, 2, 3).
        if (token is JArray array && array.Count >= 3)
        {
            if (TryGetFloat(array[0], out var x) &&
                TryGetFloat(array[1], out var y) &&
                TryGetFloat(array[2], out var z))
            {
                value = new Vector3(x, y, z);
                return true;
            }

            return false;
        }

        if (token is JObject objectToken)
        {
            // Unlike the two-component reader, all three keys must be present here, and each value
            // goes through TryGetFloat.
            if (TryGetToken(objectToken, StringTable.Hc(), out var xToken) &&
                TryGetToken(objectToken, StringTable.HD(), out var yToken) &&
                TryGetToken(objectToken, StringTable.oj(), out var zToken))
            {
                if (TryGetFloat(xToken, out var x) &&
                    TryGetFloat(yToken, out var y) &&
                    TryGetFloat(zToken, out var z))
                {
                    value = new Vector3(x, y, z);
                    return true;
                }
            }

            return false;
        }

        return token.Type == JTokenType.String && ValueConverter.TryParseVector3(token.Value<string>(), out value);
    }
}
