/*
 * Normalizes the names and values used when assigning component properties. ComponentHelper
 * reduces type names to a bare script name, recognizes flag-style property names and adds a
 * default bodyType to Rigidbody2D assignments. ConstraintParser rewrites property name/value pairs
 * by reference, in place. It acts only when the output text mentions UnityEngine. It picks a
 * branch from the value's shape: a dotted expression, a fixed marker value, or an enum resolved
 * from the component type or the marker. For enums, it maps the listed parts onto
 * RigidbodyConstraints or RigidbodyConstraints2D names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Localization;
using ElvoLia.NimbleModifications;
using UnityEngine;

namespace App.AssetPaths;

internal static class ComponentHelper
{
    /// <summary>
    /// The steps run in a fixed order, and each later step assumes the earlier ones have run.
    /// Trace: "System.Collections.Generic.List`1[]" loses "[]", then everything from the backtick,
    /// and then everything up to the last dot, giving "List".
    /// </summary>
    internal static string GetScriptBaseName(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return string.Empty;

        var simpleName = value.Trim();
        // This drops the two-character array suffix, so "Foo[]" becomes "Foo".
        if (simpleName.EndsWith("[]", StringComparison.OrdinalIgnoreCase))
            simpleName = simpleName.Substring(0, simpleName.Length - 2);

        var genericIndex = simpleName.IndexOf("`", StringComparison.Ordinal);
        if (genericIndex >= 0)
            simpleName = simpleName.Substring(0, genericIndex);

        // The later of the forward and back slashes wins; a name ending in a slash, such as
        // "Foo/", is kept as it is, because nothing follows the cut point.
        var slashIndex = Math.Max(simpleName.LastIndexOf('/'), simpleName.LastIndexOf('\\'));
        if (slashIndex >= 0 && slashIndex + 1 < simpleName.Length)
            simpleName = simpleName.Substring(slashIndex + 1);

        var dotIndex = simpleName.LastIndexOf('.');
        if (dotIndex >= 0 && dotIndex + 1 < simpleName.Length)
            simpleName = simpleName.Substring(dotIndex + 1);

        return simpleName.Trim();
    }

    /// <summary>
    /// Matches the rotation-freeze and constraints property names, plus the string from
    /// StringTable.Oy(), ignoring case and surrounding spaces.
    /// </summary>
    internal static bool IsBooleanFlagValue(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return false;

        var normalized = value.Trim();
        return normalized.Equals("constraints", StringComparison.OrdinalIgnoreCase)
               || normalized.Equals("freezeRotation", StringComparison.OrdinalIgnoreCase)
               || normalized.Equals("freezeRotationX", StringComparison.OrdinalIgnoreCase)
               || normalized.Equals("freezeRotationY", StringComparison.OrdinalIgnoreCase)
               || normalized.Equals("freezeRotationZ", StringComparison.OrdinalIgnoreCase)
               || normalized.Equals(StringTable.Oy(), StringComparison.OrdinalIgnoreCase);
    }

    internal static void EnsureDefaultProperty(ComponentAssignment assignment)
    {
        if (assignment == null)
            return;

        // Only Rigidbody2D assignments get a default. When no bodyType name is present, the name
        // and the value "Dynamic" are appended in the same step, so both lists grow by one
        // together.
        if (assignment.Name.Equals("Rigidbody2D", StringComparison.OrdinalIgnoreCase))
        {
            var hasBodyType = assignment.PropertyNames.Any(name => name.Equals("bodyType", StringComparison.OrdinalIgnoreCase));
            if (hasBodyType is false)
            {
                assignment.PropertyNames.Add("bodyType");
                assignment.PropertyValues.Add("Dynamic");
            }
        }
    }
}

internal static class ConstraintParser
{
    /// <summary>
    /// Returns the input unchanged unless the output text mentions UnityEngine. Trace:
    /// "UnityEngine.Foo.Bar" loses its "UnityEngine." prefix, becomes "Foo.Bar", and then "fooBar"
    /// (first part lowercased, later parts capitalized).
    /// </summary>
    internal static string ToCamelCase(string componentName, string output)
    {
        if (string.IsNullOrWhiteSpace(componentName))
            return componentName;

        if (!(output?.IndexOf("UnityEngine", StringComparison.OrdinalIgnoreCase) >= 0))
            return componentName;

        var name = componentName.Trim();
        name = Regex.Replace(name, @"(?i)unityengine\s*[\.\/]\s*","" );
        var simpleName = Regex.Replace(name, @"[^A-Za-z0-9_]", "").ToLowerInvariant();

        // This check runs before the rigidbody check, so a name containing both words maps to
        // "Transform"; any name containing "rigidbody", including "Rigidbody2D", maps to
        // "Physics".
        if (simpleName.Contains("transform"))
            return "Transform";

        if (simpleName.Contains("rigidbody"))
            return "Physics";

        // Only use non-empty name parts to avoid index out-of-range
        var components = Regex.Split(name, @"[\.\/]").Where(n => n.Length > 0).ToArray();
        if (components.Length == 0)
            return name;

        // Capitalizes the first letter of every following name part.
        var startName = components[0].ToLowerInvariant();
        var restOfName = components.Skip(1).Select(n => char.ToUpperInvariant(n[0]).ToString() + n.Substring(1));
        var finalName = startName + string.Concat(restOfName);

        return finalName;
    }

    /// <summary>
    /// At most one rewrite branch runs, tried in this order: a dotted "Type.Member" value, then a
    /// value equal to StringTable.oc(), then a resolvable enum. If none applies, only the trimmed
    /// name is written back. The 2D branch is chosen by whether the output text contains
    /// "Rigidbody2D".
    /// </summary>
    internal static void ApplyConstraintConversion(ref string propertyName, ref string propertyValue, Type componentType, string output)
    {
        if (string.IsNullOrWhiteSpace(propertyName) || string.IsNullOrWhiteSpace(propertyValue) || string.IsNullOrWhiteSpace(output))
            return;

        if (output.IndexOf("UnityEngine", StringComparison.OrdinalIgnoreCase).Equals(-1))
            return;

        var isRigidbody2DAssignment = output.IndexOf("Rigidbody2D", StringComparison.OrdinalIgnoreCase) >= 0;

        var normalizedPropertyName = propertyName.Trim();
        // A value such as "RigidbodyConstraints.FreezeAll" matches here, and its first segment,
        // uppercased, becomes the type hint "RIGIDBODYCONSTRAINTS".
        var genericMatch = Regex.Match(propertyValue, @"^\s*([A-Za-z_][A-Za-z0-9_]*)\s*\.\s*(.+)$", RegexOptions.IgnoreCase);
        if (genericMatch.Success)
        {
            ApplyGenericEnumValueNormalization(genericMatch.Groups[1].Value.ToUpperInvariant(), normalizedPropertyName, isRigidbody2DAssignment, ref propertyValue, ref propertyName);
            return;
        }

        if (propertyValue.Equals(StringTable.oc(), StringComparison.OrdinalIgnoreCase))
        {
            NormalizeExpressionEnumValue(normalizedPropertyName, isRigidbody2DAssignment, ref propertyValue, ref propertyName);
            return;
        }

        // The raw value is compared before being overwritten; on an enum match the value becomes
        // StringTable.od(), and the name is replaced by the enum parts normalized from the
        // original name.
        var enumType = ResolveEnumType(componentType, propertyValue, isRigidbody2DAssignment);
        if (enumType != null && enumType.IsEnum is true)
        {
            propertyValue = StringTable.od();
            propertyName = NormalizeEnumValueList(normalizedPropertyName, enumType);
            return;
        }

        propertyName = normalizedPropertyName;
    }

    private static void ApplyGenericEnumValueNormalization(string typeHint, string propertyName, bool isRigidbody2DAssignment, ref string propertyValueRef, ref string propertyNameRef)
    {
        // Names such as "constraints" or "freezeRotationY" take StringTable.og(); any other name
        // takes StringTable.oG(), with the type hint appended only outside the Rigidbody2D case.
        var isExpressionProperty = Regex.IsMatch(propertyName, @"^constraints$|^freezeRotation(X|Y|Z)?$", RegexOptions.IgnoreCase);

        propertyValueRef = StringTable.od();

        if (isRigidbody2DAssignment)
        {
            propertyNameRef = isExpressionProperty ? StringTable.og() : StringTable.oG();
            return;
        }

        propertyNameRef = isExpressionProperty ? StringTable.og() : StringTable.oG() + typeHint;
    }

    private static void NormalizeExpressionEnumValue(string propertyName, bool isRigidbody2DAssignment, ref string propertyValueRef, ref string propertyNameRef)
    {
        var isExpressionProperty = Regex.IsMatch(propertyName, @"^constraints$|^freezeRotation(X|Y|Z)?$", RegexOptions.IgnoreCase);

        propertyValueRef = StringTable.od();

        if (isRigidbody2DAssignment)
        {
            propertyNameRef = isExpressionProperty ? StringTable.og() : StringTable.oG();
            return;
        }

        propertyNameRef = isExpressionProperty ? StringTable.og() : StringTable.oG();
    }

    /// <summary>
    /// An enum component type takes precedence over everything else; otherwise only the
    /// StringTable.od() value resolves, to RigidbodyConstraints2D when the output mentions
    /// Rigidbody2D, or to RigidbodyConstraints otherwise.
    /// </summary>
    private static Type ResolveEnumType(Type componentType, string rawPropertyValue, bool isRigidbody2DAssignment)
    {
        if (componentType != null && componentType.IsEnum)
            return componentType;

        if (rawPropertyValue.Equals(StringTable.od(), StringComparison.OrdinalIgnoreCase))
        {
            if (isRigidbody2DAssignment is false)
                return typeof(RigidbodyConstraints);

            return typeof(RigidbodyConstraints2D);
        }

        return null;
    }

    private static string NormalizeEnumValueList(string propertyString, Type enumType)
    {
        // Splits on "|" or "," with any spacing, so "FreezeAll , None" yields two parts; empty
        // pieces are dropped.
        var enumParts = Regex.Split(propertyString, @"\s*[|,]\s*", RegexOptions.IgnoreCase)
            .Select(v => v.Trim())
            .Where(v => !string.IsNullOrEmpty(v))
            .ToList();

        if (enumType == typeof(RigidbodyConstraints2D))
        {
            var mappedValues = new List<string>();

            foreach (var part in enumParts)
            {
                // In the 2D case, only substrings are checked, so "FreezeAll" counts as All, and a
                // part containing both words adds both mapped values.
                if (part.IndexOf("None", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    mappedValues.Add(StringTable.oI());
                }

                if (part.IndexOf("All", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    mappedValues.Add(StringTable.oG());
                }
            }

            if (mappedValues.Any() is false)
                return propertyString;

            return string.Join("|", mappedValues.Distinct());
        }

        // Enum.GetNames lists names in value order, which decides which name wins when several
        // share a suffix.
        var enumValues = Enum.GetNames(enumType);
        var normalizedSet = new List<string>();

        var spaceRegex = new Regex(@"\s+", RegexOptions.Compiled);

        foreach (var rawPart in enumParts)
        {
            var normalizedPart = Regex.Replace(rawPart, StringTable.oJ(), StringTable.o());
            var compareInput = spaceRegex.Replace(normalizedPart, StringTable.o()).ToLowerInvariant();

            var exactMatch = enumValues.FirstOrDefault(v => spaceRegex.Replace(v, StringTable.o()).Equals(compareInput, StringComparison.OrdinalIgnoreCase));
            if (exactMatch != null)
            {
                normalizedSet.Add(exactMatch);
                continue;
            }

            // When no name matches exactly, the first name ending with the part is used; for
            // example, a part reduced to "all" picks FreezeAll. Parts matching nothing are
            // dropped, and if every part is dropped, the original string is returned.
            var endMatch = enumValues.FirstOrDefault(v => spaceRegex.Replace(v, StringTable.o()).EndsWith(compareInput, StringComparison.OrdinalIgnoreCase));
            if (endMatch != null)
            {
                normalizedSet.Add(endMatch);
            }
        }

        if (normalizedSet.Any() is false)
            return propertyString;

        return string.Join("|", normalizedSet.Distinct());
    }
}
