/*
 * Turns JSON payload strings into command objects, one Create method per operation, each keyed by
 * an operation name from StringTable. Search, find-code and context-management payloads are parsed
 * by SearchArgumentParser, FindCodeService and CommandRequestParser, and the wrapper's Command is
 * passed through to the new command. Screenshot payloads are handled here: the RenderCommand is
 * deserialized and its Command must equal the operation, then targets, padding, output kind and
 * camera settings are defaulted, normalized and range-checked. Every validation failure throws
 * ArgumentException whose message starts with the payload prefix and the operation name.
 */
using System;
using System.Collections.Generic;
using ElvoLia.Interactors.Commands;
using Newtonsoft.Json;
using App.Factories;
using App.AssetPaths;
using Localization;

namespace App.Config
{
    internal static class CommandFactory
    {
        /// <summary>
        /// Deserializes and converts with the scene-search operation name, then builds the command
        /// with a fresh empty ObjectContextGroup and null as its fourth argument.
        /// </summary>
        internal static SearchScene CreateSceneSearch(string payload)
        {
            var wrapper = SearchArgumentParser.DeserializeSearchRequest(payload, StringTable.OpSearchScene());
            var args = SearchArgumentParser.ToSearchArguments(wrapper, StringTable.OpSearchScene());


            // The Result block is optional: a missing Params or Result gives an empty context name
            // and a collapse flag of false.
            var tag = wrapper.Params?.Result?.ContextName ?? string.Empty;
            var shared = wrapper.Params?.Result?.CollapseContext ?? false;

            return new SearchScene(wrapper.Command, args, new ObjectContextGroup(), null, tag, shared);
        }

        /// <summary>
        /// Validates the wrapper first, then builds the arguments; both steps get the same
        /// operation name so any error names the screenshot operation.
        /// </summary>
        internal static SceneScreenshot CreateSceneScreenshot(string payload)
        {
            var wrapper = _parseCameraWrapper(payload, StringTable.OpTakeScreenshot());
            var screenshotArguments = _toScreenshotArguments(wrapper, StringTable.OpTakeScreenshot());

            return new SceneScreenshot(wrapper.Command, screenshotArguments, new CaptureResult());
        }

        /// <summary>
        /// Unlike the scene and prefab searches, the files search reads only the context name from
        /// Result and has no collapse flag.
        /// </summary>
        internal static SearchFiles CreateFilesSearch(string payload)
        {
            var wrapper = SearchArgumentParser.DeserializeFilesSearchRequest(payload, StringTable.OpSearchFiles());
            var doc = SearchArgumentParser.ToFilesSearchArguments(wrapper, StringTable.OpSearchFiles());

            var tag = wrapper.Params?.Result?.ContextName ?? string.Empty;

            return new SearchFiles(wrapper.Command, doc, new FileContextGroup(), null, tag);
        }

        /// <summary>
        /// Follows the same steps as CreateSceneSearch, under the prefab-search operation name.
        /// </summary>
        internal static SearchPrefabs CreatePrefabsSearch(string payload)
        {
            var wrapper = SearchArgumentParser.DeserializeSearchRequest(payload, StringTable.OpSearchPrefabs());
            var args = SearchArgumentParser.ToSearchArguments(wrapper, StringTable.OpSearchPrefabs());

            var tag = wrapper.Params?.Result?.ContextName ?? string.Empty;
            var shared = wrapper.Params?.Result?.CollapseContext ?? false;

            return new SearchPrefabs(wrapper.Command, args, new ObjectContextGroup(), null, tag, shared);
        }

        /// <summary>
        /// Uses the same screenshot path as CreateSceneScreenshot, validated against the
        /// prefab-screenshot operation name.
        /// </summary>
        internal static PrefabsScreenshot CreatePrefabsScreenshot(string payload)
        {
            var wrapper = _parseCameraWrapper(payload, StringTable.OpTakeScreenshotOfPrefab());
            var screenshotArguments = _toScreenshotArguments(wrapper, StringTable.OpTakeScreenshotOfPrefab());

            return new PrefabsScreenshot(wrapper.Command, screenshotArguments, new CaptureResult());
        }

        /// <summary>
        /// FindCodeService both deserializes and converts, keyed by the find-code operation name.
        /// </summary>
        internal static FindCodeCommand CreateFindCode(string payload)
        {
            var wrapper = FindCodeService.DeserializeFindCodeRequest(payload, StringTable.OpFindCode());
            var args = FindCodeService.ToFindCodeArguments(wrapper, StringTable.OpFindCode());

            return new FindCodeCommand(wrapper.Command, args);
        }

        /// <summary>
        /// Builds a ManageSceneContextCommand from the envelope parsed under the
        /// manage-scene-context operation name.
        /// </summary>
        internal static ManageSceneContextCommand CreateObjectSearchCommand(string payload)
        {
            var wrapper = CommandRequestParser.DeserializeEnvelope(payload, StringTable.OpManageSceneContext());
            var doc = CommandRequestParser.BuildRequest(wrapper, StringTable.OpManageSceneContext());

            return new ManageSceneContextCommand(wrapper.Command, doc);
        }

        /// <summary>
        /// Parses strongly-typed payloads for screenshot operations and validates common invariants.
        /// </summary>
        private static RenderCommand _parseCameraWrapper(string payload, string operation)
        {
            // Json.NET errors on malformed JSON are not caught here; a literal null payload
            // deserializes to null and is rejected just below.
            var wrapper = JsonConvert.DeserializeObject<RenderCommand>(payload);

            if (wrapper == null)
            {
                throw new ArgumentException(StringTable.Payload() + operation + StringTable.MustNotBeNull());
            }

            // The check is ordinal and case-sensitive, so a payload naming any other operation is
            // refused before arguments are built.
            if (!string.Equals(wrapper.Command, operation, StringComparison.Ordinal))
            {
                throw new ArgumentException(StringTable.Payload() + operation + StringTable.OpMustBeInTheWrapper() + operation + StringTable.For());
            }

            return wrapper;
        }

        /// <summary>
        /// A missing Params block is accepted, and then every field takes its default.
        /// </summary>
        private static ScreenshotArguments _toScreenshotArguments(RenderCommand wrapper, string operation)
        {
            var args = wrapper.Params;
            // Missing targets are treated as an empty list, so the include list is never null.
            var include = _normalizeTopLevelInclude(args?.Targets != null ? args.Targets : new List<string>());
            // A missing padding becomes 1.2; NaN, infinities, zero and negatives are rejected,
            // while any positive finite value such as 0.5 passes.
            var recenterPaddingMultiplier = args?.Padding ?? 1.2f;
            if (!float.IsFinite(recenterPaddingMultiplier) || recenterPaddingMultiplier <= 0f)
            {
                throw new ArgumentException(StringTable.Payload() + operation + StringTable.SPaddingMultiplier());
            }

            // Without Params the kind is the Texture2D constant; otherwise Angle is trimmed and
            // lowercased, blank meaning Texture2D, and the result must match the allow-list below.
            var outputKind = args == null ? StringTable.Texture2D() : _normalizeOutputKind(args.Angle);
            if (!_isValidOutputKind(outputKind))
            {
                throw new ArgumentException(StringTable.Payload() + operation + StringTable.SOutputKind());
            }

            // A null settings object takes the defaults in _toScreenshotCameraSettings.
            var camera = _toScreenshotCameraSettings(args == null ? null : args.CameraSettings, operation);


            // A null Overlay, or a missing Params block, passes an empty overlay string.
            return new ScreenshotArguments(
                include,
                recenterPaddingMultiplier,
                outputKind,
                args != null ? args.Overlay ?? string.Empty : string.Empty,
                camera
            );
        }

        /// <summary>
        /// Unlike ArgumentNormalizer, whitespace-only entries are dropped before trimming and case
        /// is kept; duplicates are judged on the trimmed text, so ["A", " A", "a", ""] gives ["A",
        /// "a"].
        /// </summary>
        private static List<string> _normalizeTopLevelInclude(List<string> values)
        {
            List<string> normalized = new List<string>();
            if (values == null)
            {
                return normalized;
            }

            HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);
            for (int i = 0; i < values.Count; i++)
            {
                string raw = values[i];
                if (string.IsNullOrWhiteSpace(raw))
                {
                    continue;
                }

                string key = raw.Trim();
                if (!seen.Add(key))
                {
                    continue;
                }

                normalized.Add(key);
            }

            return normalized;
        }

        /// <summary>
        /// Returns the Texture2D constant for blank input, otherwise the trimmed, lowercased text
        /// that _isValidOutputKind then compares ordinally.
        /// </summary>
        private static string _normalizeOutputKind(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return StringTable.Texture2D();
            }

            return value.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Accepts only an exact ordinal match with one of seven StringTable constants.
        /// </summary>
        private static bool _isValidOutputKind(string value)
        {
            return string.Equals(value, StringTable.Texture2D(), StringComparison.Ordinal)
                   || string.Equals(value, StringTable.Texture2DArray(), StringComparison.Ordinal)
                   || string.Equals(value, StringTable.AfEngineUnit(), StringComparison.Ordinal)
                   || string.Equals(value, StringTable.Rt(), StringComparison.Ordinal)
                   || string.Equals(value, StringTable.RenderTexture(), StringComparison.Ordinal)
                   || string.Equals(value, StringTable.Cubemap(), StringComparison.Ordinal)
                   || string.Equals(value, StringTable.BytesPng(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Each missing field takes a default: 1024 by 1024, Ortho, a field of view of 45 and a
        /// transparent background of false. Validation runs after defaulting, so only explicit
        /// values can fail, and the transparency flag is carried in isConstrained.
        /// </summary>
        private static ScreenshotCameraSettings _toScreenshotCameraSettings(CameraSettings source, string operation)
        {
            int width = source != null ? source.Width ?? 1024 : 1024;
            int height = source != null ? source.Height ?? 1024 : 1024;
            string projectionMode = source == null ? StringTable.Ortho() : _normalizeProjectionMode(source.Projection);
            float fieldOfView = source != null ? source.FieldOfView ?? 45f : 45f;
            bool isConstrained = source != null ? source.TransparentBackground ?? false : false;


            // Zero is rejected along with negative sizes.
            if (width <= 0)
            {
                throw new ArgumentException(StringTable.Payload() + operation + StringTable.SWidth());
            }

            if (height <= 0)
            {
                throw new ArgumentException(StringTable.Payload() + operation + StringTable.SHeight());
            }

            if (!_isValidProjectionMode(projectionMode))
            {
                throw new ArgumentException(StringTable.Payload() + operation + StringTable.SProjection());
            }

            // The field of view must be finite and strictly between 0 and 179, e.g. 178.9 passes
            // and 179 fails; it is checked in ortho mode too.
            if (!float.IsFinite(fieldOfView) || fieldOfView <= 0f || fieldOfView >= 179f)
            {
                throw new ArgumentException(StringTable.Payload() + operation + StringTable.SFieldOfView());
            }

            return new ScreenshotCameraSettings(
                width,
                height,
                projectionMode,
                fieldOfView,
                isConstrained
            );
        }

        /// <summary>
        /// Applies the same normalization as _normalizeOutputKind, with Ortho as the blank default.
        /// </summary>
        private static string _normalizeProjectionMode(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return StringTable.Ortho();
            }

            return value.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Only the Ortho and Persp constants are accepted.
        /// </summary>
        private static bool _isValidProjectionMode(string value)
        {
            return string.Equals(value, StringTable.Ortho(), StringComparison.Ordinal)
                   || string.Equals(value, StringTable.Persp(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Builds a ManagePrefabsContextCommand through the envelope parser under the
        /// manage-prefabs-context operation name.
        /// </summary>
        internal static ManagePrefabsContextCommand CreateFileSearchCommand(string payload)
        {
            var wrapper = CommandRequestParser.DeserializeEnvelope(payload, StringTable.OpManagePrefabsContext());
            var doc = CommandRequestParser.BuildRequest(wrapper, StringTable.OpManagePrefabsContext());

            return new ManagePrefabsContextCommand(wrapper.Command, doc);
        }

        /// <summary>
        /// Builds a ManageFilesContextCommand under the manage-files-context operation name.
        /// </summary>
        internal static ManageFilesContextCommand CreateItemSearchCommand(string payload)
        {
            var wrapper = CommandRequestParser.DeserializeEnvelope(payload, StringTable.OpManageFilesContext());
            var doc = CommandRequestParser.BuildRequest(wrapper, StringTable.OpManageFilesContext());

            return new ManageFilesContextCommand(wrapper.Command, doc);
        }

        /// <summary>
        /// Returns false for NaN and for either infinity.
        /// </summary>
        private static bool _isFinite(float v)
        {
            return !float.IsNaN(v) && !float.IsInfinity(v);
        }
    }
}
