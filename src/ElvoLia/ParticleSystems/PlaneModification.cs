/*
 * Describes one plane slot of a particle system's collision module, either removing the plane at
 * that slot or filling it with a Transform found by a reference path. Apply receives the collision
 * module, a registry used to resolve paths, and the slot index from the caller. The path is first
 * resolved to a target GameObject, then walked forward from that target to reach the Transform,
 * and the result either replaces the plane at the index or is appended. Failures to find the
 * target report false, while failures to reach a Transform are only logged.
 */
using Newtonsoft.Json;
using static UnityEngine.ParticleSystem;
using UnityEngine.Serialization;
using App.Config;
using App.Factories;
using ElvoLia.Tickets;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class PlaneModification 
    {
        /// <summary>
        /// Only acts when both its Enabled flag and its value are true, and only when no reference
        /// path is enabled; an enabled path takes precedence over deletion.
        /// </summary>
        [JsonProperty("deleteThisTransform_PM")]
        [SerializeField]
        internal BoolC deleteThisTransform;

        /// <summary>
        /// The path is resolved twice: once through the registry to find a target GameObject, then
        /// from that target to the object it names.
        /// </summary>
        [JsonProperty("transformRefPath_PM")]
        [SerializeField]
        internal StringC transformRefPath;

        /// <summary>
        /// Both wrappers start disabled, so Apply on a fresh instance changes no plane and returns
        /// true.
        /// </summary>
        internal PlaneModification()
        {
            deleteThisTransform = new BoolC(false, false);
            transformRefPath = new StringC(false, null);
        }

        internal PlaneModification(PlaneModification other)
        {
            deleteThisTransform = new BoolC(other.deleteThisTransform);
            transformRefPath = new StringC(other.transformRefPath);
        }

        [JsonConstructor]
        internal PlaneModification(
            [JsonProperty("deleteThisTransform_PM")] BoolC deleteThisTransform, 
            [JsonProperty("transformRefPath_PM")] StringC transformRefPath)
        {
            this.deleteThisTransform = deleteThisTransform;
            this.transformRefPath = transformRefPath;
        }
        /// <summary>
        /// Returns false only when the path's target cannot be found or the outer block throws; a
        /// missing Transform or an exception while resolving it is logged and still yields true.
        /// </summary>
        internal bool Apply(CollisionModule collisionModule, NimbleRegistry registry, int index)
        {
            try
            {
                // For example with deletion enabled and true but the path also enabled, this
                // branch is skipped and the path branch runs instead.
                if (deleteThisTransform.Enabled && deleteThisTransform.Value && !transformRefPath.Enabled)
                {
                    // An index past the current plane count removes nothing but still returns
                    // true.
                    if (index < collisionModule.planeCount)
                    {
                        collisionModule.RemovePlane(index);
                    }
                    
                    return true;
                    
                } else if (transformRefPath.Enabled && !string.IsNullOrWhiteSpace(transformRefPath.Value))
                {
                    // A blank or whitespace path never reaches here, so resolution always has text
                    // to work with.
                    GameObject target = ParticleSystemUtils.ResolveTargetFromRefPath(registry, transformRefPath.Value);

                    if (target == null)
                    {
                        TicketProcessing.Logger.LogDetail("Could not find target object for ParticleSystem Collision module's plane property");
                        TicketProcessing.Logger.LogDetail($"refPath was: {transformRefPath}");
                        return false;
                    }

                    // Exceptions from walking the path are caught here and only logged, so they do
                    // not turn the result into false.
                    try
                    {
                        object transform = ObjectPathAccessor.ResolveObjectAtPath(
                            registry, 
                            target, 
                            transformRefPath.Value,
                            Direction.Forward);
                        // The cast yields null for any object that is not a Transform, and Unity's
                        // comparison also treats a destroyed Transform as null.
                        if ((transform as Transform) != null)
                        {
                            if (index < collisionModule.planeCount)
                            {
                                collisionModule.SetPlane(index, (transform as Transform));
                            }
                            else
                            {
                                // The new plane is appended at the end rather than placed at
                                // index; with one plane and index 3, it lands in slot 1.
                                collisionModule.AddPlane((transform as Transform));
                            }
                        }
                        else
                        {
                            // The result still returns true after this log, so the caller cannot
                            // tell from the return value that no plane was set.
                            TicketProcessing.Logger.LogDetail("ComponentInteractor could not get Transform for ParticleSystem " +
                                                       "Collision module's plane property");
                            TicketProcessing.Logger.LogDetail($"target was: {target.name} and refPath: {transformRefPath}");
                        }

                    }
                    catch (System.Exception error)
                    {
                        TicketProcessing.Logger.LogDetail("Exception occurred when trying to get Transform for " +
                                                   "ParticleSystem Collision module's plane property " + error.ToString());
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
