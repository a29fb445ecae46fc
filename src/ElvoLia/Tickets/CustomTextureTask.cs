/*
 * Serializable name-and-appearance pair, stored by Unity and by JSON under the _CTT keys.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    [Serializable]
    internal class CustomTextureTask
    {
        [JsonProperty("Name_CTT")]
        [SerializeField] internal string Name;
        [JsonProperty("Appearance_CTT")]
        [SerializeField] internal string Appearance;

        internal CustomTextureTask()
        {
        }

        internal CustomTextureTask(CustomTextureTask customTextureTask)
        {
            // A null source leaves both fields null instead of throwing.
            if (customTextureTask == null) return;

            Name = customTextureTask.Name;
            Appearance = customTextureTask.Appearance;
        }

        [JsonConstructor]
        internal CustomTextureTask([JsonProperty("Name_CTT")] string Name,
            [JsonProperty("Appearance_CTT")] string Appearance)
        {
            this.Name = Name;
            this.Appearance = Appearance;
        }
    }
}
