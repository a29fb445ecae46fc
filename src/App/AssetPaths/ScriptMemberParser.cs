/*
 * Turns a JSON document into a flat list of ScriptMemberSetup records. The root object must hold
 * an array of script objects under the StringTable.oK() key. Each script contributes its add
 * entries first and its member entries after, all stamped with the script's name, local path and
 * add count. Malformed JSON, a missing array and non-object elements all yield fewer or no records
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Localization;
using ElvoLia.Interactors;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace App.AssetPaths;

/// <summary>
/// Parses JSON-based script member setup data into
/// <see cref="ScriptMemberSetup"/> instances using JSON.NET's JObject.
/// </summary>
internal static class ScriptMemberParser
{
    private const string Clear = "Clear";
    private const string RemoveAtPrefix = "RemoveAt:";

    internal static List<ScriptMemberSetup> ParseMemberSetups(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
            return new List<ScriptMemberSetup>();

        // JToken.Parse throws a JsonException subtype on malformed text, which is caught here so
        // that bad input returns an empty list.
        try
        {
            var root = JToken.Parse(json);
            var setups = new List<ScriptMemberSetup>();

            if (root is not JObject rootObject || TryGetScriptsArray(rootObject, out var scriptsArray) is false)
                return setups;

            foreach (var scriptToken in scriptsArray)
            {
                if (scriptToken is not JObject scriptObject)
                    continue;

                ParseScript(scriptObject, setups);
            }

            return setups;
        }
        catch (JsonException)
        {
            return new List<ScriptMemberSetup>();
        }
    }

    private static bool TryGetScriptsArray(JObject rootObject, out JArray array)
    {
        array = null;

        if (rootObject.TryGetValue(StringTable.oK(), StringComparison.OrdinalIgnoreCase,
                out var scriptsToken) is false)
            return false;

        if (scriptsToken is not JArray arr)
            return false;

        array = arr;
        return true;
    }

    private static void ParseScript(JObject scriptObject, List<ScriptMemberSetup> results)
    {
        // These lookups go through the JObject indexer, which matches keys exactly, while the
        // array lookups below ignore case; a missing name or path becomes an empty string.
        var scriptName = scriptObject.Value<string>(StringTable.ok()) ?? string.Empty;
        var localPath = scriptObject.Value<string>(StringTable.oL()) ?? string.Empty;
        var addCount = GetNonNegativeInt(scriptObject);

        if (scriptObject.TryGetValue(StringTable.ol(), StringComparison.OrdinalIgnoreCase,
                out var addsToken) && addsToken is JArray addsArray)
        {
            foreach (var addToken in addsArray)
            {
                if (addToken is not JObject addObject)
                    continue;

                ParseAdd(scriptName, localPath, addCount, addObject, results);
            }
        }

        if (scriptObject.TryGetValue(StringTable.oM(), StringComparison.OrdinalIgnoreCase,
                out var membersToken) && membersToken is JArray membersArray)
        {
            foreach (var memberToken in membersArray)
            {
                if (memberToken is not JObject memberObject)
                    continue;

                var memberName = memberObject.Value<string>(StringTable.om()) ?? string.Empty;
                var value = ReadMemberValue(memberObject[StringTable.oN()]);

                // A member is dropped only when both its name and its value are blank; a missing
                // value is first turned into StringTable.Ec() by ReadMemberValue.
                if (string.IsNullOrWhiteSpace(memberName) && string.IsNullOrWhiteSpace(value))
                    continue;

                results.Add(new ScriptMemberSetup(scriptName, localPath, memberName, value, addCount));
            }
        }
    }

    /// <summary>
    /// The token is turned into invariant text and parsed as an integer: 3 gives 3, while "-1", 2.5
    /// (text "2.5") or a missing key all give 0.
    /// </summary>
    private static int GetNonNegativeInt(JObject scriptObject)
    {
        if (scriptObject.TryGetValue(StringTable.on(), StringComparison.OrdinalIgnoreCase,
                out var addCountToken) is false || addCountToken is null || addCountToken.Type is JTokenType.Null)
            return 0;

        var valueText = Convert.ToString(addCountToken, CultureInfo.InvariantCulture);
        if (int.TryParse(valueText, NumberStyles.Integer, CultureInfo.InvariantCulture, out var addCount) is false || addCount < 0)
            return 0;

        return addCount;
    }

    /// <summary>
    /// Entries need both a type and a key. The StringTable.fw() type records fw() as the value. The
    /// StringTable.oP() type needs a non-negative integer position and records oQ() followed by
    /// that position, so position 2 gives oQ() + "2". Other types are ignored.
    /// </summary>
    private static void ParseAdd(string scriptName, string localPath, int scriptAddCount, JObject addObject, List<ScriptMemberSetup> results)
    {
        var addType = addObject.Value<string>(StringTable.oO()) ?? string.Empty;
        var addKey = addObject.Value<string>(StringTable.oo()) ?? string.Empty;

        if (string.IsNullOrWhiteSpace(addType) || string.IsNullOrWhiteSpace(addKey))
            return;

        if (string.Equals(addType, StringTable.fw(), StringComparison.OrdinalIgnoreCase))
        {
            results.Add(new ScriptMemberSetup(scriptName, localPath, addKey, StringTable.fw(), scriptAddCount));
            return;
        }

        if (string.Equals(addType, StringTable.oP(), StringComparison.OrdinalIgnoreCase))
        {
            var positionToken = addObject[StringTable.op()];
            if (positionToken is null)
                return;
            if (int.TryParse(Convert.ToString(positionToken, CultureInfo.InvariantCulture), NumberStyles.Integer,
                    CultureInfo.InvariantCulture, out var position) is false || position < 0)
                return;

            results.Add(new ScriptMemberSetup(scriptName, localPath, addKey, StringTable.oQ() + position.ToString(CultureInfo.InvariantCulture), scriptAddCount));
        }
    }

    /// <summary>
    /// Numbers use invariant culture, so 1.5 stays "1.5" under any locale. Booleans map to
    /// StringTable.bC() or bd(), strings pass through untrimmed, and arrays or objects become
    /// compact JSON, such as "[1,2]".
    /// </summary>
    private static string ReadMemberValue(JToken token)
    {
        if (token is null || token.Type == JTokenType.Null)
            return StringTable.Ec();

        switch (token.Type)
        {
            case JTokenType.Integer:
            case JTokenType.Float:
                return Convert.ToString(token, CultureInfo.InvariantCulture) ?? token.ToString();
            case JTokenType.Boolean:
                return token.Value<bool>() ? StringTable.bC() : StringTable.bd();
            case JTokenType.String:
                return token.Value<string>() ?? string.Empty;
            default:
                return token.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
