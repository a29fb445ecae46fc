using System;
using System.Collections.Generic;
using System.Linq;
using ElvoLia.Assets;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    /// <summary>
    /// A question put to the user while a ticket runs: which asset to use for one planned target.
    /// It holds the candidates found for the target, the one the user generated instead, the
    /// user's current choice and whether the chosen asset went into the ticket's basket.
    /// </summary>
    [Serializable]
    internal sealed class NimbleUserInputRequest
    {
        [JsonProperty("userInputRequestId")]
        [SerializeField]
        internal string userInputRequestId;

        [JsonProperty("requestText")]
        [SerializeField]
        internal string requestText;

        [JsonProperty("targetName")]
        [SerializeField]
        internal string targetName;

        [JsonProperty("targetDescription")]
        [SerializeField]
        internal string targetDescription;

        [JsonProperty("targetIsCharacter")]
        [SerializeField]
        internal bool targetIsCharacter;

        [JsonProperty("assetType")]
        [SerializeField]
        internal string assetType;

        [JsonProperty("optionReferenceURLs")]
        [SerializeField]
        internal List<NimbleAsset> optionReferenceURLs;

        [JsonProperty("generatedOption")]
        [SerializeField]
        internal NimbleAsset generatedOption;

        [JsonProperty("currentChoice")]
        [SerializeField]
        internal string currentChoice;

        [JsonProperty("addedToBasket")]
        [SerializeField]
        internal bool addedToBasket;

        /// <summary>
        /// Set while the window asks the backend to generate an option; not saved.
        /// </summary>
        [NonSerialized, JsonIgnore]
        internal bool generationRequested;

        [NonSerialized, JsonIgnore]
        internal bool generationFailed;

        [JsonConstructor]
        internal NimbleUserInputRequest()
        {
            userInputRequestId = Guid.NewGuid().ToString();
            requestText = string.Empty;
            optionReferenceURLs = new List<NimbleAsset>();
        }

        internal NimbleUserInputRequest(string targetName, string targetDescription, bool targetIsCharacter, string assetType)
            : this()
        {
            this.targetName = targetName;
            this.targetDescription = targetDescription;
            this.targetIsCharacter = targetIsCharacter;
            this.assetType = assetType;
        }

        /// <summary>
        /// Deep copy with the same id.
        /// </summary>
        internal NimbleUserInputRequest(NimbleUserInputRequest other)
            : this()
        {
            if (other == null)
            {
                return;
            }

            userInputRequestId = other.userInputRequestId;
            requestText = other.requestText;
            targetName = other.targetName;
            targetDescription = other.targetDescription;
            targetIsCharacter = other.targetIsCharacter;
            assetType = other.assetType;
            optionReferenceURLs = other.optionReferenceURLs?.Select(x => x == null ? null : new NimbleAsset(x)).ToList() ?? new List<NimbleAsset>();
            generatedOption = other.generatedOption == null ? null : new NimbleAsset(other.generatedOption);
            currentChoice = other.currentChoice;
            addedToBasket = other.addedToBasket;
            generationRequested = other.generationRequested;
            generationFailed = other.generationFailed;
        }
    }
}
