using Newtonsoft.Json;
using static UnityEngine.ParticleSystem;
using App.Config;
using App.Factories;
using ElvoLia.Tickets;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Describes one trigger collider by index. It either removes that collider or binds a
    /// Component resolved from a reference path to it; the twin of PlaneModification.
    /// </summary>
    [System.Serializable]
    internal class ColliderModification
    {
        [JsonProperty("deleteThisTransform_CLM")]
        [SerializeField]
        internal BoolC deleteThisTransform;

        [JsonProperty("transformRefPath_CLM")]
        [SerializeField]
        internal StringC transformRefPath;

        internal ColliderModification()
        {
            deleteThisTransform = new BoolC(false, false);
            transformRefPath = new StringC(false, null);
        }

        internal ColliderModification(ColliderModification other)
        {
            deleteThisTransform = new BoolC(other.deleteThisTransform);
            transformRefPath = new StringC(other.transformRefPath);
        }

        [JsonConstructor]
        internal ColliderModification(
            [JsonProperty("deleteThisTransform_CLM")] BoolC deleteThisTransform,
            [JsonProperty("transformRefPath_CLM")] StringC transformRefPath)
        {
            this.deleteThisTransform = deleteThisTransform;
            this.transformRefPath = transformRefPath;
        }

        /// <summary>
        /// Returns false only when the path's target cannot be found or something throws. An index
        /// past the end appends the collider; a delete past the end does nothing.
        /// </summary>
        internal bool Apply(TriggerModule triggerModule, NimbleRegistry registry, int index)
        {
            try
            {
                if (deleteThisTransform.Enabled && deleteThisTransform.Value && !transformRefPath.Enabled)
                {
                    if (index < triggerModule.colliderCount)
                    {
                        triggerModule.RemoveCollider(index);
                    }

                    return true;
                }
                else if (transformRefPath.Enabled && !string.IsNullOrWhiteSpace(transformRefPath.Value))
                {
                    GameObject target = ParticleSystemUtils.ResolveTargetFromRefPath(registry, transformRefPath.Value);

                    if (target == null)
                    {
                        return false;
                    }

                    Component collider = ObjectPathAccessor.ResolveObjectAtPath(
                        registry,
                        target,
                        transformRefPath.Value,
                        Direction.Forward) as Component;
                    if (collider != null)
                    {
                        if (index < triggerModule.colliderCount)
                        {
                            triggerModule.SetCollider(index, collider);
                        }
                        else
                        {
                            triggerModule.AddCollider(collider);
                        }
                    }
                }

                return true;
            }
            catch (System.Exception exception)
            {
                TicketProcessing.Logger.LogNote(exception.ToString());
                return false;
            }
        }

        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
}
