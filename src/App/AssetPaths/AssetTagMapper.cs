/*
 * Reads requested property values from a Unity GameObject into an asset row's tokens, and parses
 * the text that says which values to read. TargetParser.ParseTargets turns lines of "label: entry,
 * entry" into TargetGroups whose items are tag, layer or component-property requests. RefreshRow
 * takes one group and sorts its items into per-component property sets and object-level
 * properties. It then resolves each one through ObjectPathAccessor and writes the formatted values
 * into a copy of the row, but only where they differ. NormalizeTagTokens runs last and leaves the
 * row with a single tag token holding gameObject.tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Config;
using Localization;
using ElvoLia.Indexing;
using ElvoLia.Tickets;
using UnityEngine;

namespace App.AssetPaths
{
    internal static class AssetTagMapper
    {
        /// <summary>
        /// Works on a new AssetRowData built from source, and returns null when source is null. The
        /// group's items are first split into two request sets. Then component tokens are
        /// refreshed, then the object token, and tag tokens are normalized last.
        /// </summary>
        private static AssetRowData RefreshRow(NimbleRegistry registry, GameObject gameObject, TargetGroup group, AssetRowData source)
        {
            if (source == null)
                return null;

            var row = new AssetRowData(source);
            if (row.Tokens == null)
                row.Tokens = new List<AssetRowTokenData>();

            // Maps each component key to the property names requested from it; both collections
            // compare case-insensitively, so "Foo" and "foo" count as one request.
            var componentProperties = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            var objectProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (TargetItem item in group.Items)
            {
                if (item.Kind == TargetItemKind.Tag)
                {
                    // A tag request is recorded under the StringTable.BW() name. It is never
                    // resolved as an object property, but it decides whether NormalizeTagTokens
                    // must write a tag token.
                    objectProperties.Add(StringTable.BW());
                }
                else if (item.Kind == TargetItemKind.Layer)
                {
                    // A layer request becomes an ordinary object-level property named
                    // StringTable.Bw() and is resolved like any other.
                    objectProperties.Add(StringTable.Bw());
                }
                else if (item.Kind == TargetItemKind.ComponentProperty)
                {
                    string path = PathNormalizer.Normalize(item.Name);
                    int dot = path.IndexOf('.');
                    // The path is split at its first dot and needs text on both sides:
                    // "Light.intensity" gives component "Light" and property "intensity", while
                    // ".x", "x." or a path with no dot is ignored.
                    if (dot > 0 && dot < path.Length - 1)
                    {
                        string component = path.Substring(0, dot).Trim();
                        string property = path.Substring(dot + 1).Trim();
                        // A component equal to StringTable.LS(), the same name IsObjectToken
                        // matches, means the property belongs to the GameObject itself.
                        if (string.Equals(component, StringTable.LS(), StringComparison.OrdinalIgnoreCase))
                        {
                            objectProperties.Add(property);
                        }
                        else
                        {
                            // When the property starts with StringTable.PM(), the extension is
                            // added to the component name and the first three characters of the
                            // property are dropped before it is stored.
                            if (property.StartsWith(StringTable.PM(), StringComparison.OrdinalIgnoreCase))
                            {
                                component = AssetPathManager.AddExtension(component);
                                property = property.Substring(3).Trim();
                            }

                            // Keys pass through NormalizeComponentKey here and again for each
                            // token name, so both sides of the lookup are reduced the same way.
                            string key = NormalizeComponentKey(component);
                            if (!componentProperties.TryGetValue(key, out var properties))
                            {
                                properties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                                componentProperties.Add(key, properties);
                            }
                            properties.Add(property);
                        }
                    }
                }
            }

            // With nothing requested, the copy is returned as is and NormalizeTagTokens does not
            // run, so any duplicate tag tokens stay in place.
            if (componentProperties.Count == 0 && objectProperties.Count == 0)
                return row;

            for (int i = 0; i < row.Tokens.Count; i++)
            {
                AssetRowTokenData token = row.Tokens[i];
                // Only component tokens are refreshed here; null tokens and other kinds are
                // skipped.
                if (token == null || token.Kind != AssetRowTokenKind.Component)
                    continue;

                string tokenName = token.Name ?? string.Empty;
                string key = NormalizeComponentKey(tokenName);
                if (!componentProperties.TryGetValue(key, out var properties))
                    continue;

                // Values are gathered into the token's property dictionary and written back once
                // through SetProperties, only when at least one entry changed.
                Dictionary<string, string> values = token.GetPropertiesDictionary();
                bool changed = false;
                foreach (string property in properties)
                {
                    // An exception for one property skips that property only; the loop goes on
                    // with the rest.
                    try
                    {
                        // The member path is the token name without its extension, then the
                        // StringTable.HP() separator, then the property.
                        string memberPath = AssetPathManager.StripExtension(tokenName) + StringTable.HP() + property;
                        object value = ObjectPathAccessor.ResolveMemberPath(gameObject, memberPath);
                        // A null result is stored as StringTable.Cg() only when the member path
                        // exists; when it does not, any existing value for that property is kept.
                        if (value == null)
                        {
                            if (ObjectPathAccessor.HasMemberPath(gameObject, memberPath))
                            {
                                values[property] = StringTable.Cg();
                                changed = true;
                            }
                            continue;
                        }

                        // Non-null values are formatted with the registry and the argument 2, then
                        // compared ordinally, so a change in letter case alone still counts as a
                        // change.
                        string text = RowValueFormatter.FormatValue(value, registry, 2);
                        if (!values.TryGetValue(property, out var existing) || !string.Equals(existing, text, StringComparison.Ordinal))
                        {
                            values[property] = text;
                            changed = true;
                        }
                    }
                    catch
                    {
                    }
                }

                if (changed)
                    token.SetProperties(values);
            }

            if (objectProperties.Count > 0)
            {
                // Object-level values go to the first component token named StringTable.LS(); when
                // there is none, a new case-insensitive dictionary is filled instead.
                AssetRowTokenData objectToken = row.Tokens.FirstOrDefault(IsObjectToken);
                Dictionary<string, string> objectValues = objectToken != null
                    ? objectToken.GetPropertiesDictionary()
                    : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                bool objectChanged = false;

                foreach (string property in objectProperties)
                {
                    // The tag request is not read here; NormalizeTagTokens handles it as a
                    // separate tag token.
                    if (string.Equals(property, StringTable.BW(), StringComparison.OrdinalIgnoreCase))
                        continue;

                    try
                    {
                        // Object members are resolved with StringTable.Pm() in front of the
                        // property name. Unlike the component branch, a null value is always
                        // stored as StringTable.Cg(), with no check that the member exists.
                        object value = ObjectPathAccessor.ResolveMemberPath(gameObject, StringTable.Pm() + property);
                        string text = value == null ? StringTable.Cg() : RowValueFormatter.FormatValue(value, registry, 2);
                        if (!objectValues.TryGetValue(property, out var existing) || !string.Equals(existing, text, StringComparison.Ordinal))
                        {
                            objectValues[property] = text;
                            objectChanged = true;
                        }
                    }
                    catch
                    {
                    }
                }

                // A new object token is appended only if some value was collected; an existing one
                // is rewritten only if a value changed.
                if (objectValues.Count > 0)
                {
                    if (objectToken == null)
                        row.Tokens.Add(AssetRowTokenData.CreateComponent(StringTable.LS(), objectValues));
                    else if (objectChanged)
                        objectToken.SetProperties(objectValues);
                }
            }

            // Tag handling runs after the object token is added or updated, so it also sees an
            // object token created just above.
            NormalizeTagTokens(row, gameObject, objectProperties.Contains(StringTable.BW()));
            return row;
        }

        /// <summary>
        /// Leaves at most one tag token in the row, set to gameObject.tag, and moves any tag entry
        /// out of the object token's properties. Returns at once if the row, its token list or
        /// gameObject is null.
        /// </summary>
        private static void NormalizeTagTokens(AssetRowData row, GameObject gameObject, bool tagRequested)
        {
            if (row?.Tokens == null || gameObject == null)
                return;

            int firstTag = -1;
            var duplicates = new List<int>();
            // Records the index of the first tag token and the index of every later one.
            for (int i = 0; i < row.Tokens.Count; i++)
            {
                AssetRowTokenData token = row.Tokens[i];
                if (token != null && token.Kind == AssetRowTokenKind.Tag)
                {
                    if (firstTag < 0)
                        firstTag = i;
                    else
                        duplicates.Add(i);
                }
            }

            // Duplicates are removed from the highest index down so the remaining indices stay
            // valid: tags at 1, 3 and 5 keep 1 and remove 5, then 3.
            for (int i = duplicates.Count - 1; i >= 0; i--)
                row.Tokens.RemoveAt(duplicates[i]);

            int objectIndex = row.Tokens.FindIndex(IsObjectToken);
            bool removedTagProperty = false;
            if (objectIndex >= 0)
            {
                AssetRowTokenData objectToken = row.Tokens[objectIndex];
                Dictionary<string, string> values = objectToken.GetPropertiesDictionary();
                // A tag stored as an object property under StringTable.BW() is taken out; the tag
                // token represents it instead.
                removedTagProperty = values.Remove(StringTable.BW());
                if (removedTagProperty)
                {
                    if (values.Count == 0)
                    {
                        // An object token left with no properties is dropped, and firstTag moves
                        // down one if it came after it: an object token at 0 and a tag at 2 leave
                        // the tag at 1.
                        row.Tokens.RemoveAt(objectIndex);
                        if (objectIndex < firstTag)
                            firstTag--;
                    }
                    else
                    {
                        objectToken.SetProperties(values);
                    }
                }
            }

            // A tag token is written only when one was requested, one already existed, or a tag
            // value was just taken from the object token.
            if (!(tagRequested || firstTag >= 0 || removedTagProperty))
                return;

            // An existing tag token is replaced in place with one holding the current tag;
            // otherwise a new one is inserted at the front of the list.
            if (firstTag >= 0 && firstTag < row.Tokens.Count)
            {
                row.Tokens[firstTag] = AssetRowTokenData.CreateTag(gameObject.tag);
                return;
            }

            row.Tokens.Insert(0, AssetRowTokenData.CreateTag(gameObject.tag));
        }

        /// <summary>
        /// True for a non-null component token whose name equals StringTable.LS(), ignoring case;
        /// this is the token that holds object-level properties.
        /// </summary>
        private static bool IsObjectToken(AssetRowTokenData token)
        {
            return token != null
                && token.Kind == AssetRowTokenKind.Component
                && string.Equals(token.Name, StringTable.LS(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reduces a component name to a lookup key. Null or whitespace gives an empty key.
        /// Otherwise the extension is stripped and then added back, so a name given with or without
        /// it goes through the same steps. If adding the extension yields only whitespace, the
        /// stripped name is used.
        /// </summary>
        private static string NormalizeComponentKey(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return string.Empty;

            string stripped = AssetPathManager.StripExtension(name).Trim();
            string withExtension = AssetPathManager.AddExtension(stripped).Trim();
            if (!string.IsNullOrWhiteSpace(withExtension))
                return withExtension;
            return stripped;
        }

        /// <summary>
        /// Returns path unchanged unless three conditions hold. It must start with
        /// StringTable.PN(), ignoring case. The rest must not contain StringTable.Pn(). The first
        /// dot-separated segment of the rest must match one of the nine names below. When all hold,
        /// StringTable.PN() is replaced by StringTable.PS(). Null or whitespace input is returned
        /// as given.
        /// </summary>
        internal static string StripPrefix(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return path;

            if (path.StartsWith(StringTable.PN(), StringComparison.OrdinalIgnoreCase))
            {
                string rest = path.Substring(StringTable.PN().Length);
                if (rest.IndexOf(StringTable.Pn(), StringComparison.OrdinalIgnoreCase) < 0)
                {
                    // Empty segments are dropped, so a rest that starts with dots still yields its
                    // first real segment.
                    string[] parts = rest.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length != 0)
                    {
                        string prefix = parts[0];
                        var known = new[]
                        {
                            StringTable.PO(), StringTable.Po(), StringTable.gw(),
                            StringTable.PP(), StringTable.Pp(), StringTable.PQ(),
                            StringTable.Pq(), StringTable.PR(), StringTable.Pr()
                        };
                        if (known.Any(name => string.Equals(name, prefix, StringComparison.OrdinalIgnoreCase)))
                            return StringTable.PS() + rest;
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// One requested item; Name is set only for component-property items, and tag and layer
        /// items leave it null.
        /// </summary>
        internal struct TargetItem
        {
            internal TargetItemKind Kind;
            internal string Name;

            internal static TargetItem ForTag()
            {
                return new TargetItem { Kind = TargetItemKind.Tag };
            }

            internal static TargetItem ForLayer()
            {
                return new TargetItem { Kind = TargetItemKind.Layer };
            }

            internal static TargetItem ForComponent(string name)
            {
                return new TargetItem { Kind = TargetItemKind.ComponentProperty, Name = name };
            }
        }

        /// <summary>
        /// A labelled list of items; a group parsed from a line without entries has a label and an
        /// empty item list.
        /// </summary>
        internal sealed class TargetGroup
        {
            internal string Label;
            internal List<TargetItem> Items = new List<TargetItem>();
        }

        internal sealed class TargetSet
        {
            /// <summary>
            /// True when any group exists, including groups that have no items.
            /// </summary>
            internal bool HasTargets()
            {
                return Targets.Count > 0;
            }

            internal List<TargetGroup> Targets = new List<TargetGroup>();
        }

        internal static class TargetParser
        {
            /// <summary>
            /// Each of these helpers accepts either of two names, ignoring case: tag requests match
            /// StringTable.BW() or StringTable.aCt(), and layer requests match StringTable.Bw() or
            /// StringTable.aCU().
            /// </summary>
            private static bool IsTagName(string name)
            {
                return string.Equals(name, StringTable.BW(), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(name, StringTable.aCt(), StringComparison.OrdinalIgnoreCase);
            }

            private static bool IsLayerName(string name)
            {
                return string.Equals(name, StringTable.Bw(), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(name, StringTable.aCU(), StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Turns text into one TargetGroup per kept line, in order. Null or whitespace input
            /// gives an empty set.
            /// </summary>
            internal static TargetSet ParseTargets(string text)
            {
                if (string.IsNullOrWhiteSpace(text))
                    return new TargetSet();

                // Two substitutions with StringTable.bZ() are made before splitting on '\n'; each
                // line is then trimmed and blank ones are dropped.
                string[] lines = text
                    .Replace(StringTable.DG(), StringTable.bZ())
                    .Replace(StringTable.XL(), StringTable.bZ())
                    .Split('\n')
                    .Select(l => l.Trim())
                    .Where(l => !string.IsNullOrEmpty(l))
                    .ToArray();

                var set = new TargetSet();
                foreach (string line in lines)
                {
                    // Lines starting with StringTable.pt() or StringTable.MX() are skipped; these
                    // StartsWith calls use culture-sensitive comparison, not ordinal.
                    if (line.StartsWith(StringTable.pt()) || line.StartsWith(StringTable.MX()))
                        continue;

                    int colon = line.IndexOf(':');
                    // A line with nothing after its colon becomes a label-only group: "Door:"
                    // gives label "Door". A line with no colon, or one starting with a colon,
                    // keeps the whole line as its label.
                    if (colon <= 0 || colon >= line.Length - 1)
                    {
                        string label = colon > 0 ? line.Substring(0, colon).Trim() : line;
                        set.Targets.Add(new TargetGroup { Label = label });
                        continue;
                    }

                    string groupLabel = line.Substring(0, colon).Trim();
                    List<string> entries = line.Substring(colon + 1).Trim()
                        .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(e => e.Trim())
                        .ToList();

                    var group = new TargetGroup { Label = groupLabel };
                    foreach (string entry in entries)
                    {
                        // Trailing dots are trimmed, so "Renderer." becomes "Renderer"; entries
                        // left empty are skipped.
                        string name = entry.Trim().TrimEnd('.');
                        if (string.IsNullOrEmpty(name))
                            continue;

                        // Names without the StringTable.HP() separator are wrapped in
                        // StringTable.aCu() and StringTable.Ci() before becoming component items;
                        // names that contain it are kept as written.
                        if (IsTagName(name))
                            group.Items.Add(TargetItem.ForTag());
                        else if (IsLayerName(name))
                            group.Items.Add(TargetItem.ForLayer());
                        else if (!name.Contains(StringTable.HP()))
                            group.Items.Add(TargetItem.ForComponent(StringTable.aCu() + name + StringTable.Ci()));
                        else
                            group.Items.Add(TargetItem.ForComponent(name));
                    }
                    set.Targets.Add(group);
                }

                return set;
            }
        }

        /// <summary>
        /// The enum is serializable and each kind has an explicit number, so stored values map to
        /// the same kind.
        /// </summary>
        [Serializable]
        internal enum TargetItemKind
        {
            ComponentProperty = 0,
            Tag = 1,
            Layer = 2,
        }
    }
}
