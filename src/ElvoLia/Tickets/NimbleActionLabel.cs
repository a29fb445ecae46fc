using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    /// <summary>
    /// What an action shows in the chat log: its verb, the name of its target, the value text of
    /// the command and the icon of its kind.
    /// </summary>
    [Serializable]
    internal sealed class NimbleActionLabel
    {
        [JsonProperty("actionVerb")]
        [SerializeField]
        internal string actionVerb;

        [JsonProperty("targetName")]
        [SerializeField]
        internal string targetName;

        [JsonProperty("valueCommand")]
        [SerializeField]
        internal string valueCommand;

        [JsonProperty("outputIcon")]
        [SerializeField]
        internal string outputIcon;

        internal NimbleActionLabel()
        {
            actionVerb = string.Empty;
            targetName = string.Empty;
            valueCommand = string.Empty;
            outputIcon = string.Empty;
        }

        internal NimbleActionLabel(NimbleActionLabel other)
            : this()
        {
            if (other == null)
            {
                return;
            }

            actionVerb = other.actionVerb;
            targetName = other.targetName;
            valueCommand = other.valueCommand;
            outputIcon = other.outputIcon;
        }

        [JsonConstructor]
        internal NimbleActionLabel(
            [JsonProperty("actionVerb")] string actionVerb,
            [JsonProperty("targetName")] string targetName,
            [JsonProperty("valueCommand")] string valueCommand,
            [JsonProperty("outputIcon")] string outputIcon)
        {
            this.actionVerb = actionVerb;
            this.targetName = targetName;
            this.valueCommand = valueCommand;
            this.outputIcon = outputIcon;
        }
    }
}
