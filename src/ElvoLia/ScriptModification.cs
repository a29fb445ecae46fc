/*
 * Describes one pending change to a script, either a complete new script in NewScriptData or a
 * list of slice sets that should all belong to the same script. Every constructor except the copy
 * and JSON ones assigns a new GUID as the modification ID, which the log messages use to identify
 * it. Apply works only from NewScriptData: it resolves the script name and relative path through
 * AssetPathManager, hands the code to GetRelativeFileMapping, and returns MODIFIED or NEW_SCRIPT
 * depending on whether the file existed beforehand, or UNMODIFIED when any step yields nothing.
 */
using Execution;
using App.AssetPaths;
using App.Config;
using ElvoLia.Indexing;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ElvoLia
{
    [Serializable]
    internal class ScriptModification
    {
        [Serializable]
        internal enum ScriptModificationState
        {
            UNMODIFIED,
            MODIFIED,
            NEW_SCRIPT,
        }
        /// <summary>
        /// These JSON names are the stored format, including the _MSM suffix on IsNewScript;
        /// renaming them leaves saved values unread.
        /// </summary>
        [JsonProperty("ScriptName_SM"), SerializeField]
        internal string ScriptName;
        [JsonProperty("ScriptModificationId_SM"), SerializeField]
        internal string ScriptModificationId;
        [JsonProperty("IsNewScript_MSM"), SerializeField]
        internal bool IsNewScript;
        [JsonProperty("NewScriptData_SM"), SerializeField]
        internal NewScriptData NewScriptData;
        [JsonProperty("SliceSets_SM"), SerializeField]
        internal List<SliceSet> ModificationSliceSets;
        internal ScriptModification(NewScriptData newScriptData)
        {
            ScriptName = newScriptData.ScriptName;
            ScriptModificationId = System.Guid.NewGuid().ToString();

            IsNewScript = true;
            NewScriptData = newScriptData;
        }
        /// <summary>
        /// The name comes from the first entry, so an empty list throws
        /// ArgumentOutOfRangeException. The ID is assigned before CheckScriptNames runs so that its
        /// log note can include it.
        /// </summary>
        internal ScriptModification(List<SliceSet> slicesList)
        {
            ScriptName = slicesList[0].ScriptName;
            ScriptModificationId = System.Guid.NewGuid().ToString();
            //The list of slice sets should all have the same ScriptSliceSet.ScriptName. So we can use the first entry to check and make sure
            CheckScriptNames(slicesList);
            IsNewScript = false;
            ModificationSliceSets = slicesList;
        }
        internal ScriptModification(SliceSet sliceSet)
        {
            ScriptName = sliceSet.ScriptName;
            ScriptModificationId = System.Guid.NewGuid().ToString();
            IsNewScript = false;
            ModificationSliceSets = new() { sliceSet };
        }
        /// <summary>
        /// Unlike the other constructors, keeps the same ScriptModificationId, and deep-copies
        /// NewScriptData and every slice set while preserving null entries; a null argument leaves
        /// all fields at their defaults.
        /// </summary>
        internal ScriptModification(ScriptModification s)
        {
            if (s == null) return;

            ScriptName = s.ScriptName;
            ScriptModificationId = s.ScriptModificationId;
            IsNewScript = s.IsNewScript;

            NewScriptData = s.NewScriptData != null
                ? new NewScriptData(s.NewScriptData)
                : null;

            ModificationSliceSets = s.ModificationSliceSets != null
                ? s.ModificationSliceSets.Select(x => x == null ? null : new SliceSet(x)).ToList()
                : null;
        }
        [JsonConstructor]
        internal ScriptModification([JsonProperty("ScriptName_SM")] string scriptName, [JsonProperty("ScriptModificationId_SM")] string scriptModificationId, [JsonProperty("IsNewScript_MSM")] bool isNewScript, [JsonProperty("NewScriptData_SM")] NewScriptData newScriptData, [JsonProperty("SliceSets_SM")] List<SliceSet> modificationSliceSets)
        {
            ScriptName = scriptName;
            ScriptModificationId = scriptModificationId;
            IsNewScript = isNewScript;
            NewScriptData = newScriptData;
            ModificationSliceSets = modificationSliceSets;
        }


        /// <summary>
        /// Only logs a note for each entry whose script name differs from the first; it neither
        /// throws nor removes the mismatched sets.
        /// </summary>
        private void CheckScriptNames(List<SliceSet> slicesList)
        {
            string scriptName = slicesList[0].ScriptName;
            foreach(SliceSet set in slicesList)
            {
                if (set.ScriptName != scriptName)
                {
                    TicketProcessing.Logger.LogNote($"ScriptModification {ScriptModificationId} was instantiated from a list containing SliceSets from two different scripts (`{scriptName}` and `{set.ScriptName}`).");
                }
            }
        }
        /// <summary>
        /// Returns UNMODIFIED when there is no code, no usable script name, no resolvable path, or
        /// an empty mapping result. The name in NewScriptData takes precedence over ScriptName, and
        /// the extension is added before both the path lookup and the existence check.
        /// </summary>
        internal ScriptModificationState Apply(AssetPathManager scriptStorage, Ticket ticket)
        {
            if(NewScriptData == null || string.IsNullOrWhiteSpace(NewScriptData.Code))
            {
                TicketProcessing.Logger.LogNote($"ScriptModification {ScriptModificationId} didn't have any modification code.");
                return ScriptModificationState.UNMODIFIED;
            }
            
            string scriptName = !string.IsNullOrWhiteSpace(NewScriptData.ScriptName) ?
                NewScriptData.ScriptName: 
                ScriptName; 
                
            if (string.IsNullOrWhiteSpace(scriptName))
            {
                TicketProcessing.Logger.LogNote($"ScriptModification {ScriptModificationId} doesn't have a script name attached to it.");
                return ScriptModificationState.UNMODIFIED;
            }
            scriptName = AssetPathManager.AddExtension(scriptName);
            string localPath = scriptStorage.GetRelativeFilePath(scriptName, NewScriptData.LocalPath);
            if(string.IsNullOrWhiteSpace(localPath))
            {
                TicketProcessing.Logger.LogNote($"ScriptModification {ScriptModificationId} can't find the local path to script {NewScriptData.LocalPath}. Can't serialize the modification. COMLETE FAIL!");
                return ScriptModificationState.UNMODIFIED;
            }
            // Checked before the mapping call so the result reflects whether the file existed
            // beforehand: MODIFIED if it did, NEW_SCRIPT if not.
            bool fileExists = scriptStorage.FileExists(scriptName, localPath);
            
            if (!string.IsNullOrEmpty(scriptStorage.GetRelativeFileMapping(scriptName, localPath, NewScriptData.Code)))
            {
                if(fileExists) { return ScriptModificationState.MODIFIED;  }
                else { return ScriptModificationState.NEW_SCRIPT; }
            }
            return ScriptModificationState.UNMODIFIED;
        }
        



    }

    [Serializable]
    internal class NewScriptData
    {
        [JsonProperty("ScriptName"), SerializeField] internal string ScriptName;
        [JsonProperty("LocalPath"), SerializeField] internal string LocalPath;
        [JsonProperty("Code"), SerializeField] internal string Code;
        [JsonProperty("UsingDirectivesString"), SerializeField] internal string UsingDirectivesString;
        /// <summary>
        /// Runs the code through RemoveStructuralKeywords and then NormalizeScriptText with the
        /// script name, in that order; the JSON and copy constructors store code as given without
        /// this processing.
        /// </summary>
        internal NewScriptData(string scriptName, string code, string localPath)
        {
            ScriptName = scriptName;
            LocalPath = localPath;

            Code = code;
            Code = TicketTextHelpers.RemoveStructuralKeywords(Code);
            Code = ScriptTypeResolver.NormalizeScriptText(Code, ScriptName);
            UsingDirectivesString = String.Empty;
        }
        /// <summary>
        /// A null argument leaves every field null.
        /// </summary>
        internal NewScriptData(NewScriptData other)
        {
            if (other == null) return;

            ScriptName = other.ScriptName;
            LocalPath = other.LocalPath;
            Code = other.Code;
            UsingDirectivesString = other.UsingDirectivesString;
        }
        [JsonConstructor]
        internal NewScriptData([JsonProperty("ScriptName")] string scriptName, [JsonProperty("LocalPath")] string localPath, [JsonProperty("Code")] string code, [JsonProperty("UsingDirectivesString")] string usingDirectivesString)
        {
            ScriptName = scriptName;
            LocalPath = localPath;
            Code = code;
            UsingDirectivesString = usingDirectivesString;
        }


    }
}
