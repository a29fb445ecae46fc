/*
 * Holds an object's settings as wrapped values (kind, tag, layer, focus flag, object type and
 * static flag) and merges another instance into them field by field. The parameterless
 * constructor, the copy constructor and NormalizeInbound each spell out the same defaults: 0 for
 * kind, empty tag and layer, false flags and 6 for object type. A default must therefore be
 * changed in all of those places together. Merge normalizes both sides and hands each pair to
 * ChangeComparer under labels built from the owning object's path.
 */
using App.Config;
using ElvoLia.Tickets;

using Newtonsoft.Json;
using System;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    [Serializable]
    internal class ObjectSettingsKnowledge
    {

        /// <summary>
        /// Each setting is a wrapped value object rather than a plain field, and each is non-null
        /// once NormalizeInbound has run.
        /// </summary>
        [JsonProperty("Kind_OSK")]
        [SerializeField] internal IntValue Kind;

        [JsonProperty("Tag_OSK")]
        [SerializeField] internal StringC Tag;

        [JsonProperty("Layer_OSK")]
        [SerializeField] internal StringC Layer;

        [JsonProperty("IsFocused_OSK")]
        [SerializeField] internal BoolC IsFocused;

        /// <summary>
        /// Defaults to 6 rather than 0 in every place that creates a default.
        /// </summary>
        [JsonProperty("ObjectType_OSK")]
        [SerializeField] internal IntValue ObjectType;

        [JsonProperty("IsStatic_OSK")]
        [SerializeField] internal BoolC IsStatic;

        internal ObjectSettingsKnowledge()
        {
            Kind = new IntValue(false, 0);
            Tag = new StringC(false, string.Empty);
            Layer = new StringC(false, string.Empty);
            IsFocused = new BoolC(false, false);
            ObjectType = new IntValue(false, 6);
            IsStatic = new BoolC(false, false);
        }

        /// <summary>
        /// A null source yields the defaults. Otherwise each wrapper is rebuilt through its copy
        /// constructor, so the copy holds none of the source's wrapper objects.
        /// </summary>
        internal ObjectSettingsKnowledge(ObjectSettingsKnowledge other)
        {
            if (other == null)
            {
                Kind = new IntValue(false, 0);
                Tag = new StringC(false, string.Empty);
                Layer = new StringC(false, string.Empty);
                IsFocused = new BoolC(false, false);
                ObjectType = new IntValue(false, 6);
                IsStatic = new BoolC(false, false);
                return;
            }

            Kind = other.Kind == null ? new IntValue(false, 0) : new IntValue(other.Kind);
            Tag = other.Tag == null ? new StringC(false, string.Empty) : new StringC(other.Tag);
            Layer = other.Layer == null ? new StringC(false, string.Empty) : new StringC(other.Layer);
            IsFocused = other.IsFocused == null ? new BoolC(false, false) : new BoolC(other.IsFocused);
            ObjectType = other.ObjectType == null ? new IntValue(false, 6) : new IntValue(other.ObjectType);
            IsStatic = other.IsStatic == null ? new BoolC(false, false) : new BoolC(other.IsStatic);
            NormalizeInbound();
        }

        /// <summary>
        /// Newtonsoft passes null for any missing "_OSK" property, and NormalizeInbound then
        /// replaces it with its default.
        /// </summary>
        [JsonConstructor]
        internal ObjectSettingsKnowledge(
            [JsonProperty("Kind_OSK")] IntValue kind,
            [JsonProperty("Tag_OSK")] StringC tag,
            [JsonProperty("Layer_OSK")] StringC layer,
            [JsonProperty("IsFocused_OSK")] BoolC isFocused,
            [JsonProperty("ObjectType_OSK")] IntValue objectType,
            [JsonProperty("IsStatic_OSK")] BoolC isStatic)
        {
            Kind = kind;
            Tag = tag;
            Layer = layer;
            IsFocused = isFocused;
            ObjectType = objectType;
            IsStatic = isStatic;
            NormalizeInbound();
        }

        /// <summary>
        /// Fills only null wrappers and leaves existing ones and their values untouched, so calling
        /// it again changes nothing.
        /// </summary>
        internal void NormalizeInbound()
        {
            if (Kind == null)
            {
                Kind = new IntValue(false, 0);
            }
            if (Tag == null)
            {
                Tag = new StringC(false, string.Empty);
            }
            if (Layer == null)
            {
                Layer = new StringC(false, string.Empty);
            }
            if (IsFocused == null)
            {
                IsFocused = new BoolC(false, false);
            }
            if (ObjectType == null)
            {
                ObjectType = new IntValue(false, 6);
            }
            if (IsStatic == null)
            {
                IsStatic = new BoolC(false, false);
            }
        }

        internal string PrintDataReadable()
        {
            return ObjectSettingsKnowledgePrinter.PrintDataReadable(this);
        }

        internal string PrintDataJSON()
        {
            return ObjectSettingsKnowledgePrinter.PrintDataJSON(this);
        }

        /// <summary>
        /// Compares each of the six settings against other into the shared report, and a null other
        /// returns the report unchanged. With objectPath "Object abc", the tag label becomes
        /// "Object abc Settings.Tag".
        /// </summary>
        internal ChangeReport Merge(ObjectSettingsKnowledge other, string objectPath, ChangeReport report = null)
        {
            NormalizeInbound();
            if (report == null)
            {
                report = new ChangeReport();
            }
            report.EnsureMessages();

            if (other == null)
            {
                return report;
            }
            other.NormalizeInbound();

            string settingsPath = objectPath + " Settings";
            // Each setting is compared independently, so a difference in one does not stop the
            // comparisons that follow.
            ChangeComparer.CompareInt(Kind, other.Kind, settingsPath + ".Kind", report);
            ChangeComparer.CompareString(Tag, other.Tag, settingsPath + ".Tag", report);
            ChangeComparer.CompareString(Layer, other.Layer, settingsPath + ".Layer", report);
            ChangeComparer.CompareBool(IsFocused, other.IsFocused, settingsPath + ".IsFocused", report);
            ChangeComparer.CompareInt(ObjectType, other.ObjectType, settingsPath + ".ObjectType", report);
            ChangeComparer.CompareBool(IsStatic, other.IsStatic, settingsPath + ".IsStatic", report);

            return report;
        }
    }
}
