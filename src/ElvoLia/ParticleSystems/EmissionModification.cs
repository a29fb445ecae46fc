/*
 * Describes which settings of a particle system's emission, and of each of its bursts, to change,
 * in a form that Newtonsoft.Json and Unity serialisation can save and load.
 * EmissionModification.Apply writes each enabled setting to the live emission module. It then
 * reads the existing burst array into a working list and walks its burst entries in order. Each
 * entry deletes, patches or appends a burst through EmissionBurstModification.Apply, and the
 * finished list is written back in one call. Both classes can be deep-copied, and both fill in
 * empty JSON values with defaults.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Data model for the Particle System Emission module.
    /// Each field carries an Enabled flag —
    /// a disabled field means "leave the original value unchanged".
    /// Serialised names end in _EM.
    /// </summary>
    [Serializable]
    internal class EmissionModification
    {
        [JsonProperty("enabled_EM")]        [SerializeField] internal BoolC               enabled;
        [JsonProperty("rateOverTime_EM")]   [SerializeField] internal MinMaxCurveC         rateOverTime;
        [JsonProperty("rateOverTimeMultiplier_EM")][SerializeField]internal FloatC        rateOverTimeMultiplier;
        [JsonProperty("rateOverDistance_EM")]   [SerializeField]internal MinMaxCurveC      rateOverDistance;
        [JsonProperty("rateOverDistanceMultiplier_EM")]   [SerializeField]internal FloatC        rateOverDistanceMultiplier;
        [JsonProperty("burstCount_EM")]     [SerializeField] internal IntValue            burstCount;
        [JsonProperty("bursts_EM")]         [SerializeField] internal List<EmissionBurstModification> bursts;

        internal EmissionModification()
        {
            // Every field starts disabled, so a freshly built instance makes no change at all. The
            // values stored here only take effect once a field's Enabled flag is switched on.
            this.enabled                         = new BoolC(false, false);
            this.rateOverTime                    = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(10));
            this.rateOverTimeMultiplier          = new FloatC(false, 1);
            this.rateOverDistance                = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            this.rateOverDistanceMultiplier      = new FloatC(false, 1);
            this.burstCount                      = new IntValue(false, 0);
            this.bursts                          = new List<EmissionBurstModification>();
        }

        /// <summary>
        /// Makes a deep copy. Each field gets a new wrapper object, and each burst entry is cloned,
        /// so list edits on the copy do not reach the source.
        /// </summary>
        internal EmissionModification(EmissionModification other)
        {
            this.enabled     = new BoolC(other.enabled);
            this.rateOverTime = new MinMaxCurveC(other.rateOverTime);
            this.rateOverTimeMultiplier = new FloatC(other.rateOverTimeMultiplier);
            this.rateOverDistance = new MinMaxCurveC(other.rateOverDistance);
            this.rateOverDistanceMultiplier = new FloatC(other.rateOverDistanceMultiplier);
            this.burstCount = new IntValue(other.burstCount);
            this.bursts = new List<EmissionBurstModification>();
            // Throws if the source's bursts list is null. The other constructors never leave it
            // null.
            foreach (EmissionBurstModification burst in other.bursts)
            { this.bursts.Add(new EmissionBurstModification(burst)); }
        }

        /// <summary>Deserialization constructor — called by Newtonsoft.Json.</summary>
        [JsonConstructor]
        internal EmissionModification(
            [JsonProperty("enabled_EM")]                   BoolC    enabled,
            [JsonProperty("rateOverTime_EM")]              MinMaxCurveC rateOverTime,
            [JsonProperty("rateOverTimeMultiplier_EM")]    FloatC   rateOverTimeMultiplier,
            [JsonProperty("rateOverDistance_EM")]          MinMaxCurveC rateOverDistance,
            [JsonProperty("rateOverDistanceMultiplier_EM")]FloatC   rateOverDistanceMultiplier,
            [JsonProperty("burstCount_EM")]                IntValue burstCount,
            [JsonProperty("bursts_EM")]                List<EmissionBurstModification> bursts)
        {
            this.enabled                    = enabled;
            this.rateOverTime               = rateOverTime;
            this.rateOverTimeMultiplier     = rateOverTimeMultiplier;
            this.rateOverDistance           = rateOverDistance;
            this.rateOverDistanceMultiplier = rateOverDistanceMultiplier;
            this.burstCount                 = burstCount;
            // A JSON document with no bursts_EM value still yields an empty list, so later code
            // can count and iterate it.
            this.bursts                     = bursts ?? new List<EmissionBurstModification>();
        }

        /// <summary>
        /// Applies the modification to the particle system's emission module.
        /// Disabled fields are skipped — the existing value is left unchanged.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem)
        {
            // Any exception is logged and turned into a false return. Settings already assigned
            // before the throw stay on the particle system.
            try
            {
                // The emission module is a struct that proxies the particle system, so assignments
                // through this local change the live system.
                var emission = particleSystem.emission;

                if (enabled.Enabled) { emission.enabled = enabled.Value; }

                if (rateOverTime.Enabled) { emission.rateOverTime = rateOverTime.Value; }
                if (rateOverTimeMultiplier.Enabled) { emission.rateOverTimeMultiplier = rateOverTimeMultiplier.Value; }
                if (rateOverDistance.Enabled) { emission.rateOverDistance = rateOverDistance.Value; }
                if (rateOverDistanceMultiplier.Enabled) { emission.rateOverDistanceMultiplier = rateOverDistanceMultiplier.Value; }
                // This runs before the burst array is read below, so an enabled burstCount decides
                // how many existing bursts are fetched into the working list.
                if (burstCount.Enabled) { emission.burstCount = burstCount.Value; }

                // With no burst entries, the method stops here and the burst array is never
                // rewritten.
                if (bursts == null || bursts.Count == 0) { return true; }

                // Bursts live in an array: read all current ones, patch/replace/add, write back.
                var workingBursts = new List<ParticleSystem.Burst>();
                // Sizing the buffer from the current count lets GetBursts fill it exactly. When
                // the count is zero, the working list simply starts empty.
                int currentBurstArrayCount = emission.burstCount;
                if (currentBurstArrayCount > 0)
                {
                    var existing = new ParticleSystem.Burst[currentBurstArrayCount];
                    emission.GetBursts(existing);
                    workingBursts.AddRange(existing);
                }

                // Apply/delete/add bursts
                for (int i = 0; i < bursts.Count; i++)
                {
                    // Entries are processed in list order against the working list. A delete
                    // shifts every later index down for the entries that follow. For example, with
                    // bursts A and B, a delete at index 0 followed by a patch at index 0 removes A
                    // and then patches B.
                    var b = bursts[i];
                    if (b == null) { continue; }

                    // A missing or disabled targetIndex means index 0, so an entry without an
                    // index patches the first burst, or appends one when the list is empty.
                    int targetIndex = b.targetIndex != null && b.targetIndex.Enabled
                        ? b.targetIndex.Value
                        : 0;

                    // Clamp negative to 0 to avoid reverse indexing
                    if (targetIndex < 0)
                        targetIndex = 0;

                    // Marked for deletion — remove and continue
                    if (b.deleteThisBurst.Enabled && b.deleteThisBurst.Value)
                    {
                        // Deleting an index past the end does nothing. The entry is still skipped,
                        // so it never adds a burst.
                        if (targetIndex >= 0 && targetIndex < workingBursts.Count)
                        {
                            workingBursts.RemoveAt(targetIndex);
                        }
                        continue;
                    }

                    // If targetIndex is inside range -> Replace/patch. Else -> Add.
                    bool forceAdd = targetIndex < 0 || targetIndex >= workingBursts.Count;
                    // An out-of-range index always appends at the end; it never pads the gap. For
                    // example, with two bursts, a target of 5 adds the new burst at index 2.
                    int workingIndex = forceAdd ? workingBursts.Count : targetIndex;

                    // An appended burst starts from the zeroed default Burst struct, so only the
                    // fields the entry enables get real values. A default-constructed entry
                    // enables count 30 and a 0.01 repeat interval.
                    var currentBurst = forceAdd ? default : workingBursts[workingIndex];
                    currentBurst = b.Apply(currentBurst);

                    if (forceAdd)
                    {
                        workingBursts.Add(currentBurst);
                    }
                    else
                    {
                        workingBursts[workingIndex] = currentBurst;
                    }
                }

                // Writes the whole working list back in one call. Deletions, patches and appends
                // all take effect together, and the module's burst count follows the array length.
                emission.SetBursts(workingBursts.ToArray());

                return true;
            }
            catch (Exception ex)
            {
                // Logs the full exception text, including the stack trace.
                TicketProcessing.Logger.LogNote(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Debug text comes from the shared logger helper rather than from the field values
        /// formatted here.
        /// </summary>
        public override string ToString() => ParticleSystemModificationDebugLogger.ToString(this, false, 0);
    }

    /// <summary>
    /// Data model for a single Particle System Burst entry.
    /// Each field carries an Enabled flag —
    /// a disabled field means "leave the original burst value unchanged".
    /// Serialised names end in _EM.
    /// </summary>
    [Serializable]
    internal class EmissionBurstModification
    {
        /// <summary>
        /// When enabled and true, the entry removes the burst at targetIndex instead of patching
        /// it. The other fields are then ignored.
        /// </summary>
        [JsonProperty("deleteThisBurst_EM")]     [SerializeField] internal BoolC    deleteThisBurst;
        /// <summary>
        /// This is a position in the emission module's working burst list at the moment the entry
        /// is processed. Negative values act as 0.
        /// </summary>
        [JsonProperty("targetIndex_EM")][SerializeField] internal IntValue          targetIndex;
        [JsonProperty("time_EM")]       [SerializeField] internal FloatC            time;
        [JsonProperty("count_EM")]      [SerializeField] internal MinMaxCurveC      count;
        [JsonProperty("minCount_EM")]   [SerializeField] internal ShortC            minCount;
        [JsonProperty("maxCount_EM")]   [SerializeField] internal ShortC            maxCount;
        [JsonProperty("cycleCount_EM")] [SerializeField] internal IntValue          cycleCount;
        [JsonProperty("repeatInterval_EM")][SerializeField]internal FloatC          repeatInterval;
        [JsonProperty("probability_EM")][SerializeField] internal FloatC            probability;

        internal EmissionBurstModification()
        {
            this.deleteThisBurst = new BoolC(false, false);
            this.targetIndex = new IntValue(false, 0);
            this.time = new FloatC(false, 0);
            this.minCount = new ShortC(false, 0);
            this.maxCount = new ShortC(false, 0);
            // Unlike the other fields, count and repeatInterval start enabled. A new entry that is
            // appended therefore gets 30 particles and a 0.01 interval instead of zeros.
            this.count = new MinMaxCurveC(true, new ParticleSystem.MinMaxCurve(30));
            this.cycleCount = new IntValue(false, 1);
            this.repeatInterval = new FloatC(true, 0.01f);
            this.probability = new FloatC(false, 1f);
        }

        internal EmissionBurstModification(EmissionBurstModification other)
        {
            this.deleteThisBurst = new BoolC(other.deleteThisBurst);
            // A null targetIndex on the source becomes a disabled index 0, matching the JSON
            // constructor. Every other field is copied without a null check.
            this.targetIndex = other.targetIndex != null ? new IntValue(other.targetIndex) : new IntValue(false, 0);
            this.time = new FloatC(other.time);
            this.count = new MinMaxCurveC(other.count);
            this.minCount = new ShortC(other.minCount);
            this.maxCount = new ShortC(other.maxCount);
            this.cycleCount = new IntValue(other.cycleCount);
            this.repeatInterval = new FloatC(other.repeatInterval);
            this.probability = new FloatC(other.probability);
        }

        /// <summary>Deserialization constructor — called by Newtonsoft.Json.</summary>
        [JsonConstructor]
        internal EmissionBurstModification(
            [JsonProperty("deleteThisBurst_EM")]  BoolC    deleteThisBurst,
            [JsonProperty("targetIndex_EM")]IntValue       targetIndex,
            [JsonProperty("time_EM")]               FloatC         time,
            [JsonProperty("count_EM")]              MinMaxCurveC   count,
            [JsonProperty("minCount_EM")]           ShortC         minCount,
            [JsonProperty("maxCount_EM")]           ShortC         maxCount,
            [JsonProperty("cycleCount_EM")]         IntValue       cycleCount,
            [JsonProperty("repeatInterval_EM")]     FloatC         repeatInterval,
            [JsonProperty("probability_EM")]        FloatC         probability)
        {
            this.deleteThisBurst= deleteThisBurst;
            // A JSON document without targetIndex_EM yields a disabled index, so the emission
            // Apply reads it as 0.
            this.targetIndex = targetIndex ?? new IntValue(false, 0);
            this.time           = time;
            this.count          = count;
            this.minCount       = minCount;
            this.maxCount       = maxCount;
            this.cycleCount     = cycleCount;
            this.repeatInterval = repeatInterval;
            this.probability    = probability;
        }

        /// <summary>
        /// Applies enabled fields from this burst modification onto the supplied
        /// <see cref="ParticleSystem.Burst"/> value type and returns the modified copy.
        /// </summary>
        internal ParticleSystem.Burst Apply(ParticleSystem.Burst burst)
        {
            // Burst is a value type, so the parameter is a private copy. The caller must store the
            // returned value for the changes to count.
            try
            {
                if (time.Enabled)          { burst.time           = time.Value;   }
                if (count.Enabled)         { burst.count          = count.Value;  }
                if (minCount.Enabled)      { burst.minCount       = minCount.Value; }
                if (maxCount.Enabled)      { burst.maxCount       = maxCount.Value; }
                if (cycleCount.Enabled)    { burst.cycleCount     = cycleCount.Value; }
                // Repeat intervals below 0.01 are raised to 0.01. For example, 0 or -1 becomes
                // 0.01, while 0.5 passes through unchanged.
                if (repeatInterval.Enabled){ burst.repeatInterval = repeatInterval.Value >= 0.01f ? repeatInterval.Value : 0.01f; }
                if (probability.Enabled)   { burst.probability    = probability.Value; }
                return burst;
            }
            catch (Exception ex)
            {
                // On failure, the burst is returned with whatever fields were set before the
                // exception, rather than the untouched input.
                TicketProcessing.Logger.LogNote(ex.ToString());
                return burst;
            }
        }

        public override string ToString() => ParticleSystemModificationDebugLogger.ToString(this, false, 0);
    }
}
