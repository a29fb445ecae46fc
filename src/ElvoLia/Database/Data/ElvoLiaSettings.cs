/*
 * Holds per-project settings, serialized by both Newtonsoft.Json and Unity under the same field
 * names. Instances come from an empty constructor, a field-by-field copy or the JSON constructor.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.Database.Data
{
    [Serializable]
    internal class ElvoLiaSettings
    {
        [JsonProperty("ProjectDescription")]
        [SerializeField]
        internal string ProjectDescription;
        [JsonProperty("AllowScriptAccess")]
        [SerializeField]
        internal bool AllowScriptAccess;
        [JsonProperty("GenerateSprites")]
        [SerializeField]
        internal bool GenerateSprites;
        [JsonProperty("AutomaticRun")]
        [SerializeField]
        internal bool AutomaticRun;
        [JsonProperty("SpritePerspective")]
        [SerializeField]
        internal int SpritePerspective;
        [JsonProperty("SettingsHaveBeenViewed")]
        [SerializeField]
        internal bool SettingsHaveBeenViewed;

        /// <summary>
        /// Leaves every field at its type default: null description, all flags false and
        /// perspective 0.
        /// </summary>
        internal ElvoLiaSettings() { }
        internal ElvoLiaSettings(ElvoLiaSettings other) 
        {
            // A null source is logged and leaves those same type defaults.
            if (other == null)
            {
                Logger.LogNote("Trying to set missing settings data");
                return;
            }

            ProjectDescription = other.ProjectDescription;
            AllowScriptAccess = other.AllowScriptAccess;
            GenerateSprites = other.GenerateSprites;
            AutomaticRun = other.AutomaticRun;
            SpritePerspective = other.SpritePerspective;
            SettingsHaveBeenViewed = other.SettingsHaveBeenViewed;
        }

        /// <summary>
        /// Parameter order differs from field order: perspective comes before the viewed flag, and
        /// the automatic-run flag is last, so positional callers must follow this list.
        /// </summary>
        [JsonConstructor]
        internal ElvoLiaSettings(
            [JsonProperty("ProjectDescription")] string projectDescription, 
            [JsonProperty("AllowScriptAccess")] bool allowScriptAccess,
            [JsonProperty("GenerateSprites")] bool generateSprites,
            [JsonProperty("SpritePerspective")] int spritePerspective,
            [JsonProperty("SettingsHaveBeenViewed")] bool settingsHaveBeenViewed,
            [JsonProperty("AutomaticRun")] bool? automaticRun = null)
        {
            ProjectDescription = projectDescription;
            AllowScriptAccess = allowScriptAccess;
            GenerateSprites = generateSprites;
            SpritePerspective = spritePerspective;
            SettingsHaveBeenViewed = settingsHaveBeenViewed;
            // The flag is nullable and optional, so JSON written without an AutomaticRun key, or a
            // call that omits it, gives false.
            AutomaticRun = automaticRun.GetValueOrDefault();
        }
    }
}
