using System;
using System.Collections.Generic;
using App.Factories;
using Newtonsoft.Json;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// Validated screenshot arguments built by CommandFactory from the wire RenderParams; unlike
    /// RenderParams nothing here is nullable.
    /// </summary>
    [Serializable]
    internal sealed class ScreenshotArguments
    {
        [JsonProperty("Targets_SA")]
        [UnityEngine.SerializeField]
        internal List<string> Targets;

        [JsonProperty("Padding_SA")]
        [UnityEngine.SerializeField]
        internal float Padding;

        [JsonProperty("Angle_SA")]
        [UnityEngine.SerializeField]
        internal string Angle;

        [JsonProperty("Overlay_SA")]
        [UnityEngine.SerializeField]
        internal string Overlay;

        [JsonProperty("CameraSettings_SA")]
        [UnityEngine.SerializeField]
        internal ScreenshotCameraSettings CameraSettings;

        internal ScreenshotArguments()
        {
            Targets = new List<string>();
            Padding = 0f;
            Angle = string.Empty;
            Overlay = string.Empty;
            CameraSettings = new ScreenshotCameraSettings();
        }

        internal ScreenshotArguments(ScreenshotArguments other)
        {
            if (other is null)
            {
                Targets = new List<string>();
                Angle = string.Empty;
                Overlay = string.Empty;
                CameraSettings = new ScreenshotCameraSettings();
                return;
            }

            Targets = other.Targets != null ? new List<string>(other.Targets) : new List<string>();
            Padding = other.Padding;
            Angle = other.Angle ?? string.Empty;
            Overlay = other.Overlay ?? string.Empty;
            CameraSettings = new ScreenshotCameraSettings(other.CameraSettings);
        }

        [JsonConstructor]
        internal ScreenshotArguments(
            [JsonProperty("Targets_SA")] List<string> targets,
            [JsonProperty("Padding_SA")] float padding,
            [JsonProperty("Angle_SA")] string angle,
            [JsonProperty("Overlay_SA")] string overlay,
            [JsonProperty("CameraSettings_SA")] ScreenshotCameraSettings cameraSettings)
        {
            Targets = targets ?? new List<string>();
            Padding = padding;
            Angle = angle ?? string.Empty;
            Overlay = overlay ?? string.Empty;
            CameraSettings = cameraSettings ?? new ScreenshotCameraSettings();
        }
    }

    /// <summary>
    /// Validated camera settings; a default object has zero sizes and a blank projection, which
    /// the capture code replaces with its own defaults.
    /// </summary>
    [Serializable]
    internal sealed class ScreenshotCameraSettings
    {
        [JsonProperty("Width_SCS")]
        [UnityEngine.SerializeField]
        internal int Width;

        [JsonProperty("Height_SCS")]
        [UnityEngine.SerializeField]
        internal int Height;

        [JsonProperty("Projection_SCS")]
        [UnityEngine.SerializeField]
        internal string Projection;

        [JsonProperty("FieldOfView_SCS")]
        [UnityEngine.SerializeField]
        internal float FieldOfView;

        [JsonProperty("TransparentBackground_SCS")]
        [UnityEngine.SerializeField]
        internal bool TransparentBackground;

        internal ScreenshotCameraSettings()
        {
            Width = 0;
            Height = 0;
            Projection = string.Empty;
            FieldOfView = 45f;
            TransparentBackground = false;
        }

        internal ScreenshotCameraSettings(ScreenshotCameraSettings other)
            : this()
        {
            if (other is null)
            {
                return;
            }

            Width = other.Width;
            Height = other.Height;
            Projection = other.Projection ?? string.Empty;
            FieldOfView = other.FieldOfView;
            TransparentBackground = other.TransparentBackground;
        }

        [JsonConstructor]
        internal ScreenshotCameraSettings(
            [JsonProperty("Width_SCS")] int width,
            [JsonProperty("Height_SCS")] int height,
            [JsonProperty("Projection_SCS")] string projection,
            [JsonProperty("FieldOfView_SCS")] float fieldOfView,
            [JsonProperty("TransparentBackground_SCS")] bool transparentBackground)
        {
            Width = width;
            Height = height;
            Projection = projection ?? string.Empty;
            FieldOfView = fieldOfView;
            TransparentBackground = transparentBackground;
        }
    }

    /// <summary>
    /// The camera a screenshot was taken with, so later requests can map image pixels back to
    /// the scene.
    /// </summary>
    [Serializable]
    internal sealed class ScreenshotCameraFrame
    {
        [JsonProperty("Width_SCF")]
        [UnityEngine.SerializeField]
        internal int Width;

        [JsonProperty("Height_SCF")]
        [UnityEngine.SerializeField]
        internal int Height;

        [JsonProperty("Projection_SCF")]
        [UnityEngine.SerializeField]
        internal string Projection;

        [JsonProperty("FieldOfView_SCF")]
        [UnityEngine.SerializeField]
        internal float FieldOfView;

        [JsonProperty("OrthographicSize_SCF")]
        [UnityEngine.SerializeField]
        internal float OrthographicSize;

        [JsonProperty("NearClipPlane_SCF")]
        [UnityEngine.SerializeField]
        internal float NearClipPlane;

        [JsonProperty("FarClipPlane_SCF")]
        [UnityEngine.SerializeField]
        internal float FarClipPlane;

        [JsonProperty("Position_SCF")]
        [UnityEngine.SerializeField]
        internal JsonVector3Data Position;

        [JsonProperty("Rotation_SCF")]
        [UnityEngine.SerializeField]
        internal JsonQuaternionData Rotation;

        internal ScreenshotCameraFrame()
        {
            Projection = string.Empty;
            Position = new JsonVector3Data();
            Rotation = new JsonQuaternionData();
        }

        internal ScreenshotCameraFrame(ScreenshotCameraFrame other)
            : this()
        {
            if (other is null)
            {
                return;
            }

            Width = other.Width;
            Height = other.Height;
            Projection = other.Projection ?? string.Empty;
            FieldOfView = other.FieldOfView;
            OrthographicSize = other.OrthographicSize;
            NearClipPlane = other.NearClipPlane;
            FarClipPlane = other.FarClipPlane;
            Position = new JsonVector3Data(other.Position);
            Rotation = new JsonQuaternionData(other.Rotation);
        }

        [JsonConstructor]
        internal ScreenshotCameraFrame(
            [JsonProperty("Width_SCF")] int width,
            [JsonProperty("Height_SCF")] int height,
            [JsonProperty("Projection_SCF")] string projection,
            [JsonProperty("FieldOfView_SCF")] float fieldOfView,
            [JsonProperty("OrthographicSize_SCF")] float orthographicSize,
            [JsonProperty("NearClipPlane_SCF")] float nearClipPlane,
            [JsonProperty("FarClipPlane_SCF")] float farClipPlane,
            [JsonProperty("Position_SCF")] JsonVector3Data position,
            [JsonProperty("Rotation_SCF")] JsonQuaternionData rotation)
        {
            Width = width;
            Height = height;
            Projection = projection ?? string.Empty;
            FieldOfView = fieldOfView;
            OrthographicSize = orthographicSize;
            NearClipPlane = nearClipPlane;
            FarClipPlane = farClipPlane;
            Position = position ?? new JsonVector3Data();
            Rotation = rotation ?? new JsonQuaternionData();
        }
    }

    [Serializable]
    internal sealed class JsonVector3Data
    {
        [JsonProperty("X_JV")]
        [UnityEngine.SerializeField]
        internal float X;

        [JsonProperty("Y_JV")]
        [UnityEngine.SerializeField]
        internal float Y;

        [JsonProperty("Z_JV")]
        [UnityEngine.SerializeField]
        internal float Z;

        internal JsonVector3Data()
        {
        }

        internal JsonVector3Data(JsonVector3Data other)
        {
            if (other is null)
            {
                return;
            }

            X = other.X;
            Y = other.Y;
            Z = other.Z;
        }

        [JsonConstructor]
        internal JsonVector3Data(
            [JsonProperty("X_JV")] float x,
            [JsonProperty("Y_JV")] float y,
            [JsonProperty("Z_JV")] float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        internal static JsonVector3Data FromVector3(UnityEngine.Vector3 v)
        {
            return new JsonVector3Data(v.x, v.y, v.z);
        }
    }

    /// <summary>
    /// One ray of the depth calibration grid; U and V are viewport coordinates of the ray.
    /// </summary>
    [Serializable]
    internal sealed class ScreenshotDepthSample
    {
        [JsonProperty("Hit_SDS")]
        [UnityEngine.SerializeField]
        internal bool Hit;

        [JsonProperty("U_SDS")]
        [UnityEngine.SerializeField]
        internal float U;

        [JsonProperty("V_SDS")]
        [UnityEngine.SerializeField]
        internal float V;

        [JsonProperty("RayDepth_SDS")]
        [UnityEngine.SerializeField]
        internal float RayDepth;

        [JsonProperty("WorldPoint_SDS")]
        [UnityEngine.SerializeField]
        internal JsonVector3Data WorldPoint;

        [JsonProperty("WorldNormal_SDS")]
        [UnityEngine.SerializeField]
        internal JsonVector3Data WorldNormal;

        internal ScreenshotDepthSample()
        {
            WorldPoint = new JsonVector3Data();
            WorldNormal = new JsonVector3Data();
        }

        internal ScreenshotDepthSample(ScreenshotDepthSample other)
            : this()
        {
            if (other is null)
            {
                return;
            }

            Hit = other.Hit;
            U = other.U;
            V = other.V;
            RayDepth = other.RayDepth;
            WorldPoint = new JsonVector3Data(other.WorldPoint);
            WorldNormal = new JsonVector3Data(other.WorldNormal);
        }
    }

    /// <summary>
    /// Which picture an image file holds: the plain render, the grid overlay or the depth image.
    /// </summary>
    internal enum ScreenshotImageVariant
    {
        Plain = 0,
        Grid = 1,
        Depth = 2
    }

    [Serializable]
    internal sealed class ScreenshotResultImage
    {
        [JsonProperty("ImagePath_SRI")]
        [UnityEngine.SerializeField]
        internal string ImagePath;

        [JsonProperty("Variant_SRI")]
        [UnityEngine.SerializeField]
        internal ScreenshotImageVariant Variant;

        /// <summary>
        /// The capture stage that wrote the file gives the variant: Start the plain render,
        /// Prepare the grid overlay, Process the depth image.
        /// </summary>
        internal ScreenshotResultImage(Stage stage, string imagePath)
        {
            ImagePath = imagePath ?? string.Empty;
            Variant = stage == Stage.Prepare
                ? ScreenshotImageVariant.Grid
                : stage == Stage.Process
                    ? ScreenshotImageVariant.Depth
                    : ScreenshotImageVariant.Plain;
        }

        internal ScreenshotResultImage(ScreenshotResultImage other)
        {
            ImagePath = other?.ImagePath ?? string.Empty;
            Variant = other?.Variant ?? ScreenshotImageVariant.Plain;
        }

        [JsonConstructor]
        internal ScreenshotResultImage(
            [JsonProperty("ImagePath_SRI")] string imagePath,
            [JsonProperty("Variant_SRI")] ScreenshotImageVariant variant)
        {
            ImagePath = imagePath ?? string.Empty;
            Variant = variant;
        }
    }
}
