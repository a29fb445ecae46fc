/*
 * Describes optional changes to a particle system's Texture Sheet Animation module, covering its
 * grid, timing, frame curves, UV channels and speed range, plus an ordered list of sprite entries.
 * Each scalar setting is a wrapper pairing an Enabled flag with a Value, and Apply copies a value
 * onto the module only when its flag is on. After the scalar settings, Apply hands each non-null
 * sprite entry the module, its position in the list and the registry, leaving sprite work to
 * SpriteModification. Instances are built from JSON, by default, or as copies, and Apply reports
 * its outcome as a bool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using ElvoLia.Tickets;
using TicketProcessing;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.ParticleSystems
{
    [Serializable]
    internal class TextureSheetAnimationModification
    {
        [JsonProperty("enabled_TSAM")] [SerializeField]
        internal BoolC enabled;

        [JsonProperty("mode_TSAM")] [SerializeField]
        internal ParticleSystemAnimationModeC mode;

        [JsonProperty("timeMode_TSAM")] [SerializeField]
        internal ParticleSystemAnimationTimeModeC timeMode;

        [JsonProperty("fps_TSAM")] [SerializeField]
        internal FloatC fps;

        [JsonProperty("numTilesX_TSAM")] [SerializeField]
        internal IntValue numTilesX;

        [JsonProperty("numTilesY_TSAM")] [SerializeField]
        internal IntValue numTilesY;

        [JsonProperty("animation_TSAM")] [SerializeField]
        internal ParticleSystemAnimationTypeC animation;

        [JsonProperty("rowMode_TSAM")] [SerializeField]
        internal ParticleSystemAnimationRowModeC rowMode;

        [JsonProperty("frameOverTime_TSAM")] [SerializeField]
        internal MinMaxCurveC frameOverTime;

        [JsonProperty("frameOverTimeMultiplier_TSAM")] [SerializeField]
        internal FloatC frameOverTimeMultiplier;

        [JsonProperty("startFrame_TSAM")] [SerializeField]
        internal MinMaxCurveC startFrame;

        [JsonProperty("startFrameMultiplier_TSAM")] [SerializeField]
        internal FloatC startFrameMultiplier;

        [JsonProperty("cycleCount_TSAM")] [SerializeField]
        internal IntValue cycleCount;

        [JsonProperty("rowIndex_TSAM")] [SerializeField]
        internal IntValue rowIndex;

        [JsonProperty("uvChannelMask_TSAM")] [SerializeField]
        internal UVChannelFlagsC uvChannelMask;

        [JsonProperty("speedRange_TSAM")] [SerializeField]
        internal Vector2C speedRange;

        /// <summary>
        /// The list is ordered, and each entry's position is the index passed to its Apply, so
        /// reordering entries changes the index each one receives. Each constructor here leaves the
        /// list non-null; null entries inside it are allowed.
        /// </summary>
        [JsonProperty("sprites_TSAM")] [SerializeField]
        internal List<SpriteModification> sprites;

        /// <summary>
        /// All flags start off and the sprite list is empty, so applying a default instance changes
        /// nothing. Values such as 30 fps, a 1 by 1 grid, start frame 0, UV0 and a speed range of 0
        /// to 1 take effect only once their flags are turned on.
        /// </summary>
        internal TextureSheetAnimationModification()
        {
            enabled = new BoolC(false, false);
            mode = new ParticleSystemAnimationModeC(false, default(ParticleSystemAnimationMode));
            timeMode = new ParticleSystemAnimationTimeModeC(false, default(ParticleSystemAnimationTimeMode));
            fps = new FloatC(false, 30f);
            numTilesX = new IntValue(false, 1);
            numTilesY = new IntValue(false, 1);
            animation = new ParticleSystemAnimationTypeC(false, default(ParticleSystemAnimationType));
            rowMode = new ParticleSystemAnimationRowModeC(false, default(ParticleSystemAnimationRowMode));
            frameOverTime = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(1f));
            frameOverTimeMultiplier = new FloatC(false, 1f);
            startFrame = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            startFrameMultiplier = new FloatC(false, 1f);
            cycleCount = new IntValue(false, 1);
            rowIndex = new IntValue(false, 0);
            uvChannelMask = new UVChannelFlagsC(false, UVChannelFlags.UV0);
            speedRange = new Vector2C(false, new Vector2(0f, 1f));
            sprites = new List<SpriteModification>();
        }

        /// <summary>
        /// Builds new wrapper objects from other's fields, plus a new list holding a new
        /// SpriteModification for each entry, so adding or removing sprites on the copy leaves
        /// other's list alone. other.sprites must not be null, or the foreach throws.
        /// </summary>
        internal TextureSheetAnimationModification(TextureSheetAnimationModification other)
        {
            enabled = new BoolC(other.enabled);
            mode = new ParticleSystemAnimationModeC(other.mode);
            timeMode = new ParticleSystemAnimationTimeModeC(other.timeMode);
            fps = new FloatC(other.fps);
            numTilesX = new IntValue(other.numTilesX);
            numTilesY = new IntValue(other.numTilesY);
            animation = new ParticleSystemAnimationTypeC(other.animation);
            rowMode = new ParticleSystemAnimationRowModeC(other.rowMode);
            frameOverTime = new MinMaxCurveC(other.frameOverTime);
            frameOverTimeMultiplier = new FloatC(other.frameOverTimeMultiplier);
            startFrame = new MinMaxCurveC(other.startFrame);
            startFrameMultiplier = new FloatC(other.startFrameMultiplier);
            cycleCount = new IntValue(other.cycleCount);
            rowIndex = new IntValue(other.rowIndex);
            uvChannelMask = new UVChannelFlagsC(other.uvChannelMask);
            speedRange = new Vector2C(other.speedRange);
            sprites = new List<SpriteModification>();
            foreach(var i in other.sprites)
            {
                sprites.Add(new SpriteModification(i));
            }
        }

        /// <summary>
        /// Only sprites gets a default, an empty list, when its key is missing. Any other missing
        /// key leaves its field null, which makes Apply throw and return false once it reaches that
        /// field, after the earlier settings have been written.
        /// </summary>
        [JsonConstructor]
        internal TextureSheetAnimationModification(
            [JsonProperty("enabled_TSAM")] BoolC enabled,
            [JsonProperty("mode_TSAM")] ParticleSystemAnimationModeC mode,
            [JsonProperty("timeMode_TSAM")] ParticleSystemAnimationTimeModeC timeMode,
            [JsonProperty("fps_TSAM")] FloatC fps,
            [JsonProperty("numTilesX_TSAM")] IntValue numTilesX,
            [JsonProperty("numTilesY_TSAM")] IntValue numTilesY,
            [JsonProperty("animation_TSAM")] ParticleSystemAnimationTypeC animation,
            [JsonProperty("rowMode_TSAM")] ParticleSystemAnimationRowModeC rowMode,
            [JsonProperty("frameOverTime_TSAM")] MinMaxCurveC frameOverTime,
            [JsonProperty("frameOverTimeMultiplier_TSAM")] FloatC frameOverTimeMultiplier,
            [JsonProperty("startFrame_TSAM")] MinMaxCurveC startFrame,
            [JsonProperty("startFrameMultiplier_TSAM")] FloatC startFrameMultiplier,
            [JsonProperty("cycleCount_TSAM")] IntValue cycleCount,
            [JsonProperty("rowIndex_TSAM")] IntValue rowIndex,
            [JsonProperty("uvChannelMask_TSAM")] UVChannelFlagsC uvChannelMask,
            [JsonProperty("speedRange_TSAM")] Vector2C speedRange,
            [JsonProperty("sprites_TSAM")] List<SpriteModification> sprites)
        {
            this.enabled = enabled;
            this.mode = mode;
            this.timeMode = timeMode;
            this.fps = fps;
            this.numTilesX = numTilesX;
            this.numTilesY = numTilesY;
            this.animation = animation;
            this.rowMode = rowMode;
            this.frameOverTime = frameOverTime;
            this.frameOverTimeMultiplier = frameOverTimeMultiplier;
            this.startFrame = startFrame;
            this.startFrameMultiplier = startFrameMultiplier;
            this.cycleCount = cycleCount;
            this.rowIndex = rowIndex;
            this.uvChannelMask = uvChannelMask;
            this.speedRange = speedRange;
            this.sprites = sprites ?? new List<SpriteModification>();
        }

        /// <summary>
        /// Writes the enabled settings in field order, then processes the sprite entries. Returns
        /// true when it finishes, or false after logging an exception; settings already written are
        /// not rolled back.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem, NimbleRegistry registry)
        {
            try
            {
                // Unity's module struct forwards property writes to the particle system, and
                // passing this copy to each sprite entry still targets the same system.
                ParticleSystem.TextureSheetAnimationModule textureSheetAnim = particleSystem.textureSheetAnimation;

                // enabled
                if (enabled.Enabled)
                {
                    textureSheetAnim.enabled = enabled.Value;
                }


                // mode
                if (mode.Enabled)
                {
                    textureSheetAnim.mode = mode.Value;
                }

                // timeMode
                if (timeMode.Enabled)
                {
                    textureSheetAnim.timeMode = timeMode.Value;
                }

                // fps
                if (fps.Enabled)
                {
                    textureSheetAnim.fps = fps.Value;
                }

                // numTilesX
                if (numTilesX.Enabled)
                {
                    textureSheetAnim.numTilesX = numTilesX.Value;
                }

                // numTilesY
                if (numTilesY.Enabled)
                {
                    textureSheetAnim.numTilesY = numTilesY.Value;
                }

                // animation
                if (animation.Enabled)
                {
                    textureSheetAnim.animation = animation.Value;
                }

                // rowMode
                if (rowMode.Enabled)
                {
                    textureSheetAnim.rowMode = rowMode.Value;
                }

                // frameOverTime
                if (frameOverTime.Enabled)
                {
                    textureSheetAnim.frameOverTime = frameOverTime.Value;
                }

                // frameOverTimeMultiplier
                if (frameOverTimeMultiplier.Enabled)
                {
                    textureSheetAnim.frameOverTimeMultiplier = frameOverTimeMultiplier.Value;
                }

                // startFrame
                if (startFrame.Enabled)
                {
                    textureSheetAnim.startFrame = startFrame.Value;
                }

                // startFrameMultiplier
                if (startFrameMultiplier.Enabled)
                {
                    textureSheetAnim.startFrameMultiplier = startFrameMultiplier.Value;
                }

                // cycleCount
                if (cycleCount.Enabled)
                {
                    textureSheetAnim.cycleCount = cycleCount.Value;
                }

                // rowIndex
                if (rowIndex.Enabled)
                {
                    textureSheetAnim.rowIndex = rowIndex.Value;
                }

                // uvChannelMask
                if (uvChannelMask.Enabled)
                {
                    textureSheetAnim.uvChannelMask = uvChannelMask.Value;
                }

                // speedRange
                if (speedRange.Enabled)
                {
                    textureSheetAnim.speedRange = speedRange.Value;
                }


                // --- sprite list ---
                if (sprites == null || sprites.Count == 0)
                {
                    return true;
                }

                // idx counts every list slot, including null ones. For example, an entry at
                // position 2 receives 2 even when the entry at position 1 is null and skipped.
                for (int idx = 0; idx < sprites.Count; idx++)
                {
                    SpriteModification spriteEntry = sprites[idx];
                    if (spriteEntry == null)
                        continue;

                    // An exception from any entry jumps to the catch below, so the later entries
                    // are not applied and Apply returns false.
                    spriteEntry.Apply(textureSheetAnim, idx, registry);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Settings and sprite entries applied before the exception remain on the module.
                Logger.LogNote(ex.ToString());
                return false;
            }


        }




        /// <summary>
        /// Debug text is produced by ParticleSystemModificationDebugLogger.
        /// </summary>
        public override string ToString() => ParticleSystemModificationDebugLogger.ToString(this, false, 0);
    }
}
