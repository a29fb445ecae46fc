/*
 * Pairs a list of target id strings with one particle system name, stored under suffixed keys for
 * both Unity serialization and Json.NET.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.NimbleParticleSystem
{
    [Serializable]
    internal class TargetParticlePair
    {
        /// <summary>
        /// Json.NET reads and writes this key rather than the field name, so changing it changes
        /// the stored format.
        /// </summary>
        [SerializeField, JsonProperty("targetIds_TPP")] 
        internal List<string> targetIds;
        
        [SerializeField, JsonProperty("particleSystem_TPP")] 
        internal string particleSystem;

        internal TargetParticlePair()
        {
            targetIds = new List<string>();
            particleSystem = string.Empty;
        }
        
        internal TargetParticlePair(List<string> targets, string particleSystemName)
        {
            // Nulls become an empty list or string, so neither field is null after either
            // constructor; a non-null list is kept by reference, shared with the caller.
            targetIds = targets ?? new List<string>();
            particleSystem = particleSystemName ?? string.Empty;
        }
    }
}
