/*
 * Holds one record of a target ID, script name, member path, value text and script index. It is
 * stored under two naming schemes: Unity serialization uses the field names, with
 * FormerlySerializedAs reading older names, and JSON uses the JsonProperty names. The JSON
 * constructor maps the same names back and clamps a negative scriptIndex to 0.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.Serialization;

namespace ElvoLia.Interactors
{
    [Serializable]
    internal class ScriptMemberSetup
    {
        [FormerlySerializedAs("_targetID")][SerializeField][JsonProperty("TargetObj")] internal string targetID;
        [FormerlySerializedAs("_scriptName")][SerializeField][JsonProperty("ScriptName")] internal string scriptName;
        [FormerlySerializedAs("memberName")][SerializeField][JsonProperty("MemberPath")] internal string memberPath;
        [FormerlySerializedAs("_memberValue")][SerializeField][JsonProperty("Reference")] internal string memberValue;
        [FormerlySerializedAs("_scriptIndex")][SerializeField][JsonProperty("ScriptIndex")] internal int scriptIndex = 0; 
        /// <summary>
        /// ID is only another name for targetID; JsonIgnore keeps it from being written to JSON a
        /// second time.
        /// </summary>
        [JsonIgnore] internal string ID => targetID;

        [JsonConstructor]
        internal ScriptMemberSetup(
            [JsonProperty("TargetObj")] string targetID,
            [JsonProperty("ScriptName")] string scriptName,
            [JsonProperty("MemberPath")] string memberPath,
            [JsonProperty("Reference")] string memberValue,
            [JsonProperty("ScriptIndex")] int scriptIndex = 0)
        {
            this.targetID = targetID;
            this.scriptName = scriptName;
            this.memberPath = memberPath;
            this.memberValue = memberValue;
            // The clamp runs only in this constructor; direct writes to the field are not checked.
            this.scriptIndex = scriptIndex < 0 ? 0 : scriptIndex;
        }

        public override string ToString()
        {
            // With targetID "a", scriptName "S", memberPath "m" and memberValue "1", this gives
            // "Script(a).S.m[1]".
            return $"Script({targetID}).{scriptName}.{memberPath}[{memberValue}]";
        }
    }
}
