/*
 * Turns a group of object knowledge into asset rows keyed by object id, placed in tree order and
 * indented by depth. It also copies, merges and prunes such row maps, and converts a row to and
 * from text made of a header plus tag, layer, component and raw tokens. BuildAssetIndex builds a
 * parent-to-children map and walks each root depth first through AddRowWithChildren, where
 * BuildRow formats the header and the tokens. The other helpers clone valid slice sets, filter
 * string lists with ordinal comparison, and drop context groups that repeat an id or a normalized
 * JSON fingerprint. All classes are static and keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.AssetPaths;
using App.Factories;
using Localization;
using ElvoLia;
using ElvoLia.Indexing;
using ElvoLia.Interactors.Commands;
using Newtonsoft.Json.Linq;
using UnityEditor;
using Object = UnityEngine.Object;

namespace Common
{
    internal static class ObjectAssetIndexBuilder
    {
        /// <summary>
        /// Builds one row per distinct id. Roots come first, sorted by name and then id, and each
        /// root is followed by its sorted descendants. A null group, a null or empty knowledge
        /// list, or a list with no non-blank id gives an empty map.
        /// </summary>
        internal static SerializableDictionary<string, AssetRowData> BuildAssetIndex(ObjectContextGroup group)
        {
            SerializableDictionary<string, AssetRowData> rows = new SerializableDictionary<string, AssetRowData>();
            if (group?.ObjectKnowledges == null || group.ObjectKnowledges.Count == 0)
            {
                return rows;
            }

            group.Key();
            // In the first pass, the first knowledge for an id wins. Later duplicates with the
            // same id fail the ReferenceEquals checks in the later passes, so they are ignored
            // there.
            Dictionary<string, ObjectKnowledge> byId = new Dictionary<string, ObjectKnowledge>(StringComparer.Ordinal);
            for (int index = 0; index < group.ObjectKnowledges.Count; index++)
            {
                ObjectKnowledge knowledge = group.ObjectKnowledges[index];
                if (knowledge != null && !string.IsNullOrWhiteSpace(knowledge.Id) && !byId.ContainsKey(knowledge.Id))
                {
                    byId.Add(knowledge.Id, knowledge);
                }
            }

            if (byId.Count == 0)
            {
                return rows;
            }

            // Children are grouped under their parent's id. The loop keeps only the registered
            // instance of each id.
            Dictionary<string, List<ObjectKnowledge>> childrenByParent = new Dictionary<string, List<ObjectKnowledge>>(StringComparer.Ordinal);
            List<ObjectKnowledge> roots = new List<ObjectKnowledge>();
            for (int index = 0; index < group.ObjectKnowledges.Count; index++)
            {
                ObjectKnowledge knowledge = group.ObjectKnowledges[index];
                if (knowledge != null && !string.IsNullOrWhiteSpace(knowledge.Id) && byId.TryGetValue(knowledge.Id, out ObjectKnowledge registered) && ReferenceEquals(registered, knowledge))
                {
                    // A missing or disabled parent id counts as no parent. A parent id that names
                    // no indexed object also makes the knowledge a root instead of dropping it.
                    string parentId = knowledge.ParentId != null && knowledge.ParentId.Enabled ? knowledge.ParentId.Value : string.Empty;
                    if (string.IsNullOrWhiteSpace(parentId) || !byId.ContainsKey(parentId))
                    {
                        roots.Add(knowledge);
                        continue;
                    }

                    if (!childrenByParent.TryGetValue(parentId, out List<ObjectKnowledge> children))
                    {
                        children = new List<ObjectKnowledge>();
                        childrenByParent.Add(parentId, children);
                    }

                    children.Add(knowledge);
                }
            }

            // Sorting the roots and every child list makes the row order independent of the input
            // order.
            roots.Sort((left, right) => CompareKnowledge(left, right));
            foreach (List<ObjectKnowledge> children in childrenByParent.Values)
            {
                children.Sort((left, right) => CompareKnowledge(left, right));
            }

            // visited is shared by all walks, so an id is written once even if it can be reached
            // twice.
            HashSet<string> visited = new HashSet<string>(StringComparer.Ordinal);
            for (int index = 0; index < roots.Count; index++)
            {
                AddRowWithChildren(roots[index], 0, childrenByParent, rows, visited);
            }

            // This sweep catches knowledge that was never reached from a root. That happens only
            // when its parent chain loops, for example A's parent is B and B's parent is A. Each
            // such item becomes a depth-0 start in input order, and its subtree follows it.
            for (int index = 0; index < group.ObjectKnowledges.Count; index++)
            {
                ObjectKnowledge knowledge = group.ObjectKnowledges[index];
                if (knowledge != null && !string.IsNullOrWhiteSpace(knowledge.Id) && byId.TryGetValue(knowledge.Id, out ObjectKnowledge registered) && ReferenceEquals(registered, knowledge) && !visited.Contains(knowledge.Id))
                {
                    AddRowWithChildren(knowledge, 0, childrenByParent, rows, visited);
                }
            }

            return rows;
        }

        /// <summary>
        /// Builds a new map with each row copied through the AssetRowData copy constructor,
        /// skipping blank keys and null rows. A null or empty source gives a new empty map, never
        /// null.
        /// </summary>
        internal static SerializableDictionary<string, AssetRowData> CloneAssetIndex(SerializableDictionary<string, AssetRowData> source)
        {
            SerializableDictionary<string, AssetRowData> copy = new SerializableDictionary<string, AssetRowData>();
            if (source == null || source.Count == 0)
            {
                return copy;
            }

            foreach (KeyValuePair<string, AssetRowData> entry in source)
            {
                if (!string.IsNullOrWhiteSpace(entry.Key) && entry.Value != null)
                {
                    copy[entry.Key] = new AssetRowData(entry.Value);
                }
            }

            return copy;
        }

        /// <summary>
        /// Writes every source row with a non-blank key into target as a new AssetRowData. A target
        /// row with the same key is overwritten, and target rows with other keys stay.
        /// </summary>
        internal static void MergeAssetIndex(SerializableDictionary<string, AssetRowData> target, SerializableDictionary<string, AssetRowData> source)
        {
            if (target == null || source == null || source.Count == 0)
            {
                return;
            }

            foreach (KeyValuePair<string, AssetRowData> entry in source)
            {
                if (!string.IsNullOrWhiteSpace(entry.Key) && entry.Value != null)
                {
                    target[entry.Key] = new AssetRowData(entry.Value);
                }
            }
        }

        /// <summary>
        /// Drops rows whose key is blank, whose row is null or whose text is blank. It then drops
        /// rows whose id is neither in the registry's known id list nor found by FindGameObject.
        /// Ids are collected first and removed afterwards, so the map is not changed while it is
        /// enumerated.
        /// </summary>
        internal static void PruneMissingAssets(SerializableDictionary<string, AssetRowData> rows, ElvoLia.Tickets.NimbleRegistry registry)
        {
            if (rows == null || rows.Count == 0)
            {
                return;
            }

            // Without a GameObject registry the known set is empty, so every id falls back to the
            // FindGameObject lookup.
            HashSet<string> knownIds = registry.GameObjectRegistry != null
                ? new HashSet<string>(registry.GameObjectRegistry.allKnownGameObjRegistryIDs, StringComparer.Ordinal)
                : new HashSet<string>(StringComparer.Ordinal);
            List<string> toRemove = new List<string>();
            foreach (KeyValuePair<string, AssetRowData> entry in rows)
            {
                string id = entry.Key;
                AssetRowData row = entry.Value;
                if (string.IsNullOrWhiteSpace(id) || row == null || string.IsNullOrWhiteSpace(row.ToText()))
                {
                    toRemove.Add(id);
                    continue;
                }

                if (!knownIds.Contains(id) && registry.FindGameObject(id, Direction.Neutral) == null)
                {
                    toRemove.Add(id);
                }
            }

            foreach (string id in toRemove)
            {
                if (!string.IsNullOrWhiteSpace(id))
                {
                    rows.Remove(id);
                }
            }
        }

        /// <summary>
        /// Walks depth first in pre-order: each parent row is added before its children, and each
        /// child subtree follows in sorted order. Because visited.Add both marks the id and rejects
        /// repeats, the walk also ends on any loop.
        /// </summary>
        private static void AddRowWithChildren(ObjectKnowledge knowledge, int depth, IDictionary<string, List<ObjectKnowledge>> childrenByParent, SerializableDictionary<string, AssetRowData> rows, ISet<string> visited)
        {
            if (knowledge == null || string.IsNullOrWhiteSpace(knowledge.Id))
            {
                return;
            }

            if (!visited.Add(knowledge.Id))
            {
                return;
            }

            // The row is stored before the children are visited, so a child with the same id
            // cannot overwrite it.
            rows[knowledge.Id] = BuildRow(knowledge, depth);
            if (!childrenByParent.TryGetValue(knowledge.Id, out List<ObjectKnowledge> children))
            {
                return;
            }

            for (int index = 0; index < children.Count; index++)
            {
                AddRowWithChildren(children[index], depth + 1, childrenByParent, rows, visited);
            }
        }

        /// <summary>
        /// A row holds the header, then tag and layer tokens, then one combined settings component
        /// token, then one token per component in list order.
        /// </summary>
        private static AssetRowData BuildRow(ObjectKnowledge knowledge, int depth)
        {
            AssetRowData row = new AssetRowData
            {
                Header = BuildHeader(knowledge, depth),
            };
            AddSettingsTokens(row.Tokens, knowledge.Settings);
            AddComponentTokens(row.Tokens, knowledge.Components);
            return row;
        }

        private static string BuildHeader(ObjectKnowledge knowledge, int depth)
        {
            // Indents two spaces per level, so depth 2 gives four spaces. Math.Max turns a
            // negative depth into no indent.
            string indent = new string(' ', Math.Max(0, depth) * 2);
            // A blank name is replaced by a StringTable text. The id is placed between two further
            // StringTable texts.
            string name = string.IsNullOrWhiteSpace(knowledge?.Name) ? StringTable.LP() : knowledge.Name;
            string id = knowledge?.Id ?? string.Empty;
            return indent + name + StringTable.Lp() + id + StringTable.Cj();
        }

        private static void AddSettingsTokens(ICollection<AssetRowTokenData> tokens, ObjectSettingsKnowledge settings)
        {
            if (tokens == null || settings == null)
            {
                return;
            }

            if (settings.Tag != null && settings.Tag.Enabled)
            {
                tokens.Add(AssetRowTokenData.CreateTag(settings.Tag.Value ?? string.Empty));
            }

            if (settings.Layer != null && settings.Layer.Enabled)
            {
                tokens.Add(AssetRowTokenData.CreateLayer(settings.Layer.Value ?? string.Empty));
            }

            // Settings other than tag and layer are gathered into one component token under a
            // StringTable name. Keys are compared ignoring case.
            Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (settings.Kind != null && settings.Kind.Enabled)
            {
                properties[StringTable.LQ()] = FormatKind(settings.Kind.Value);
            }

            if (settings.IsFocused != null && settings.IsFocused.Enabled)
            {
                properties[StringTable.Lq()] = settings.IsFocused.Value ? StringTable.bC() : StringTable.bd();
            }

            if (settings.ObjectType != null && settings.ObjectType.Enabled)
            {
                properties[StringTable.LR()] = FormatObjectType(settings.ObjectType.Value);
            }

            if (settings.IsStatic != null && settings.IsStatic.Enabled)
            {
                properties[StringTable.Lr()] = settings.IsStatic.Value ? StringTable.bC() : StringTable.bd();
            }

            // The settings token is added only when at least one of kind, focus, object type or
            // static is enabled.
            if (properties.Count > 0)
            {
                tokens.Add(AssetRowTokenData.CreateComponent(StringTable.LS(), properties));
            }
        }

        /// <summary>
        /// Adds one component token per non-null component.
        /// </summary>
        private static void AddComponentTokens(ICollection<AssetRowTokenData> tokens, IList<ComponentKnowledge> components)
        {
            if (tokens == null || components == null || components.Count == 0)
            {
                return;
            }

            for (int index = 0; index < components.Count; index++)
            {
                ComponentKnowledge component = components[index];
                if (component == null)
                {
                    continue;
                }

                // A component with a blank name is still listed, under a StringTable fallback
                // name.
                string name = string.IsNullOrWhiteSpace(component.Name) ? StringTable.Ls() : component.Name;
                Dictionary<string, string> values = FormatValues(component.Values);
                tokens.Add(AssetRowTokenData.CreateComponent(name, values));
            }
        }

        /// <summary>
        /// Keys are trimmed and compared ignoring case. Keys that differ only in case or
        /// surrounding spaces collapse into one, and the value seen last is kept.
        /// </summary>
        private static Dictionary<string, string> FormatValues(SerializableDictionary<string, object> values)
        {
            Dictionary<string, string> formatted = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (values == null || values.Count == 0)
            {
                return formatted;
            }

            foreach (KeyValuePair<string, object> entry in values)
            {
                string key = entry.Key?.Trim();
                if (!string.IsNullOrWhiteSpace(key))
                {
                    formatted[key] = FormatValue(entry.Value);
                }
            }

            return formatted;
        }

        /// <summary>
        /// A number defined in ObjectKind prints as the member name. Any other number prints as
        /// invariant-culture digits, so an undefined 42 gives "42".
        /// </summary>
        private static string FormatKind(int value)
        {
            return !Enum.IsDefined(typeof(ObjectKind), value) ? value.ToString(System.Globalization.CultureInfo.InvariantCulture) : ((ObjectKind)value).ToString();
        }

        private static string FormatObjectType(int value)
        {
            return !Enum.IsDefined(typeof(ObjectSettingsObjectType), value) ? value.ToString(System.Globalization.CultureInfo.InvariantCulture) : ((ObjectSettingsObjectType)value).ToString();
        }

        /// <summary>
        /// Null gets its own StringTable text. Booleans use the same StringTable texts as the
        /// settings flags. IFormattable values such as floats use the invariant culture, so 1.5
        /// prints with a dot in every locale.
        /// </summary>
        private static string FormatValue(object value)
        {
            if (value == null)
            {
                return StringTable.Ec();
            }

            if (value is bool flag)
            {
                return flag ? StringTable.bC() : StringTable.bd();
            }

            return value is IFormattable formattable
                ? formattable.ToString(null, System.Globalization.CultureInfo.InvariantCulture)
                : value.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Orders by name ignoring case, with null names sorting as empty. Ties are broken by id
        /// with ordinal comparison.
        /// </summary>
        private static int CompareKnowledge(ObjectKnowledge left, ObjectKnowledge right)
        {
            int byName = string.Compare(left?.Name ?? string.Empty, right?.Name ?? string.Empty, StringComparison.OrdinalIgnoreCase);
            return byName != 0 ? byName : string.Compare(left?.Id, right?.Id, StringComparison.Ordinal);
        }
    }

    internal static class AssetRowSerializer
    {
        /// <summary>
        /// Null text is treated as empty. Each part is tried as a wrapped tag, then a wrapped
        /// layer, then a component filter. A part that matches none of these is kept as a raw
        /// token, so no part is dropped.
        /// </summary>
        internal static AssetRowData ParseAssetRow(string text)
        {
            AssetRowData row = new AssetRowData();
            (string header, List<string> parts) = TokenListText.ParseKeyedList(text ?? string.Empty);
            row.Header = header;
            if (parts == null || parts.Count == 0)
            {
                return row;
            }

            foreach (string part in parts)
            {
                if (TryParseWrapped(part, StringTable.LT(), out string tag))
                {
                    row.Tokens.Add(AssetRowTokenData.CreateTag(tag));
                    continue;
                }

                if (TryParseWrapped(part, StringTable.Lt(), out string layer))
                {
                    row.Tokens.Add(AssetRowTokenData.CreateLayer(layer));
                    continue;
                }

                (bool isComponent, string name, Dictionary<string, string> properties) = TokenListText.ParseFilter(part);
                if (isComponent)
                {
                    row.Tokens.Add(AssetRowTokenData.CreateComponent(name, properties));
                    continue;
                }

                row.Tokens.Add(AssetRowTokenData.CreateRaw(part));
            }

            return row;
        }

        /// <summary>
        /// Joins the header and every non-null token through TokenListText. A null row gives an
        /// empty string.
        /// </summary>
        internal static string SerializeAssetRow(AssetRowData row)
        {
            if (row == null)
            {
                return string.Empty;
            }

            List<string> parts = new List<string>();
            if (row.Tokens != null)
            {
                foreach (AssetRowTokenData token in row.Tokens)
                {
                    if (token != null)
                    {
                        parts.Add(SerializeToken(token));
                    }
                }
            }

            return TokenListText.JoinWithSeparator(row.Header, parts);
        }

        /// <summary>
        /// Succeeds when the trimmed text starts, ignoring case, with the prefix plus a StringTable
        /// opening text, and ends with a StringTable closing text. The value is the trimmed content
        /// between the first '(' and the last character.
        /// </summary>
        private static bool TryParseWrapped(string text, string prefix, out string value)
        {
            value = string.Empty;
            if (string.IsNullOrWhiteSpace(text) || string.IsNullOrWhiteSpace(prefix))
            {
                return false;
            }

            string trimmed = text.Trim();
            if (!trimmed.StartsWith(prefix + StringTable.Ed(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!trimmed.EndsWith(StringTable.EE(), StringComparison.Ordinal))
            {
                return false;
            }

            int open = trimmed.IndexOf('(');
            // Rejects a missing '(' or one in the last position. In the last position the
            // substring length would be negative.
            if (open < 0 || open >= trimmed.Length - 1)
            {
                return false;
            }

            // For a trimmed text of length 5 with '(' at index 1, the length is 5 - 1 - 2 = 2,
            // which takes the characters at indexes 2 and 3.
            value = trimmed.Substring(open + 1, trimmed.Length - open - 2).Trim();
            return true;
        }

        /// <summary>
        /// Tag and layer values are wrapped between StringTable texts. Raw and any unlisted kinds
        /// write their value as is, with null written as empty.
        /// </summary>
        private static string SerializeToken(AssetRowTokenData token)
        {
            switch (token.Kind)
            {
                case AssetRowTokenKind.Component:
                    return TokenListText.FormatTokens(token.Name ?? string.Empty, token.GetPropertiesDictionary());
                case AssetRowTokenKind.Tag:
                    return StringTable.LU() + (token.Value ?? string.Empty) + StringTable.EE();
                case AssetRowTokenKind.Layer:
                    return StringTable.Lu() + (token.Value ?? string.Empty) + StringTable.EE();
                case AssetRowTokenKind.Raw:
                default:
                    return token.Value ?? string.Empty;
            }
        }
    }

    internal static class SliceSetCloner
    {
        /// <summary>
        /// A node counts as valid only when both its script name and its class are non-blank.
        /// </summary>
        internal static bool IsValidScriptNode(ScriptNode node)
        {
            return node != null && !string.IsNullOrWhiteSpace(node.scriptName) && !string.IsNullOrWhiteSpace(node.@class);
        }

        /// <summary>
        /// Copies each non-null, valid slice set through the SliceSet copy constructor.
        /// IndexUtils.RemoveEmptySliceSets is then applied to the list of copies, not to the input
        /// list.
        /// </summary>
        internal static List<SliceSet> CloneValidSlices(List<SliceSet> slices)
        {
            if (slices == null || slices.Count == 0)
            {
                return new List<SliceSet>();
            }

            List<SliceSet> clones = slices.Where(slice => slice != null && slice.IsValid()).Select(slice => new SliceSet(slice)).ToList();
            IndexUtils.RemoveEmptySliceSets(clones);
            return clones;
        }
    }

    internal static class StringListUtil
    {
        /// <summary>
        /// Drops null, whitespace-only and exactly duplicate values, keeping the order in which
        /// values were first seen.
        /// </summary>
        internal static List<string> DistinctNonBlank(IEnumerable<string> values)
        {
            return values == null
                ? new List<string>()
                : values.Where(value => !string.IsNullOrWhiteSpace(value)).Distinct(StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// Appends each value not yet in target, comparing ordinally, and adds repeats within
        /// values only once. Blank entries already in target stay but take no part in matching.
        /// </summary>
        internal static void AppendNewNonBlank(List<string> target, IEnumerable<string> values)
        {
            if (target == null || values == null)
            {
                return;
            }

            HashSet<string> seen = new HashSet<string>(target.Where(existing => !string.IsNullOrWhiteSpace(existing)), StringComparer.Ordinal);
            foreach (string value in values)
            {
                if (!string.IsNullOrWhiteSpace(value) && seen.Add(value))
                {
                    target.Add(value);
                }
            }
        }

        /// <summary>
        /// This keeps only values that are not in the known set; an empty or null set keeps every
        /// non-blank value.
        /// </summary>
        internal static List<string> ExcludeKnown(IEnumerable<string> values, ISet<string> knownValues)
        {
            if (values == null)
            {
                return new List<string>();
            }

            // Duplicates are removed with ordinal comparison. Matching against the known set uses
            // that set's own comparer.
            return values.Where(value => !string.IsNullOrWhiteSpace(value) && (knownValues == null || !knownValues.Contains(value))).Distinct(StringComparer.Ordinal).ToList();
        }
    }

    internal static class ContextGroupDeduplicator
    {
        /// <summary>
        /// Keeps the first group for each trimmed id, then keeps only the first group for each
        /// content fingerprint. A blank id passes the id check but still goes through the
        /// fingerprint check. Null groups and a null sequence are ignored.
        /// </summary>
        internal static List<ObjectContextGroup> DeduplicateGroups(IEnumerable<ObjectContextGroup> groups)
        {
            List<ObjectContextGroup> unique = new List<ObjectContextGroup>();
            HashSet<string> seenIds = new HashSet<string>(StringComparer.Ordinal);
            HashSet<string> seenContents = new HashSet<string>(StringComparer.Ordinal);
            foreach (ObjectContextGroup group in groups ?? Enumerable.Empty<ObjectContextGroup>())
            {
                if (group == null || !TryAddId(seenIds, group.Id))
                {
                    continue;
                }

                string content = BuildFingerprint(group);
                if (seenContents.Add(content))
                {
                    unique.Add(group);
                }
            }

            return unique;
        }

        private static bool TryAddId(HashSet<string> seenIds, string id)
        {
            string trimmed = (id ?? string.Empty).Trim();
            // A blank id returns true, so groups without an id are never rejected by id.
            return trimmed.Length == 0 || seenIds.Add(trimmed);
        }

        private static string BuildFingerprint(ObjectContextGroup group)
        {
            JObject json = ObjectContextGroupPrinter.BuildDataJSON(group);
            // Removes the property named by StringTable.LV before comparing, so groups that differ
            // only in that property count as equal.
            json.Remove(StringTable.LV());
            return NormalizeToken(json).ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Rebuilds objects with properties sorted by name at every level, so property order does
        /// not change the fingerprint, but array order still does. For example, {b:1,a:2} and
        /// {a:2,b:1} give the same text.
        /// </summary>
        private static JToken NormalizeToken(JToken token)
        {
            if (token is JObject jsonObject)
            {
                return new JObject(jsonObject.Properties().OrderBy(property => property.Name, StringComparer.Ordinal).Select(property => new JProperty(property.Name, NormalizeToken(property.Value))));
            }

            return token is JArray jsonArray ? new JArray(jsonArray.Select(NormalizeToken)) : token.DeepClone();
        }
    }
}
