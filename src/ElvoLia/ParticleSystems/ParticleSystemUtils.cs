/*
 * Resolves particle-system targets from reference paths and keeps three-axis curve settings in one
 * shared curve mode. ResolveTargetFromRefPath turns a dotted reference into a GameObject through
 * the NimbleRegistry. ApplyMinMaxCurve3D takes each disabled axis from its current curve and asks
 * PickSharedMinMaxCurveMode for the most general mode among the three. It then converts each axis
 * with EnsureMinMaxCurveMode and writes all three through the supplied setters.
 */
using ElvoLia.Tickets;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    internal class ParticleSystemUtils
    {
        internal static GameObject ResolveTargetFromRefPath(NimbleRegistry registry, string refPath)
        {
            if (string.IsNullOrWhiteSpace(refPath))
            {
                return null;
            }
        
            // Only the text before the first dot is used as the object ID, e.g. "id7.a.b" gives
            // "id7"; a path with no dot is used whole.
            var objID = refPath.Split('.')[0];
        
            var target = registry.FindGameObject(objID, App.Factories.Direction.Neutral);
            if (target == null)
            {
                TicketProcessing.Logger.LogNote("ParticleSystemUtils, ResolveTargetFromRefPath: Could not find target gameobject with id: " + objID + " from Registry");
            }
            return target;
        }
        
        /// <summary>
        /// Picks the most general mode among the enabled curves, checked in the order TwoCurves,
        /// Curve, TwoConstants, Constant. Example: a Constant, b Curve and c TwoConstants, all
        /// enabled, gives Curve; with nothing enabled the result is Constant.
        /// </summary>
        internal static ParticleSystemCurveMode PickSharedMinMaxCurveMode(
            bool aEnabled,
            ParticleSystem.MinMaxCurve a,
            bool bEnabled,
            ParticleSystem.MinMaxCurve b,
            bool cEnabled,
            ParticleSystem.MinMaxCurve c)
        {
            if ((aEnabled && a.mode == ParticleSystemCurveMode.TwoCurves) ||
                (bEnabled && b.mode == ParticleSystemCurveMode.TwoCurves) ||
                (cEnabled && c.mode == ParticleSystemCurveMode.TwoCurves))
            {
                return ParticleSystemCurveMode.TwoCurves;
            }
        
            if ((aEnabled && a.mode == ParticleSystemCurveMode.Curve) ||
                (bEnabled && b.mode == ParticleSystemCurveMode.Curve) ||
                (cEnabled && c.mode == ParticleSystemCurveMode.Curve))
            {
                return ParticleSystemCurveMode.Curve;
            }
        
            if ((aEnabled && a.mode == ParticleSystemCurveMode.TwoConstants) ||
                (bEnabled && b.mode == ParticleSystemCurveMode.TwoConstants) ||
                (cEnabled && c.mode == ParticleSystemCurveMode.TwoConstants))
            {
                return ParticleSystemCurveMode.TwoConstants;
            }
        
            return ParticleSystemCurveMode.Constant;
        }
        
        /// <summary>
        /// Converts a curve by sampling it only at times 0 and 1. Constant keeps the value at 0,
        /// and TwoConstants uses it for both bounds. Curve gets a straight two-key curve from the 0
        /// value to the 1 value with multiplier 1, and TwoCurves uses that curve for both bounds.
        /// Any shape between the ends is lost; a curve already in the mode comes back untouched.
        /// </summary>
        internal static ParticleSystem.MinMaxCurve EnsureMinMaxCurveMode(
            ParticleSystem.MinMaxCurve curve,
            ParticleSystemCurveMode mode)
        {
            if (curve.mode == mode)
            {
                return curve;
            }
        
            switch (mode)
            {
                case ParticleSystemCurveMode.Constant:
                {
                    var t0 = curve.Evaluate(0.0f);
                    return new ParticleSystem.MinMaxCurve(t0);
                }
                case ParticleSystemCurveMode.TwoConstants:
                {
                    var t0 = curve.Evaluate(0.0f);
                    return new ParticleSystem.MinMaxCurve(t0, t0);
                }
                case ParticleSystemCurveMode.Curve:
                {
                    var t0 = curve.Evaluate(0.0f);
                    var t1 = curve.Evaluate(1.0f);
                    return new ParticleSystem.MinMaxCurve(
                        1.0f,
                        new AnimationCurve(new Keyframe(0.0f, t0), new Keyframe(1.0f, t1)));
                }
                case ParticleSystemCurveMode.TwoCurves:
                {
                    var t0 = curve.Evaluate(0.0f);
                    var t1 = curve.Evaluate(1.0f);
                    var animCurve = new AnimationCurve(new Keyframe(0.0f, t0), new Keyframe(1.0f, t1));
                    return new ParticleSystem.MinMaxCurve(
                        1.0f,
                        animCurve,
                        animCurve);
                }
                default:
                    return curve;
            }
        }

        internal static void ApplyMinMaxCurve3D(
            bool xEnabled,
            ParticleSystem.MinMaxCurve xValue,
            ParticleSystem.MinMaxCurve currentX,
            System.Action<ParticleSystem.MinMaxCurve> setX,
            bool yEnabled,
            ParticleSystem.MinMaxCurve yValue,
            ParticleSystem.MinMaxCurve currentY,
            System.Action<ParticleSystem.MinMaxCurve> setY,
            bool zEnabled,
            ParticleSystem.MinMaxCurve zValue,
            ParticleSystem.MinMaxCurve currentZ,
            System.Action<ParticleSystem.MinMaxCurve> setZ)
        {
            // Nothing is written when no axis is enabled; otherwise all three setters are called,
            // disabled axes included.
            if (!xEnabled && !yEnabled && !zEnabled)
            {
                return;
            }

            var effectiveX = xEnabled ? xValue : currentX;
            var effectiveY = yEnabled ? yValue : currentY;
            var effectiveZ = zEnabled ? zValue : currentZ;

            // All three are passed as enabled so disabled axes, through their current curves, also
            // decide the shared mode. Example: x enabled as Curve, y disabled and currently
            // Constant, z enabled as Constant gives Curve, and y is rewritten as a flat curve at
            // its current value.
            var mode = PickSharedMinMaxCurveMode(
                true, effectiveX,
                true, effectiveY,
                true, effectiveZ);

            setX(EnsureMinMaxCurveMode(effectiveX, mode));
            setY(EnsureMinMaxCurveMode(effectiveY, mode));
            setZ(EnsureMinMaxCurveMode(effectiveZ, mode));
        }
    }
}
