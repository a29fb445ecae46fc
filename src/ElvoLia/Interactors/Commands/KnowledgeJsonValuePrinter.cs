using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// JSON forms of the values in object knowledge: vectors and bounds as objects of their
    /// components, override wrappers only when known (enabled).
    /// </summary>
    internal static class KnowledgeJsonValuePrinter
    {
        internal static JObject BuildVector2Json(Vector2 value)
        {
            return new JObject
            {
                ["x"] = value.x,
                ["y"] = value.y
            };
        }

        internal static JObject BuildVector3Json(Vector3 value) => SerializedPropertyJsonUtils.BuildVector3Json(value);

        internal static JObject BuildBoundsJson(Bounds value) => SerializedPropertyJsonUtils.BuildBoundsJson(value);

        internal static void AddKnownValue(JObject json, string key, IntValue value)
        {
            if (value == null || !value.Enabled)
                return;

            json[key] = value.Value;
        }

        internal static void AddKnownValue(JObject json, string key, StringC value)
        {
            if (value == null || !value.Enabled)
                return;

            json[key] = value.Value ?? string.Empty;
        }

        internal static void AddKnownValue(JObject json, string key, BoolC value)
        {
            if (value == null || !value.Enabled)
                return;

            json[key] = value.Value;
        }
    }
}
