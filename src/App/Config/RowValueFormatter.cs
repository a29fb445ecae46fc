using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace App.Config
{
    /// <summary>
    /// A member value as the text of a knowledge row: numbers with the requested decimals,
    /// vectors and colours as "(a, b, ...)", objects by their registry id, else their asset path,
    /// else their name, and lists as "[a, b]".
    /// </summary>
    internal static class RowValueFormatter
    {
        internal static string FormatValue(object value, NimbleRegistry registry, int floatDecimals)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string text:
                    return text;
                case bool flag:
                    return flag ? "true" : "false";
                case float number:
                    return ContextGroupRenderingSettings.FormatFloat(number, floatDecimals);
                case double number:
                    return ContextGroupRenderingSettings.FormatFloat((float)number, floatDecimals);
                case Vector2 v:
                    return Tuple(floatDecimals, v.x, v.y);
                case Vector3 v:
                    return Tuple(floatDecimals, v.x, v.y, v.z);
                case Vector4 v:
                    return Tuple(floatDecimals, v.x, v.y, v.z, v.w);
                case Quaternion q:
                    Vector3 euler = q.eulerAngles;
                    return Tuple(floatDecimals, euler.x, euler.y, euler.z);
                case Color c:
                    return Tuple(floatDecimals, c.r, c.g, c.b, c.a);
                case Enum e:
                    return e.ToString();
                case Object unityObject:
                    return FormatObject(unityObject, registry);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                case IEnumerable items:
                    List<string> parts = new List<string>();
                    foreach (object item in items)
                        parts.Add(FormatValue(item, registry, floatDecimals));
                    return "[" + string.Join(", ", parts) + "]";
                default:
                    return value.ToString();
            }
        }

        private static string Tuple(int floatDecimals, params float[] values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
                parts[i] = ContextGroupRenderingSettings.FormatFloat(values[i], floatDecimals);
            return "(" + string.Join(", ", parts) + ")";
        }

        private static string FormatObject(Object unityObject, NimbleRegistry registry)
        {
            if (unityObject == null)
                return "null";

            GameObject gameObject = unityObject as GameObject ?? (unityObject as Component)?.gameObject;
            string id = gameObject != null ? registry?.GetGameObjectId(gameObject) : null;
            if (!string.IsNullOrEmpty(id))
                return id;

            string assetPath = AssetDatabase.GetAssetPath(unityObject);
            return string.IsNullOrEmpty(assetPath) ? unityObject.name : assetPath;
        }
    }
}
