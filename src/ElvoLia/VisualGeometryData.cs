using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ElvoLia.Interactors.Commands;
using ElvoLia.Placement;
using UnityEngine;

namespace ElvoLia
{
    /// <summary>
    /// Geometry of an object's visual: its mesh name, its unscaled shape (Neutral) and how it sits
    /// in the scene (Instance).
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
            MeshName = other?.MeshName ?? string.Empty;
            HiddenGeometryMetadata = new HiddenGeometryMetadata();
            Neutral = other?.Neutral == null ? new NeutralVisualGeometryData() : new NeutralVisualGeometryData(other.Neutral);
            Instance = other?.Instance == null ? null : new InstanceVisualGeometryData(other.Instance);
        }

        internal string PrintDataReadable(ContextGroupRenderingSettings settings = null)
        {
            return VisualGeometryDataPrinter.PrintDataReadable(this, settings);
        }
    }

    /// <summary>
    /// Geometry facts kept with the record but not shown to the planner.
    /// </summary>
    [Serializable]
    internal class HiddenGeometryMetadata
    {
    }

    /// <summary>
    /// The unscaled bounds of the visual and its points of interest.
    /// </summary>
    [Serializable]
    internal class NeutralVisualGeometryData
    {
        [JsonProperty("NeutralBounds_NVGD")]
        [SerializeField] internal Bounds NeutralBounds;

        [JsonProperty("PointsOfInterest_NVGD")]
        [SerializeField] internal List<PlacementPointOfInterestSelectionData> PointsOfInterest;

        internal NeutralVisualGeometryData()
        {
            PointsOfInterest = new List<PlacementPointOfInterestSelectionData>();
        }

        internal NeutralVisualGeometryData(NeutralVisualGeometryData other)
        {
            NeutralBounds = other.NeutralBounds;
            PointsOfInterest = other.PointsOfInterest == null
                ? new List<PlacementPointOfInterestSelectionData>()
                : new List<PlacementPointOfInterestSelectionData>(other.PointsOfInterest);
        }
    }

    /// <summary>
    /// How the object is placed: on, at or against a support surface, with its codes, offsets and
    /// world transform.
    /// </summary>
    [Serializable]
    internal class InstanceVisualGeometryData
    {
        [JsonProperty("HasSupportPlacement_IVGD")] [SerializeField] internal bool HasSupportPlacement;
        [JsonProperty("SupportSurfaceObjectID_IVGD")] [SerializeField] internal string SupportSurfaceObjectID;
        [JsonProperty("SupportPlacementFrameCode_IVGD")] [SerializeField] internal int SupportPlacementFrameCode;
        [JsonProperty("SupportPositionDirectionCode_IVGD")] [SerializeField] internal int SupportPositionDirectionCode;
        [JsonProperty("SupportShiftXZ_IVGD")] [SerializeField] internal Vector2 SupportShiftXZ;
        [JsonProperty("SupportModeCode_IVGD")] [SerializeField] internal int SupportModeCode;
        [JsonProperty("PlacementExpressionCode_IVGD")] [SerializeField] internal int PlacementExpressionCode;
        [JsonProperty("PlacementReferenceObjectID_IVGD")] [SerializeField] internal StringC PlacementReferenceObjectID;
        [JsonProperty("Margin_IVGD")] [SerializeField] internal FloatC Margin;
        [JsonProperty("Gap_IVGD")] [SerializeField] internal FloatC Gap;
        [JsonProperty("FaceTargetObjectID_IVGD")] [SerializeField] internal StringC FaceTargetObjectID;
        [JsonProperty("AgainstContactSideCode_IVGD")] [SerializeField] internal int AgainstContactSideCode;
        [JsonProperty("AgainstFaceDirectionCode_IVGD")] [SerializeField] internal int AgainstFaceDirectionCode;
        [JsonProperty("AgainstAreaDirectionCode_IVGD")] [SerializeField] internal int AgainstAreaDirectionCode;
        [JsonProperty("HeightOffsetY_IVGD")] [SerializeField] internal float HeightOffsetY;
        [JsonProperty("WorldPosition_IVGD")] [SerializeField] internal Vector3 WorldPosition;
        [JsonProperty("WorldRotationEuler_IVGD")] [SerializeField] internal Vector3 WorldRotationEuler;
        [JsonProperty("WorldScale_IVGD")] [SerializeField] internal Vector3 WorldScale = Vector3.one;

        internal InstanceVisualGeometryData()
        {
            SupportSurfaceObjectID = string.Empty;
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
        /// The optional keyword fields (reference, margin, gap, face target) are never null; an
        /// absent one is switched off.
        /// </summary>
        internal void EnsureKeywordPlacementFields()
        {
            PlacementReferenceObjectID ??= new StringC(false, string.Empty);
            Margin ??= new FloatC(false, 0f);
            Gap ??= new FloatC(false, 0f);
            FaceTargetObjectID ??= new StringC(false, string.Empty);
        }

        internal string PrintDataReadable(ContextGroupRenderingSettings settings = null)
        {
            return InstanceVisualGeometryDataPrinter.PrintDataReadable(this, settings);
        }
    }
}
