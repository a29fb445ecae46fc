/*
 * Holds a task description and script names for a find-code command, serialized by Unity and by
 * Json.NET under the _CFA property names, and normalized whenever built from JSON or copied.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using App.Config;

namespace ElvoLia.Interactors.Commands {

    [Serializable]
    internal class FindCodeArguments {

        [JsonProperty("TaskDescription_CFA")]
        [SerializeField]
        internal string TaskDescription;

        /// <summary>
        /// The JSON name differs from the field name, so stored data depends on the attribute
        /// string, not on the field.
        /// </summary>
        [JsonProperty("SystemMapFileNames_CFA")]
        [SerializeField]
        internal List<string> ParameterScriptNames;

        internal FindCodeArguments() {
            TaskDescription = string.Empty;
            ParameterScriptNames = new List<string>();
        }

        /// <summary>
        /// Copies into a new list, so the copy's list can change without affecting the source's; a
        /// null source gives empty values without normalizing.
        /// </summary>
        internal FindCodeArguments(FindCodeArguments source) {

            if(source == null) {
                TaskDescription = string.Empty;
                ParameterScriptNames = new List<string>();
                return;
            }

            TaskDescription = source.TaskDescription;

            ParameterScriptNames = source.ParameterScriptNames == null ? new List<string>() : new List<string>(source.ParameterScriptNames);
            Normalize();
        }

        /// <summary>
        /// Json.NET builds instances through this constructor, so deserialized values are
        /// normalized at once.
        /// </summary>
        [JsonConstructor]
        internal FindCodeArguments([JsonProperty("TaskDescription_CFA")] string taskDescription,
            [JsonProperty("SystemMapFileNames_CFA")] List<string> parameterScriptNames) {

            TaskDescription = taskDescription;
            ParameterScriptNames = parameterScriptNames;
            Normalize();
        }

        /// <summary>
        /// Replaces both fields with what ArgumentNormalizer returns; it runs after JSON
        /// construction and after copying a non-null source.
        /// </summary>
        internal void Normalize() {
            TaskDescription = ArgumentNormalizer.TrimOrEmpty(TaskDescription);
            ParameterScriptNames = ArgumentNormalizer.NormalizeStrings(ParameterScriptNames, true, true, false, false);
        }
    }
}
