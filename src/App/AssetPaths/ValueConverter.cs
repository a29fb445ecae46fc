using System;
using System.Globalization;
using App.Config;
using ElvoLia.ParticleSystems;
using ElvoLia.Tickets;
using UnityEditor;
using UnityEngine;
using Logger = TicketProcessing.Logger;
using Object = UnityEngine.Object;

namespace App.AssetPaths
{
    /// <summary>
    /// Turns the text of a customization value into the member's type: numbers, flags, enums and
    /// Unity values by their text form, object references by registry id or asset path. The
    /// vector and colour notations are the particle parser's ("(x, y, z)", "rgb(...)", "#RRGGBB").
    /// </summary>
    internal static class ValueConverter
    {
        internal static bool TryParseFloat(string text, out float value)
        {
            value = 0f;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            return float.TryParse(text.Trim().TrimEnd(';', 'f', 'F'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        internal static bool TryParseVector2(string text, out Vector2 value) => ParticleLLMParser.TryParseVector2(text ?? string.Empty, out value);

        internal static bool TryParseVector3(string text, out Vector3 value) => ParticleLLMParser.TryParseVector3(text ?? string.Empty, out value);

        internal static bool TryParseColor(string text, out Color value) => ParticleLLMParser.TryParseColor(text ?? string.Empty, out value);

        /// <summary>
        /// Four numbers are x, y, z, w; three are Euler angles in degrees.
        /// </summary>
        internal static bool TryParseQuaternion(string text, out Quaternion value)
        {
            value = Quaternion.identity;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            string[] parts = text.Trim().TrimStart('(').TrimEnd(')', ';').Split(',');
            float[] numbers = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
                    return false;
            }

            if (numbers.Length == 4)
            {
                value = new Quaternion(numbers[0], numbers[1], numbers[2], numbers[3]);
                return true;
            }

            if (numbers.Length == 3)
            {
                value = Quaternion.Euler(numbers[0], numbers[1], numbers[2]);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The value for a member of the given type, or null when the text cannot be read as one;
        /// the names only label the log line of a failure.
        /// </summary>
        internal static object ConvertValue(NimbleRegistry registry, Type type, string value, string name, string memberName, string context)
        {
            if (type == null || value == null)
                return null;

            if (MemberAccessor.TryParsePrimitive(type, value, out object parsed) || MemberAccessor.TryParseUnityValue(type, value, out parsed))
                return parsed;

            if (typeof(Object).IsAssignableFrom(type))
                return ResolveObject(registry, type, value.Trim());

            Logger.LogDetail("Cannot convert '" + value + "' to " + type.Name + " for " + name + (string.IsNullOrEmpty(memberName) ? string.Empty : "." + memberName) + context);
            return null;
        }

        /// <summary>
        /// A particle system stands for the object's own system when the path names it.
        /// </summary>
        internal static object GetParticleSystem(string memberName, GameObject gameObject, object owner)
        {
            if (gameObject == null || !string.Equals(memberName, "particleSystem", StringComparison.OrdinalIgnoreCase))
                return null;
            return gameObject.GetComponent<ParticleSystem>();
        }

        private static object ResolveObject(NimbleRegistry registry, Type type, string value)
        {
            if (string.IsNullOrEmpty(value) || string.Equals(value, Defaults.NULL_KEY, StringComparison.OrdinalIgnoreCase))
                return null;

            GameObject gameObject = registry?.FindGameObject(value);
            if (gameObject != null)
            {
                if (type.IsInstanceOfType(gameObject))
                    return gameObject;
                if (typeof(Component).IsAssignableFrom(type))
                    return gameObject.GetComponent(type);
            }

            string assetPath = registry?.GetFileById(value)?.FullFilePath;
            Object asset = AssetDatabase.LoadAssetAtPath<Object>(string.IsNullOrEmpty(assetPath) ? value : AssetPathManager.ToAssetPath(assetPath));
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
