using System;
using System.Collections.Generic;
using ElvoLia.Placement;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// What an object looks like and where it stands: its mesh name, its unscaled shape (neutral)
    /// and, for a placed instance, its placement relative to a support and its world transform.
    /// </summary>
    [Serializable]
    internal class VisualGeometryData
    {
        [JsonProperty("MeshName_VGD")]
        [SerializeField] internal string MeshName;

        [JsonProperty("HiddenGeometryMetadata_VGD")]
        [SerializeField] internal HiddenGeometryMetadata HiddenGeometryMetadata;

        [JsonProperty("Neutral_VGD")]
        [SerializeField] internal NeutralVisualGeometryData Neutral;

        [JsonProperty("Instance_VGD")]
        [SerializeField] internal InstanceVisualGeometryData Instance;

        internal VisualGeometryData()
        {
            MeshName = string.Empty;
            HiddenGeometryMetadata = new HiddenGeometryMetadata();
            Neutral = new NeutralVisualGeometryData();
            Instance = null;
        }

        internal VisualGeometryData(VisualGeometryData other)
        {
            MeshName = other.MeshName;
            HiddenGeometryMetadata = other.HiddenGeometryMetadata == null ? null : new HiddenGeometryMetadata();
            Neutral = other.Neutral == null ? null : new NeutralVisualGeometryData(other.Neutral);
            Instance = other.Instance == null ? null : new InstanceVisualGeometryData(other.Instance);
        }

        internal string PrintDataReadable(ContextGroupRenderingSettings settings = null)
        {
            return VisualGeometryDataPrinter.PrintDataReadable(this, settings);
        }
    }

    /// <summary>Geometry details kept out of the readable text; the JSON form always carries the object.</summary>
    [Serializable]
    internal class HiddenGeometryMetadata
    {
    }

    /// <summary>The object's shape before its own transform: bounds and points of interest.</summary>
    [Serializable]
    internal class NeutralVisualGeometryData
    {
        [JsonProperty("NeutralBounds_NVGD")]
        [SerializeField] internal Bounds NeutralBounds;

        [JsonProperty("PointsOfInterest_NVGD")]
        [SerializeField] internal List<PlacementPointOfInterestSelectionData> PointsOfInterest;

        internal NeutralVisualGeometryData()
        {
            NeutralBounds = new Bounds(Vector3.zero, Vector3.zero);
            PointsOfInterest = new List<PlacementPointOfInterestSelectionData>();
        }

        internal NeutralVisualGeometryData(NeutralVisualGeometryData other)
        {
            NeutralBounds = other.NeutralBounds;
            PointsOfInterest = new List<PlacementPointOfInterestSelectionData>();
            if (other.PointsOfInterest == null)
                return;

            foreach (PlacementPointOfInterestSelectionData point in other.PointsOfInterest)
            {
                if (point != null)
                    PointsOfInterest.Add(new PlacementPointOfInterestSelectionData(point));
            }
        }

        internal string PrintDataReadable(ContextGroupRenderingSettings settings = null)
        {
            return NeutralVisualGeometryDataPrinter.PrintDataReadable(this, settings);
        }
    }

    /// <summary>
    /// A placed instance: the support it stands on and how (mode, direction and expression codes,
    /// shift, margin, gap, height offset, facing), and its world position, rotation and scale.
    /// </summary>
    [Serializable]
    internal class InstanceVisualGeometryData
    {
        [JsonProperty("HasSupportPlacement_IVGD")]
        [SerializeField] internal bool HasSupportPlacement;

        [JsonProperty("SupportSurfaceObjectID_IVGD")]
        [SerializeField] internal string SupportSurfaceObjectID;

        [JsonProperty("SupportPlacementFrameCode_IVGD")]
        [SerializeField] internal int SupportPlacementFrameCode;

        [JsonProperty("SupportPositionDirectionCode_IVGD")]
        [SerializeField] internal int SupportPositionDirectionCode;

        [JsonProperty("SupportShiftXZ_IVGD")]
        [SerializeField] internal Vector2 SupportShiftXZ;

        [JsonProperty("SupportModeCode_IVGD")]
        [SerializeField] internal int SupportModeCode;

        [JsonProperty("PlacementExpressionCode_IVGD")]
        [SerializeField] internal int PlacementExpressionCode;

        [JsonProperty("PlacementReferenceObjectID_IVGD")]
        [SerializeField] internal StringC PlacementReferenceObjectID;

        [JsonProperty("Margin_IVGD")]
        [SerializeField] internal FloatC Margin;

        [JsonProperty("Gap_IVGD")]
        [SerializeField] internal FloatC Gap;

        [JsonProperty("FaceTargetObjectID_IVGD")]
        [SerializeField] internal StringC FaceTargetObjectID;

        [JsonProperty("AgainstContactSideCode_IVGD")]
        [SerializeField] internal int AgainstContactSideCode;

        [JsonProperty("AgainstFaceDirectionCode_IVGD")]
        [SerializeField] internal int AgainstFaceDirectionCode;

        [JsonProperty("AgainstAreaDirectionCode_IVGD")]
        [SerializeField] internal int AgainstAreaDirectionCode;

        [JsonProperty("HeightOffsetY_IVGD")]
        [SerializeField] internal float HeightOffsetY;

        [JsonProperty("WorldPosition_IVGD")]
        [SerializeField] internal Vector3 WorldPosition;

        [JsonProperty("WorldRotationEuler_IVGD")]
        [SerializeField] internal Vector3 WorldRotationEuler;

        [JsonProperty("WorldScale_IVGD")]
        [SerializeField] internal Vector3 WorldScale;

        internal InstanceVisualGeometryData()
        {
            SupportSurfaceObjectID = string.Empty;
            SupportShiftXZ = Vector2.zero;
            WorldPosition = Vector3.zero;
            WorldRotationEuler = Vector3.zero;
            WorldScale = Vector3.one;
            EnsureKeywordPlacementFields();
        }

        internal InstanceVisualGeometryData(InstanceVisualGeometryData other)
        {
            HasSupportPlacement = other.HasSupportPlacement;
            SupportSurfaceObjectID = other.SupportSurfaceObjectID;
            SupportPlacementFrameCode = other.SupportPlacementFrameCode;
            SupportPositionDirectionCode = other.SupportPositionDirectionCode;
            SupportShiftXZ = other.SupportShiftXZ;
            SupportModeCode = other.SupportModeCode;
            PlacementExpressionCode = other.PlacementExpressionCode;
            PlacementReferenceObjectID = other.PlacementReferenceObjectID == null ? null : new StringC(other.PlacementReferenceObjectID);
            Margin = other.Margin == null ? null : new FloatC(other.Margin);
            Gap = other.Gap == null ? null : new FloatC(other.Gap);
            FaceTargetObjectID = other.FaceTargetObjectID == null ? null : new StringC(other.FaceTargetObjectID);
            AgainstContactSideCode = other.AgainstContactSideCode;
            AgainstFaceDirectionCode = other.AgainstFaceDirectionCode;
            AgainstAreaDirectionCode = other.AgainstAreaDirectionCode;
            HeightOffsetY = other.HeightOffsetY;
            WorldPosition = other.WorldPosition;
            WorldRotationEuler = other.WorldRotationEuler;
            WorldScale = other.WorldScale;
            EnsureKeywordPlacementFields();
        }

        /// <summary>
        /// The keyword placement values (reference, margin, gap, face target) are never null after
        /// this: a missing one becomes a disabled, empty value (e.g. after reading older JSON).
        /// </summary>
        internal void EnsureKeywordPlacementFields()
        {
            if (PlacementReferenceObjectID == null)
                PlacementReferenceObjectID = new StringC(false, string.Empty);

            if (Margin == null)
                Margin = new FloatC(false, 0f);

            if (Gap == null)
                Gap = new FloatC(false, 0f);

            if (FaceTargetObjectID == null)
                FaceTargetObjectID = new StringC(false, string.Empty);
        }

        internal string PrintDataReadable(ContextGroupRenderingSettings settings = null)
        {
            return InstanceVisualGeometryDataPrinter.PrintDataReadable(this, settings);
        }
    }
}
