namespace ElvoLia.Interactors.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using App.Config;
    using Localization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using ElvoLia.Indexing;
    using ElvoLia.Tickets;

    [Serializable]
    internal sealed class AssetsListResult
    {
        [JsonProperty("exportedAtUtc")]
        [UnityEngine.SerializeField]
        internal string ExportedAtUtc;

        [JsonProperty("count")]
        [UnityEngine.SerializeField]
        internal int Count;

        [JsonProperty("roots")]
        [UnityEngine.SerializeField]
        internal IReadOnlyList<AssetTreeBuilder.Node> Roots;
    }

    [Serializable]
    internal sealed class AssetsListCompressedResult
    {
        [JsonProperty("compressed")]
        [UnityEngine.SerializeField]
        internal string Compressed;
    }

    [Serializable]
    internal sealed class FindCodeCommandResult
    {
        [JsonProperty("context")]
        [UnityEngine.SerializeField]
        internal string Context;
    }

    [Serializable]
    internal class ManageFilesContextCommandResult
    {
        [JsonProperty("Context")]
        [UnityEngine.SerializeField]
        internal string Context;
    }

    [Serializable]
    internal class ManagePrefabsContextCommandResult
    {
        [JsonProperty("Context")]
        [UnityEngine.SerializeField]
        internal string Context;
    }

    [Serializable]
    internal class ManageSceneContextCommandResult
    {
        [JsonProperty("Context")]
        [UnityEngine.SerializeField]
        internal string Context;
    }

    [Serializable]
    internal sealed class FileCreateResult
    {
        [JsonProperty("message")]
        [UnityEngine.SerializeField]
        internal string Message;

        [JsonProperty("path")]
        [UnityEngine.SerializeField]
        internal string Path;
    }

    [Serializable]
    internal sealed class GetTicketDataResult
    {
        [JsonProperty("ticket")]
        internal Ticket Ticket { get; set; }

        internal GetTicketDataResult(Ticket ticket)
        {
            Ticket = ticket;
        }
    }

    [Serializable]
    internal sealed class SceneHierarchyJsonCommandResult
    {
        [JsonProperty("exportedAtUtc")]
        [UnityEngine.SerializeField]
        internal string ExportedAtUtc;

        [JsonProperty("sceneHierarchyJson")]
        [UnityEngine.SerializeField]
        internal JToken SceneHierarchyJson;
    }

    [Serializable]
    internal sealed class PingCommandResult
    {
        [JsonProperty("message")]
        [UnityEngine.SerializeField]
        internal string Message;
    }

    [Serializable]
    internal sealed class SceneListGameObjectsResult
    {
        [JsonProperty("sceneName")]
        [UnityEngine.SerializeField]
        internal string SceneName;

        [JsonProperty("scenePath")]
        [UnityEngine.SerializeField]
        internal string ScenePath;

        [JsonProperty("exportedAtUtc")]
        [UnityEngine.SerializeField]
        internal string ExportedAtUtc;

        [JsonProperty("count")]
        [UnityEngine.SerializeField]
        internal int Count;

        [JsonProperty("roots")]
        [UnityEngine.SerializeField]
        internal IReadOnlyList<GameObjectNameCollector.HierarchyNode> Roots;
    }

    [Serializable]
    internal sealed class SceneListGameObjectsCompressedResult
    {
        [JsonProperty("compressed")]
        [UnityEngine.SerializeField]
        internal string Compressed;
    }

    [Serializable]
    internal sealed class TerrainAddFoliageInstancesResult
    {
        [JsonProperty("message")]
        [UnityEngine.SerializeField]
        internal string Message;

        [JsonProperty("terrain_name")]
        [UnityEngine.SerializeField]
        internal string TerrainName;

        [JsonProperty("added_count")]
        [UnityEngine.SerializeField]
        internal int AddedCount;

        [JsonProperty("skipped_count")]
        [UnityEngine.SerializeField]
        internal int SkippedCount;
    }

    [Serializable]
    internal sealed class GetUnifiedBuilderContextCommandResult
    {
        [JsonProperty("context")]
        [UnityEngine.SerializeField]
        internal UnifiedBuilderContextDto Context;
    }

    /// <summary>
    /// Screenshot result payload.
    /// </summary>
    [Serializable]
    internal class CaptureResult
    {
        /// <summary>
        /// The JSON names carry the _CR suffix; the JsonConstructor parameters must use the same
        /// names or deserialization leaves them unset.
        /// </summary>
        [JsonProperty("Images_CR")]
        [UnityEngine.SerializeField]
        internal List<ScreenshotResultImage> Images;

        [JsonProperty("ScreenshotId_CR")]
        [UnityEngine.SerializeField]
        internal string ScreenshotId;

        [JsonProperty("CameraFrame_CR")]
        [UnityEngine.SerializeField]
        internal ScreenshotCameraFrame CameraFrame;

        [JsonProperty("DepthCalibration_CR")]
        [UnityEngine.SerializeField]
        internal ScreenshotDepthCalibrationData DepthCalibration;

        /// <summary>
        /// Initializes a new instance of the <see cref="CaptureResult" /> class with default empty collections.
        /// </summary>
        internal CaptureResult()
        {
            Images = new List<ScreenshotResultImage>();
            ScreenshotId = string.Empty;
            CameraFrame = new ScreenshotCameraFrame();
            DepthCalibration = new ScreenshotDepthCalibrationData();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CaptureResult" /> class by copying from another instance.
        /// </summary>
        /// <param name="other">The source <see cref="CaptureResult" /> to copy from.</param>
        internal CaptureResult(CaptureResult other)
        {
            Images = new List<ScreenshotResultImage>();

            // Images are copied one by one so the copy shares no image objects with the source;
            // null slots stay null to keep the slot positions.
            if (other is not null && other.Images is not null)
            {
                for (int n = 0; n < other.Images.Count; n++)
                {
                    Images.Add(other.Images[n] is not null
                        ? new ScreenshotResultImage(other.Images[n])
                        : null!);
                }
            }

            ScreenshotId = other is not null ? other.ScreenshotId ?? string.Empty : string.Empty;
            // When the source has no camera frame, the camera stored in its depth calibration is
            // used; only if both are missing is an empty frame made.
            CameraFrame = other is null
                ? new ScreenshotCameraFrame()
                : other.CameraFrame is not null
                    ? new ScreenshotCameraFrame(other.CameraFrame)
                    : other.DepthCalibration is not null && other.DepthCalibration.Camera is not null
                        ? new ScreenshotCameraFrame(other.DepthCalibration.Camera)
                        : new ScreenshotCameraFrame();
            DepthCalibration = other is null || other.DepthCalibration is null
                ? new ScreenshotDepthCalibrationData()
                : new ScreenshotDepthCalibrationData(other.DepthCalibration);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CaptureResult" /> class from individual values.
        /// </summary>
        /// <param name="images">The list of screenshot result images.</param>
        /// <param name="screenshotId">The screenshot identifier.</param>
        /// <param name="cameraFrame">The shared camera frame.</param>
        /// <param name="depthCalibration">The depth calibration data.</param>
        [Newtonsoft.Json.JsonConstructor]
        internal CaptureResult(
            [JsonProperty("Images_CR")] List<ScreenshotResultImage> images,
            [JsonProperty("ScreenshotId_CR")] string screenshotId,
            [JsonProperty("CameraFrame_CR")] ScreenshotCameraFrame cameraFrame,
            [JsonProperty("DepthCalibration_CR")] ScreenshotDepthCalibrationData depthCalibration)
        {
            // The images list is kept as given, not copied, while the camera frame is copied; the
            // depth calibration is also kept as given.
            Images = images ?? new List<ScreenshotResultImage>();
            ScreenshotId = screenshotId ?? string.Empty;
            CameraFrame = cameraFrame is not null
                ? new ScreenshotCameraFrame(cameraFrame)
                : depthCalibration is not null && depthCalibration.Camera is not null
                    ? new ScreenshotCameraFrame(depthCalibration.Camera)
                    : new ScreenshotCameraFrame();
            DepthCalibration = depthCalibration ?? new ScreenshotDepthCalibrationData();
        }

        /// <summary>
        /// Manual add for one result slot.
        /// </summary>
        /// <param name="image">The image result to add.</param>
        internal void AddImage(ScreenshotResultImage image)
        {
            // Null images are ignored so result slots never gain null entries through this path.
            if (image is null)
            {
                return;
            }

            // Images can be null after serialization or direct field writes, so it is recreated
            // before adding.
            if (Images is null)
            {
                Images = new List<ScreenshotResultImage>();
            }

            Images.Add(image);
        }

        /// <summary>
        /// Sets the screenshot identifier and the shared camera frame.
        /// </summary>
        /// <param name="screenshotId">The screenshot identifier.</param>
        /// <param name="cameraFrame">The shared camera frame to persist on this result.</param>
        internal void SetScreenshot(string screenshotId, ScreenshotCameraFrame cameraFrame)
        {
            ScreenshotId = screenshotId ?? string.Empty;
            CameraFrame = cameraFrame is null
                ? new ScreenshotCameraFrame()
                : new ScreenshotCameraFrame(cameraFrame);
        }

        /// <summary>
        /// Gets the screenshot identifier when available.
        /// </summary>
        /// <returns>The screenshot id, or an empty string when it is not set.</returns>
        internal string GetScreenshotId()
        {
            // Whitespace-only ids count as unset; valid ids are returned trimmed, though the
            // stored value is left untrimmed.
            if (!string.IsNullOrWhiteSpace(ScreenshotId))
            {
                return ScreenshotId.Trim();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the effective shared camera frame when available.
        /// </summary>
        /// <returns>The camera frame for this result.</returns>
        internal ScreenshotCameraFrame GetCameraFrame()
        {
            // A copy is returned each time, so callers cannot change this result's frame through
            // it.
            if (CameraFrame is not null)
            {
                return new ScreenshotCameraFrame(CameraFrame);
            }

            if (DepthCalibration is not null && DepthCalibration.Camera is not null)
            {
                return new ScreenshotCameraFrame(DepthCalibration.Camera);
            }

            return new ScreenshotCameraFrame();
        }

        /// <summary>
        /// Returns the first image slot with a path, preferring a plain render.
        /// </summary>
        /// <returns>The most appropriate image result, or <see langword="null" />.</returns>
        internal ScreenshotResultImage FindBestImage()
        {
            if (Images is null || Images.Count == 0)
            {
                return null!;
            }

            // First pass looks for a plain render with a path; only when none exists does the
            // second pass take any variant with a path, in list order.
            for (int n = 0; n < Images.Count; n++)
            {
                ScreenshotResultImage candidate = Images[n];
                if (candidate is not null
                    && candidate.Variant == ScreenshotImageVariant.Plain
                    && !string.IsNullOrEmpty(candidate.ImagePath))
                {
                    return candidate;
                }
            }

            for (int n = 0; n < Images.Count; n++)
            {
                ScreenshotResultImage candidate = Images[n];
                if (candidate is not null && !string.IsNullOrEmpty(candidate.ImagePath))
                {
                    return candidate;
                }
            }

            // Null is also returned when no slot has a path, not only when the list is empty.
            return null!;
        }

        /// <summary>
        /// Builds a readable capture metadata and image-path summary.
        /// </summary>
        /// <returns>A readable capture summary string.</returns>
        internal string BuildSummary()
        {
            StringBuilder builder = new ();

            if (!string.IsNullOrWhiteSpace(ScreenshotId))
            {
                builder.AppendLine(StringTable.CaptureSummaryScreenshotIdPrefix() + ScreenshotId);
            }

            // GetCameraFrame never returns null, so the camera line is always written, even for an
            // empty frame.
            ScreenshotCameraFrame frame = this.GetCameraFrame();
            if (frame is not null)
            {
                builder.AppendLine(StringTable.CaptureSummaryCameraPrefix() + frame.Projection + StringTable.CaptureSummaryCameraViewPrefix() + frame.Width.ToString() + StringTable.CaptureSummaryCameraViewWidthHeightSeparator() + frame.Height.ToString() + StringTable.CaptureSummaryCameraFieldOfViewPrefix() + frame.FieldOfView.ToString());
            }

            if (Images is not null && Images.Count > 0)
            {
                for (int n = 0; n < Images.Count; n++)
                {
                    ScreenshotResultImage image = Images[n];
                    if (image is not null && !string.IsNullOrEmpty(image.ImagePath))
                    {
                        builder.AppendLine(image.Variant.ToString() + StringTable.CaptureSummaryVariantPathSeparator() + image.ImagePath);
                    }
                }
            }

            // Trailing line breaks from AppendLine are cut; an empty builder gives the unknown
            // label instead of an empty string.
            return builder.Length > 0
                ? builder.ToString().TrimEnd('\r', '\n')
                : StringTable.UnknownLabel();
        }
    }

    [Serializable]
    internal sealed class JsonQuaternionData
    {
        [JsonProperty("X_JQ")]
        [UnityEngine.SerializeField]
        internal float X;

        [JsonProperty("Y_JQ")]
        [UnityEngine.SerializeField]
        internal float Y;

        [JsonProperty("Z_JQ")]
        [UnityEngine.SerializeField]
        internal float Z;

        [JsonProperty("W_JQ")]
        [UnityEngine.SerializeField]
        internal float W;

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonQuaternionData" /> class with the identity rotation.
        /// </summary>
        internal JsonQuaternionData()
        {
            // The default is the identity rotation, with W equal to 1, not an all-zero quaternion,
            // which would not be a valid rotation.
            X = 0f;
            Y = 0f;
            Z = 0f;
            W = 1f;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonQuaternionData" /> class by copying from another instance
        /// or identity when the source is null.
        /// </summary>
        /// <param name="other">The source quaternion data to copy from, or <see langword="null" /> for identity.</param>
        internal JsonQuaternionData(JsonQuaternionData other)
        {
            // A null source also gives identity, so copying never fails and never yields a zero
            // quaternion.
            if (other is null)
            {
                X = 0f;
                Y = 0f;
                Z = 0f;
                W = 1f;
                return;
            }

            X = other.X;
            Y = other.Y;
            Z = other.Z;
            W = other.W;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonQuaternionData" /> class from raw quaternion values.
        /// </summary>
        /// <param name="x">The X component.</param>
        /// <param name="y">The Y component.</param>
        /// <param name="z">The Z component.</param>
        /// <param name="w">The W component.</param>
        [Newtonsoft.Json.JsonConstructor]
        internal JsonQuaternionData(
            [JsonProperty("X_JQ")] float x,
            [JsonProperty("Y_JQ")] float y,
            [JsonProperty("Z_JQ")] float z,
            [JsonProperty("W_JQ")] float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        /// <summary>
        /// Converts the stored values into a Unity quaternion.
        /// </summary>
        /// <returns>The Unity quaternion.</returns>
        internal UnityEngine.Quaternion ToQuaternion()
        {
            // Components are passed as stored without normalizing.
            return new UnityEngine.Quaternion(X, Y, Z, W);
        }

        /// <summary>
        /// Creates a serializable representation from a Unity quaternion.
        /// </summary>
        /// <param name="q">The Unity quaternion.</param>
        /// <returns>The serialized quaternion components.</returns>
        internal static JsonQuaternionData FromQuaternion(UnityEngine.Quaternion q)
        {
            return new JsonQuaternionData(q.x, q.y, q.z, q.w);
        }
    }

    [Serializable]
    internal sealed class ScreenshotDepthCalibrationData
    {
        [JsonProperty("Camera_SDCD")]
        [UnityEngine.SerializeField]
        internal ScreenshotCameraFrame Camera;

        [JsonProperty("Samples_SDCD")]
        [UnityEngine.SerializeField]
        internal List<ScreenshotDepthSample> Samples;

        [JsonProperty("UvOrigin_SDCD")]
        [UnityEngine.SerializeField]
        internal string UvOrigin;

        [JsonProperty("GridColumns_SDCD")]
        [UnityEngine.SerializeField]
        internal int GridColumns;

        [JsonProperty("GridRows_SDCD")]
        [UnityEngine.SerializeField]
        internal int GridRows;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenshotDepthCalibrationData" /> class with default values.
        /// </summary>
        internal ScreenshotDepthCalibrationData()
        {
            Camera = new ScreenshotCameraFrame();
            Samples = new List<ScreenshotDepthSample>();
            // The UV origin defaults to top-left whenever it is missing or blank, in every
            // constructor.
            UvOrigin = StringTable.DepthCalibrationUvOriginTopLeft();
            GridColumns = 0;
            GridRows = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenshotDepthCalibrationData" /> class by copying from another instance.
        /// </summary>
        /// <param name="other">The source calibration data to copy from.</param>
        internal ScreenshotDepthCalibrationData(ScreenshotDepthCalibrationData other)
        {
            if (other is null)
            {
                Camera = new ScreenshotCameraFrame();
                Samples = new List<ScreenshotDepthSample>();
                UvOrigin = StringTable.DepthCalibrationUvOriginTopLeft();
                GridColumns = 0;
                GridRows = 0;
                return;
            }

            Camera = other.Camera is not null ? new ScreenshotCameraFrame(other.Camera) : new ScreenshotCameraFrame();
            Samples = new List<ScreenshotDepthSample>();
            if (other.Samples is not null)
            {
                for (int n = 0; n < other.Samples.Count; n++)
                {
                    // Null samples are copied as default samples rather than null, so the sample
                    // count and grid positions are kept.
                    Samples.Add(other.Samples[n] is not null
                        ? new ScreenshotDepthSample(other.Samples[n])
                        : new ScreenshotDepthSample());
                }
            }

            UvOrigin = string.IsNullOrWhiteSpace(other.UvOrigin)
                ? StringTable.DepthCalibrationUvOriginTopLeft()
                : other.UvOrigin;
            GridColumns = other.GridColumns;
            GridRows = other.GridRows;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenshotDepthCalibrationData" /> class from individual values.
        /// </summary>
        /// <param name="camera">Shared camera intrinsics.</param>
        /// <param name="samples">Per-cell depth samples.</param>
        /// <param name="uvOrigin">UV sampling origin label.</param>
        /// <param name="gridColumns">Depth grid columns.</param>
        /// <param name="gridRows">Depth grid rows.</param>
        [Newtonsoft.Json.JsonConstructor]
        internal ScreenshotDepthCalibrationData(
            [JsonProperty("Camera_SDCD")] ScreenshotCameraFrame camera,
            [JsonProperty("Samples_SDCD")] List<ScreenshotDepthSample> samples,
            [JsonProperty("UvOrigin_SDCD")] string uvOrigin,
            [JsonProperty("GridColumns_SDCD")] int gridColumns,
            [JsonProperty("GridRows_SDCD")] int gridRows)
        {
            // The sample list is kept as given here, not copied, unlike the copy constructor.
            Camera = camera ?? new ScreenshotCameraFrame();
            Samples = samples ?? new List<ScreenshotDepthSample>();
            UvOrigin = string.IsNullOrWhiteSpace(uvOrigin) ? StringTable.DepthCalibrationUvOriginTopLeft() : uvOrigin;
            GridColumns = gridColumns;
            GridRows = gridRows;
        }

        /// <summary>
        /// Returns the count of samples with a successful depth hit.
        /// </summary>
        /// <returns>The number of hit samples.</returns>
        internal int CountHits()
        {
            if (Samples is null || Samples.Count <= 0)
            {
                return 0;
            }

            int count = 0;
            for (int n = 0; n < Samples.Count; n++)
            {
                ScreenshotDepthSample sample = Samples[n];
                // Null samples are skipped; only samples with Hit set are counted, so the result
                // ranges from 0 to Samples.Count.
                if (sample is not null && sample.Hit)
                {
                    count++;
                }
            }

            return count;
        }
    }
}
