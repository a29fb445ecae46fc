/*
 * Turns an instance's placement and world transform into either a short comma-separated phrase or
 * a JSON object. The readable path calls EnsureKeywordPlacementFields first. It then joins up to
 * three pieces in a fixed order: a support-placement phrase, the non-zero rotation angles, and a
 * non-unit scale. Any piece that comes back empty is dropped. The support phrase is built by one
 * of three builders chosen by SupportModeCode, and each builder starts from a base clause and adds
 * optional clauses through shared Append helpers that write into one list. The JSON path flattens
 * every field, including WorldPosition, which the readable text never shows.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ElvoLia;
using ElvoLia.Interactors.Commands;
using UnityEngine;

namespace ElvoLia
{
    internal static class InstanceVisualGeometryDataPrinter
    {
        /// <summary>
        /// Returns an empty string for a null instance. A null settings is replaced by a default
        /// one, so every helper below can read FloatDecimals. Because empty pieces are skipped, an
        /// instance with no support, zero angles and unit scale yields an empty string with no
        /// stray separators.
        /// </summary>
        internal static string PrintDataReadable(InstanceVisualGeometryData instance,
            ContextGroupRenderingSettings settings = null)
        {
            if (instance == null)
                return string.Empty;

            if (settings == null)
                settings = new ContextGroupRenderingSettings();

            // Called before any field is read, here and in BuildDataJSON. Any field read moved
            // above this call would see values from before it ran.
            instance.EnsureKeywordPlacementFields();

            List<string> parts = new List<string>();

            string supportPlacementReadable = PrintSupportPlacementReadable(instance, settings);
            if (!string.IsNullOrEmpty(supportPlacementReadable))
                parts.Add(supportPlacementReadable);

            string worldRotationReadable = PrintWorldRotationReadable(instance, settings);
            if (!string.IsNullOrEmpty(worldRotationReadable))
                parts.Add(worldRotationReadable);

            string worldScaleReadable = PrintWorldScaleReadable(instance, settings);
            if (!string.IsNullOrEmpty(worldScaleReadable))
                parts.Add(worldScaleReadable);

            return string.Join(", ", parts);
        }

        /// <summary>
        /// Indented text of BuildDataJSON; a null instance prints the defaults of a new
        /// InstanceVisualGeometryData.
        /// </summary>
        internal static string PrintDataJSON(InstanceVisualGeometryData instance)
        {
            return BuildDataJSON(instance).ToString(Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// A null instance is swapped for a fresh default, so the result always carries the same
        /// keys, and a null SupportSurfaceObjectID is written as an empty string. Codes and offsets
        /// are written as plain values and vectors go through KnowledgeJsonValuePrinter. The
        /// reference, margin, gap and face-target wrappers are serialized whole with
        /// JToken.FromObject rather than reduced to their Value.
        /// </summary>
        internal static JObject BuildDataJSON(InstanceVisualGeometryData instance)
        {
            if (instance == null)
                instance = new InstanceVisualGeometryData();

            instance.EnsureKeywordPlacementFields();

            return new JObject
            {
                ["hasSupportPlacement"] = instance.HasSupportPlacement,
                ["supportSurfaceObjectID"] = instance.SupportSurfaceObjectID ?? string.Empty,
                ["supportPlacementFrameCode"] = instance.SupportPlacementFrameCode,
                ["supportPositionDirectionCode"] = instance.SupportPositionDirectionCode,
                ["supportShiftXZ"] = KnowledgeJsonValuePrinter.BuildVector2Json(instance.SupportShiftXZ),

                ["supportModeCode"] = instance.SupportModeCode,
                ["placementExpressionCode"] = instance.PlacementExpressionCode,
                ["placementReferenceObjectID"] =
                    JToken.FromObject(instance.PlacementReferenceObjectID),
                ["margin"] = JToken.FromObject(instance.Margin),
                ["gap"] = JToken.FromObject(instance.Gap),
                ["faceTargetObjectID"] = JToken.FromObject(instance.FaceTargetObjectID),
                ["againstContactSideCode"] = instance.AgainstContactSideCode,
                ["againstFaceDirectionCode"] = instance.AgainstFaceDirectionCode,
                ["againstAreaDirectionCode"] = instance.AgainstAreaDirectionCode,
                ["heightOffsetY"] = instance.HeightOffsetY,

                ["worldPosition"] = KnowledgeJsonValuePrinter.BuildVector3Json(instance.WorldPosition),
                ["worldRotationEuler"] = KnowledgeJsonValuePrinter.BuildVector3Json(instance.WorldRotationEuler),
                ["worldScale"] = KnowledgeJsonValuePrinter.BuildVector3Json(instance.WorldScale)
            };
        }

        /// <summary>
        /// Needs both HasSupportPlacement and a non-blank SupportSurfaceObjectID; without either,
        /// no support phrase is printed in any mode. Mode 2 prints an "at" phrase and mode 3 an
        /// "against" phrase, while 0 or any unlisted code falls back to the "on" phrase.
        /// </summary>
        private static string PrintSupportPlacementReadable(
            InstanceVisualGeometryData instance,
            ContextGroupRenderingSettings settings)
        {
            if (!instance.HasSupportPlacement || string.IsNullOrWhiteSpace(instance.SupportSurfaceObjectID))
                return string.Empty;

            switch (instance.SupportModeCode)
            {
                case 2:
                    return PrintAtReadable(instance, settings);
                case 3:
                    return PrintAgainstReadable(instance, settings);
                case 0:
                default:
                    return PrintOnReadable(instance, settings);
            }
        }

        /// <summary>
        /// Builds the "on" phrase from the trimmed support ID and the direction label, and drops
        /// the whole phrase if that label does not resolve. Clauses follow a fixed order: base,
        /// margin, gap, shifts, height, face. Example: support " Desk " becomes "Desk"; with
        /// direction label L, expression 3, enabled reference "Lamp", enabled gap g and shift (0,
        /// -1) in frame 2, the result is "on Desk L of Lamp, gap g, shift back 1", plus a margin
        /// clause if Margin is enabled.
        /// </summary>
        private static string PrintOnReadable(
            InstanceVisualGeometryData instance,
            ContextGroupRenderingSettings settings)
        {
            string supportLiteral = instance.SupportSurfaceObjectID.Trim();
            string positionDirectionText = PrintDirectionReadable(instance.SupportPositionDirectionCode);
            if (string.IsNullOrEmpty(positionDirectionText))
                return string.Empty;

            string baseClause = "on " + supportLiteral + " " + positionDirectionText;
            bool includeGapClause = false;

            // Expression 2 rewords the clause to "along" only when IsAlongDirection accepts the
            // direction code; otherwise the plain clause stays. Expression 3 needs an enabled,
            // non-blank reference, and only then is the gap clause allowed. Any other expression
            // keeps the plain clause and prints no gap.
            switch (instance.PlacementExpressionCode)
            {
                case 2:
                    if (IsAlongDirection(instance.SupportPositionDirectionCode))
                        baseClause = "on " + supportLiteral + " along " + positionDirectionText;
                    break;

                case 3:
                {
                    string referenceObjectID = EnabledStringValue(instance.PlacementReferenceObjectID);
                    if (!string.IsNullOrWhiteSpace(referenceObjectID))
                    {
                        baseClause = "on " + supportLiteral + " " + positionDirectionText + " of " + referenceObjectID.Trim();
                        includeGapClause = true;
                    }
                }
                    break;
            }

            List<string> clauses = new List<string>
            {
                baseClause
            };

            // Margin is considered for every "on" phrase; the "at" and "against" builders never
            // print it.
            AppendMarginClause(clauses, instance, settings);

            if (includeGapClause)
                AppendGapClause(clauses, instance, settings);

            AppendShiftClausesReadable(clauses, instance.SupportPlacementFrameCode, instance.SupportShiftXZ, settings);
            AppendHeightOffsetClause(clauses, instance, settings);
            AppendFaceClause(clauses, instance);

            return string.Join(", ", clauses);
        }
        
        /// <summary>
        /// Builds the "at" phrase, which always names a reference. The reference is an enabled,
        /// non-blank PlacementReferenceObjectID, or else the support ID itself, so with no
        /// reference the text reads "at S L of S". Gap is always considered here and margin never
        /// is, and an unresolved direction label drops the phrase.
        /// </summary>
        private static string PrintAtReadable(
            InstanceVisualGeometryData instance,
            ContextGroupRenderingSettings settings)
        {
            string supportLiteral = instance.SupportSurfaceObjectID.Trim();
            string positionDirectionText = PrintDirectionReadable(instance.SupportPositionDirectionCode);
            if (string.IsNullOrEmpty(positionDirectionText))
                return string.Empty;

            string referenceLiteral = EnabledStringValue(instance.PlacementReferenceObjectID);
            if (string.IsNullOrWhiteSpace(referenceLiteral))
                referenceLiteral = supportLiteral;

            List<string> clauses = new List<string>
            {
                "at " + supportLiteral + " " + positionDirectionText + " of " + referenceLiteral.Trim()
            };

            AppendGapClause(clauses, instance, settings);
            AppendShiftClausesReadable(clauses, instance.SupportPlacementFrameCode, instance.SupportShiftXZ, settings);
            AppendHeightOffsetClause(clauses, instance, settings);
            AppendFaceClause(clauses, instance);

            return string.Join(", ", clauses);
        }
        
        /// <summary>
        /// Builds the "against" phrase, which never drops out for a missing label. An "unknown"
        /// contact side becomes "back" and an unresolved face direction becomes "front". The area
        /// direction is appended only when it resolves and is not "center", and this mode adds no
        /// margin or gap clauses. Example: unknown side, unresolved face label, area "center" and
        /// support "Wall" give "back against Wall front".
        /// </summary>
        private static string PrintAgainstReadable(
            InstanceVisualGeometryData instance,
            ContextGroupRenderingSettings settings)
        {
            string supportLiteral = instance.SupportSurfaceObjectID.Trim();
            string contactSide = Execution.SideLabels.GetSideLabel(instance.AgainstContactSideCode);
            if (contactSide == "unknown")
                contactSide = "back";
            
            string faceDirectionText = PrintDirectionReadable(instance.AgainstFaceDirectionCode);
            if (string.IsNullOrEmpty(faceDirectionText))
                faceDirectionText = "front";
            
            string areaDirectionText = PrintDirectionReadable(instance.AgainstAreaDirectionCode);
            
            string baseClause = contactSide + " against " + supportLiteral + " " + faceDirectionText;
            if (!string.IsNullOrEmpty(areaDirectionText) && areaDirectionText != "center")
                baseClause += " " + areaDirectionText;

            List<string> clauses = new List<string>
            {
                baseClause
            };
            
            AppendShiftClausesReadable(clauses, instance.SupportPlacementFrameCode, instance.SupportShiftXZ, settings);
            AppendHeightOffsetClause(clauses, instance, settings);
            AppendFaceClause(clauses, instance);

            return string.Join(", ", clauses);
        }

        /// <summary>
        /// Folds each Euler angle into (-180, 180] and prints yaw, pitch and roll in that order,
        /// skipping any angle near zero. Yaw is left out, even when non-zero, whenever a face
        /// target is enabled, the support mode is 3 or the placement expression is 2; pitch and
        /// roll have no such rule. Example: Euler (0, 270, 0) with none of those set folds 270 to
        /// -90 and prints "yaw -90", formatted per FloatDecimals.
        /// </summary>
        private static string PrintWorldRotationReadable(
            InstanceVisualGeometryData instance,
            ContextGroupRenderingSettings settings)
        {
            float yawDegrees =
                VisualGeometryDataPrinter.NormalizeAngleToSignedDegrees(instance.WorldRotationEuler.y);

            float pitchDegrees =
                VisualGeometryDataPrinter.NormalizeAngleToSignedDegrees(instance.WorldRotationEuler.x);

            float rollDegrees =
                VisualGeometryDataPrinter.NormalizeAngleToSignedDegrees(instance.WorldRotationEuler.z);

            bool hasContextualFacingSemantics =
                IsEnabled(instance.FaceTargetObjectID)
                || instance.SupportModeCode == 3
                || instance.PlacementExpressionCode == 2;

            List<string> parts = new List<string>(3);

            if (!hasContextualFacingSemantics &&
                !VisualGeometryDataPrinter.IsNearZero(yawDegrees))
            {
                parts.Add("yaw " + ContextGroupRenderingSettings.FormatFloat(yawDegrees, settings.FloatDecimals));
            }

            if (!VisualGeometryDataPrinter.IsNearZero(pitchDegrees))
            {
                parts.Add("pitch " + ContextGroupRenderingSettings.FormatFloat(pitchDegrees, settings.FloatDecimals));
            }

            if (!VisualGeometryDataPrinter.IsNearZero(rollDegrees))
            {
                parts.Add("roll " + ContextGroupRenderingSettings.FormatFloat(rollDegrees, settings.FloatDecimals));
            }

            return string.Join(", ", parts);
        }

        /// <summary>
        /// Prints nothing when all three axes are within epsilon of 1. Once any axis differs, all
        /// three are printed with their signs kept, so (1, 2, -1) gives scale=(1, 2, -1).
        /// </summary>
        private static string PrintWorldScaleReadable(
            InstanceVisualGeometryData instance,
            ContextGroupRenderingSettings settings)
        {
            Vector3 worldScale = instance.WorldScale;

            if (VisualGeometryDataPrinter.IsNearOne(worldScale.x)
                && VisualGeometryDataPrinter.IsNearOne(worldScale.y)
                && VisualGeometryDataPrinter.IsNearOne(worldScale.z))
            {
                return string.Empty;
            }

            return "scale=(" +
                   ContextGroupRenderingSettings.FormatFloat(worldScale.x, settings.FloatDecimals) +
                   ", " +
                   ContextGroupRenderingSettings.FormatFloat(worldScale.y, settings.FloatDecimals) +
                   ", " +
                   ContextGroupRenderingSettings.FormatFloat(worldScale.z, settings.FloatDecimals) +
                   ")";
        }

        /// <summary>
        /// Requires a non-null, enabled Margin; a disabled margin prints nothing whatever its Value
        /// holds.
        /// </summary>
        private static void AppendMarginClause(
            List<string> clauses,
            InstanceVisualGeometryData instance,
            ContextGroupRenderingSettings settings)
        {
            if (!IsEnabled(instance.Margin))
                return;

            clauses.Add("margin " + ContextGroupRenderingSettings.FormatFloat(instance.Margin.Value, settings.FloatDecimals));
        }

        /// <summary>
        /// Same rule as the margin clause, applied to Gap; callers decide whether a gap may appear
        /// at all.
        /// </summary>
        private static void AppendGapClause(
            List<string> clauses,
            InstanceVisualGeometryData instance,
            ContextGroupRenderingSettings settings)
        {
            if (!IsEnabled(instance.Gap))
                return;

            clauses.Add("gap " + ContextGroupRenderingSettings.FormatFloat(instance.Gap.Value, settings.FloatDecimals));
        }

        /// <summary>
        /// Skips offsets within epsilon of zero. A positive offset reads "raise n"; a negative one
        /// reads "lower n", with the sign carried by the word, so -0.25 prints "lower" followed by
        /// 0.25.
        /// </summary>
        private static void AppendHeightOffsetClause(
            List<string> clauses,
            InstanceVisualGeometryData instance,
            ContextGroupRenderingSettings settings)
        {
            if (VisualGeometryDataPrinter.IsNearZero(instance.HeightOffsetY))
                return;

            if (instance.HeightOffsetY > 0f)
            {
                clauses.Add("raise " +
                            ContextGroupRenderingSettings.FormatFloat(instance.HeightOffsetY, settings.FloatDecimals));
            }
            else
            {
                clauses.Add("lower " +
                            ContextGroupRenderingSettings.FormatFloat(Math.Abs(instance.HeightOffsetY), settings.FloatDecimals));
            }
        }

        /// <summary>
        /// Adds "face" and the trimmed target only when the wrapper is enabled and its value is not
        /// blank; every builder calls this last.
        /// </summary>
        private static void AppendFaceClause(
            List<string> clauses,
            InstanceVisualGeometryData instance)
        {
            string faceTargetObjectID = EnabledStringValue(instance.FaceTargetObjectID);
            if (string.IsNullOrWhiteSpace(faceTargetObjectID))
                return;

            clauses.Add("face " + faceTargetObjectID.Trim());
        }

        /// <summary>
        /// Shift x and the vector's y, which is printed as the Z direction, each add their own
        /// clause, x first, and a near-zero component adds none. The sign picks the word and the
        /// absolute value is printed. Frame code 2 uses right/left/front/back, and every other
        /// frame code uses east/west/north/south. Example: shift (-1.5, 2) in frame 0 gives "shift
        /// west 1.5", then "shift north 2".
        /// </summary>
        private static void AppendShiftClausesReadable(
            List<string> clauses,
            int frameCode,
            Vector2 shift,
            ContextGroupRenderingSettings settings)
        {
            if (!VisualGeometryDataPrinter.IsNearZero(shift.x))
            {
                if (shift.x > 0f)
                {
                    clauses.Add("shift " + PrintPositiveXDirectionText(frameCode) + " " +
                                ContextGroupRenderingSettings.FormatFloat(shift.x, settings.FloatDecimals));
                }
                else
                {
                    clauses.Add("shift " + PrintNegativeXDirectionText(frameCode) + " " +
                                ContextGroupRenderingSettings.FormatFloat(Math.Abs(shift.x), settings.FloatDecimals));
                }
            }

            if (!VisualGeometryDataPrinter.IsNearZero(shift.y))
            {
                if (shift.y > 0f)
                {
                    clauses.Add("shift " + PrintPositiveZDirectionText(frameCode) + " " +
                                ContextGroupRenderingSettings.FormatFloat(shift.y, settings.FloatDecimals));
                }
                else
                {
                    clauses.Add("shift " + PrintNegativeZDirectionText(frameCode) + " " +
                                ContextGroupRenderingSettings.FormatFloat(Math.Abs(shift.y), settings.FloatDecimals));
                }
            }
        }

        /// <summary>
        /// Only these eight codes allow the "along" wording in the "on" phrase; any other code
        /// keeps the plain form.
        /// </summary>
        private static bool IsAlongDirection(int directionCode)
        {
            switch (directionCode)
            {
                case 101:
                case 102:
                case 103:
                case 104:
                case 201:
                case 202:
                case 203:
                case 204:
                    return true;

                default:
                    return false;
            }
        }

        private static bool IsEnabled(FloatC value)
        {
            return value != null && value.Enabled;
        }

        private static bool IsEnabled(StringC value)
        {
            return value != null && value.Enabled;
        }

        /// <summary>
        /// Collapses a null wrapper, a disabled wrapper and a null Value into the same empty
        /// string, so callers only need a blank check.
        /// </summary>
        private static string EnabledStringValue(StringC value)
        {
            if (value == null || !value.Enabled)
                return string.Empty;

            return value.Value ?? string.Empty;
        }
        
        /// <summary>
        /// An "unknown" label from the lookup becomes empty, which every caller reads as "no
        /// direction".
        /// </summary>
        private static string PrintDirectionReadable(int directionCode)
        {
            string value = Execution.LabelKeys.GetLabelText(directionCode);
            return value == "unknown" ? string.Empty : value;
        }
        
        /// <summary>
        /// Frame 2 maps to "right" and any other frame to "east"; the three helpers below follow
        /// the same split.
        /// </summary>
        private static string PrintPositiveXDirectionText(int frameCode)
        {
            return frameCode == 2 ? "right" : "east";
        }

        private static string PrintNegativeXDirectionText(int frameCode)
        {
            return frameCode == 2 ? "left" : "west";
        }

        private static string PrintPositiveZDirectionText(int frameCode)
        {
            return frameCode == 2 ? "front" : "north";
        }

        private static string PrintNegativeZDirectionText(int frameCode)
        {
            return frameCode == 2 ? "back" : "south";
        }
    }
}
