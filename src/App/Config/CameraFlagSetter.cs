/*
 * Sets a boolean member on a component attached to a camera, using reflection. When the target is
 * a Camera and the member name equals a table string (ignoring case), the value text is trimmed
 * and parsed as a bool. A component type named by another table string is then looked up across
 * the loaded assemblies, fetched from or added to the camera's game object, and its member of a
 * third table name is set. The two Set…Value helpers pass straight through to the reflection
 * setters.
 */
using System;
using System.Reflection;
using Localization;
using UnityEditor;
using UnityEngine;

namespace App.Config
{
    internal static class CameraFlagSetter
    {
        internal static void SetPropertyValue(PropertyInfo m, object origTarget, object wasImprovedObject)
        {
            m.SetValue(origTarget, wasImprovedObject);
        }

        internal static void SetFieldValue(FieldInfo propertyField, object origTarget, object wasImprovedObject)
        {
            propertyField.SetValue(origTarget, wasImprovedObject);
        }

        /// <summary>
        /// False covers both a request that is not this camera case and one that could not be
        /// applied; true comes only after a member was written.
        /// </summary>
        internal static bool TrySetCameraFlag(object target, string memberName, string value)
        {
            return ApplySpecialCases(target, memberName, value);
        }

        private static bool ApplySpecialCases(object target, string memberName, string value)
        {
            if (!(target is Camera camera) || memberName == null || !memberName.Equals(StringTable.Sr(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (value == null || !bool.TryParse(value.Trim(), out var flag))
            {
                return false;
            }

            Type typeInAssembly = null;

            // The search stops at the first assembly that defines the type by full name, in the
            // order the AppDomain lists them.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                typeInAssembly = assembly.GetType(StringTable.SS());
                if (typeInAssembly != null) break;
            }

            if (typeInAssembly == null)
            {
                return false;
            }

            var component = camera.gameObject.GetComponent(typeInAssembly);
            // The component is added when it is missing, so the game object can gain it even if no
            // matching member is found afterwards.
            if (component == null) component = camera.gameObject.AddComponent(typeInAssembly);
            if (component == null)
            {
                return false;
            }

            // A writable property is preferred over a field of the same name, and both lookups
            // include non-public instance members.
            var propertyInfo = typeInAssembly.GetProperty(StringTable.Ss(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (propertyInfo != null && propertyInfo.CanWrite)
            {
                propertyInfo.SetValue(component, flag);
                return true;
            }

            var fieldInfo = typeInAssembly.GetField(StringTable.Ss(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (fieldInfo != null)
            {
                fieldInfo.SetValue(component, flag);
                return true;
            }

            return false;
        }
    }
}
