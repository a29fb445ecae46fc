using App.AssetPaths;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using System;
using UnityEditor;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Describes one entry of a texture-sheet animation, addressed by index. It can delete that
    /// entry or set its sprite from a registry id.
    /// </summary>
    [Serializable]
    internal class SpriteModification
    {
        //Serialized fields
        [JsonProperty("deleteThisSprite_SM"), SerializeField] internal BoolC deleteThisSprite;
        [JsonProperty("spriteId_SM"), SerializeField] internal StringC spriteId;

        #region Constructors
        /// <summary>
        /// Both settings start disabled, so a fresh instance does nothing when applied.
        /// </summary>
        internal SpriteModification()
        {
            deleteThisSprite = new BoolC(false, false);
            spriteId = new StringC(false, null);
        }

        internal SpriteModification(SpriteModification other)
        {
            deleteThisSprite = new BoolC(other.deleteThisSprite);
            spriteId = new StringC(other.spriteId);
        }

        [JsonConstructor]
        internal SpriteModification([JsonProperty("deleteThisSprite_SM")] BoolC deleteThisSprite, [JsonProperty("spriteId_SM")] StringC spriteId)
        {
            this.deleteThisSprite = deleteThisSprite;
            this.spriteId = spriteId;
        }
        #endregion Constructors

        #region Apply
        //Apply a SpriteModification. Accepts a null registry, which prevents the spriteId modifier from doing anything
        internal bool Apply(ParticleSystem.TextureSheetAnimationModule textureSheetAnimationModule, int index, NimbleRegistry registry)
        {
            try
            {
                // Deleting returns at once, so an enabled spriteId on the same object is ignored.
                // Entries after index move down by one, so callers running several deletes in
                // ascending order will hit shifted positions.
                if (deleteThisSprite.Enabled && deleteThisSprite.Value) //first, see if this sprite should be deleted from the texture sheet. If it deletes then everything else is pretty irrelevant
                {
                    if (index >= 0 && index < textureSheetAnimationModule.spriteCount)
                    {
                        textureSheetAnimationModule.RemoveSprite(index);
                        return true;
                    }
                    Logger.LogDetail("SpriteModification has deleteThisSprite true but index is out of bounds");
                    return false;
                }

                // Failures to look up or load the sprite are only logged and still return true.
                // Only a bad delete index or an exception returns false.
                if (spriteId.Enabled && !string.IsNullOrWhiteSpace(spriteId.Value)) //If we want to change the sprite at all, then spriteId must hold a value
                {
                    // This only logs. The null-conditional lookup below then gives a null entry,
                    // so the change is skipped.
                    if (registry == null)
                    {
                        Logger.LogDetail("SpriteModification.Apply: NimbleRegistry is null");
                    }

                    NimbleRegistryEntry registryEntry = registry?.GetFileById(spriteId.Value); //look up the registry entry
                    if (registryEntry == null)
                    {
                        Logger.LogDetail("SpriteModification.Apply: Could not find sprite with id " + spriteId.Value + " in NimbleRegistry");
                    }
                    else
                    {
                        Sprite sprite = AssetDatabase.LoadAssetAtPath<Sprite>(AssetPathManager.ToAssetPath(registryEntry.FullFilePath)); //load the new sprite from disk
                        if (sprite == null)
                        {
                            Logger.LogDetail("SpriteModification.Apply: Could not load Sprite at path " + registryEntry.FullFilePath);
                        }
                        else
                        {
                            //If the index is within the range of the sprite count, then we should replace the sprite at that index
                            if (index < textureSheetAnimationModule.spriteCount)
                            {
                                // A negative index also reaches this branch, because only the
                                // upper bound is checked here. Any exception it raises is logged
                                // and returns false.
                                textureSheetAnimationModule.SetSprite(index, sprite);
                            }
                            //If the index is exactly outside the bounds of the sprite count, then we should add a new sprite to the end of the array
                            else if (index == textureSheetAnimationModule.spriteCount)
                            {
                                // Appending works only at exactly spriteCount. An index past that
                                // is skipped silently and still returns true.
                                textureSheetAnimationModule.AddSprite(sprite); //The size changes by 1
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogNote(e.ToString());
                return false;
            }
            return true;
        }
        #endregion Apply

        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
}
