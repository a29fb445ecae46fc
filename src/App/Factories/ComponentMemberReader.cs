/*
 * Lists the readable instance members of a Unity component by reflection, as display names with
 * the first letter upper-cased. ReadMemberNames walks the properties and then the fields of the
 * component's runtime type. Each member passes through IsReadableProperty or IsReadableField,
 * which share IsInspectableDeclaringType, and is then formatted with FormatMemberName. Names
 * already seen, ignoring case, are dropped and the result is sorted. It holds no state, and a null
 * component or a blank type name gives an empty list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace App.Factories
{
    internal static class ComponentMemberReader
    {
        internal static List<string> ReadMemberNames(Component component, string typeName)
        {
            List<string> memberNames = new List<string>();
            if (component == null)
            {
                return memberNames;
            }
            if (string.IsNullOrWhiteSpace(typeName))
            {
                return memberNames;
            }
            // Case-insensitive, so a property and a field whose names differ only in case yield
            // one entry. Properties are read first, so the property's spelling is the one kept.
            HashSet<string> seenNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Type componentType = component.GetType();
            PropertyInfo[] properties = componentType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (PropertyInfo property in properties)
            {
                if (!IsReadableProperty(property))
                {
                    continue;
                }
                string displayName = FormatMemberName(typeName, property.Name);
                if (!string.IsNullOrEmpty(displayName) && seenNames.Add(displayName))
                {
                    memberNames.Add(displayName);
                }
            }
            FieldInfo[] fields = componentType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (FieldInfo field in fields)
            {
                if (!IsReadableField(field))
                {
                    continue;
                }
                string displayName = FormatMemberName(typeName, field.Name);
                if (!string.IsNullOrEmpty(displayName) && seenNames.Add(displayName))
                {
                    memberNames.Add(displayName);
                }
            }
            // Sorting ignoring case makes the output order independent of the order reflection
            // returns members in.
            memberNames.Sort(StringComparer.OrdinalIgnoreCase);
            return memberNames;
        }

        private static bool IsReadableProperty(PropertyInfo property)
        {
            if (property == null)
            {
                return false;
            }
            if (!property.CanRead)
            {
                return false;
            }
            // Passing false returns only a public getter, so properties whose getter is non-public
            // are dropped even though the binding flags also ask for non-public members.
            if (property.GetGetMethod(false) == null)
            {
                return false;
            }
            // Indexers have index parameters and are skipped.
            if (property.GetIndexParameters().Length != 0)
            {
                return false;
            }
            if (!IsInspectableDeclaringType(property.DeclaringType))
            {
                return false;
            }
            if (Attribute.IsDefined(property, typeof(ObsoleteAttribute), true))
            {
                return false;
            }
            return true;
        }

        private static bool IsReadableField(FieldInfo field)
        {
            if (field == null)
            {
                return false;
            }
            if (!IsInspectableDeclaringType(field.DeclaringType))
            {
                return false;
            }
            if (Attribute.IsDefined(field, typeof(ObsoleteAttribute), true))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only members declared directly on UnityEngine.Object or Component are excluded, such as
        /// name and transform. Members declared on Behaviour or MonoBehaviour, such as enabled,
        /// still pass.
        /// </summary>
        private static bool IsInspectableDeclaringType(Type declaringType)
        {
            if (declaringType == null)
            {
                return false;
            }
            if (declaringType == typeof(UnityEngine.Object))
            {
                return false;
            }
            if (declaringType == typeof(Component))
            {
                return false;
            }
            return true;
        }

        private static string FormatMemberName(string typeName, string memberName)
        {
            if (string.IsNullOrWhiteSpace(memberName))
            {
                return string.Empty;
            }
            if (memberName.Length == 1)
            {
                return memberName.ToUpperInvariant();
            }
            // Upper-cases only the first character and leaves the rest as is: speed becomes Speed
            // and localScale becomes LocalScale.
            return char.ToUpperInvariant(memberName[0]).ToString() + memberName.Substring(1);
        }
    }
}
