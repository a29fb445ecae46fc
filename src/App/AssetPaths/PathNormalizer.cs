using System;
using System.Reflection;
using System.Text.RegularExpressions;
using App.Config;
using ElvoLia.Interactors;
using UnityEngine;

namespace App.AssetPaths
{
    /// <summary>
    /// Member paths of customizations ("Light.intensity", "Body.MeshRenderer.enabled"): their
    /// normal form, and how each segment is reached on an object.
    /// </summary>
    internal static class PathNormalizer
    {
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase;

        /// <summary>
        /// Spaces are dropped, runs of dots become one, and dots at the ends go.
        /// </summary>
        internal static string Normalize(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return string.Empty;

            string normalized = Regex.Replace(path.Trim(), @"\s+", string.Empty);
            normalized = Regex.Replace(normalized, @"\.{2,}", ".");
            return normalized.Trim('.');
        }

        /// <summary>
        /// The normal form of the path as seen from the context: a leading segment naming the
        /// context's own component type is dropped, since the path already starts there.
        /// </summary>
        internal static string ResolveTokens(object context, string path)
        {
            string normalized = Normalize(path);
            if (context is Component component && !(context is Transform))
            {
                string prefix = component.GetType().Name + ".";
                if (normalized.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    normalized = normalized.Substring(prefix.Length);
            }
            return normalized;
        }

        /// <summary>
        /// How the segment is reached: a public property, a public field, or on a game object a
        /// component or child of that name.
        /// </summary>
        internal static AccessType GetAccessType(object owner, string segment)
        {
            if (owner == null || string.IsNullOrEmpty(segment))
                return AccessType.NotFound;

            Type type = owner.GetType();
            if (type.GetProperty(segment, MemberFlags) != null)
                return AccessType.Property;
            if (type.GetField(segment, MemberFlags) != null)
                return AccessType.Field;
            if (owner is GameObject gameObject && TryResolveSpecialComponent(gameObject, segment, out _, false))
                return AccessType.SpecialComponent;
            return AccessType.NotFound;
        }

        /// <summary>
        /// The component of the object whose type has the name, else the direct child of that
        /// name. Every caller passes add as false, so nothing is added.
        /// </summary>
        internal static bool TryResolveSpecialComponent(GameObject gameObject, string name, out object result, bool add)
        {
            result = null;
            if (gameObject == null || string.IsNullOrWhiteSpace(name))
                return false;

            foreach (Component component in gameObject.GetComponents<Component>())
            {
                if (component != null && string.Equals(component.GetType().Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    result = component;
                    return true;
                }
            }

            Transform child = gameObject.transform.Find(name);
            if (child != null)
            {
                result = child.gameObject;
                return true;
            }

            return false;
        }
    }
}
