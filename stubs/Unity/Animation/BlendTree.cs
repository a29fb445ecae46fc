// A plain stand-in for the Unity host: the editor's blend tree motion and its children.
using UnityEngine;

namespace UnityEditor.Animations
{
    public enum BlendTreeType
    {
        Simple1D,
        SimpleDirectional2D,
        FreeformDirectional2D,
        FreeformCartesian2D,
        Direct
    }

    public struct ChildMotion
    {
        public Motion motion { get; set; }

        public float threshold { get; set; }

        public Vector2 position { get; set; }

        public float timeScale { get; set; }

        public float cycleOffset { get; set; }

        public string directBlendParameter { get; set; }

        public bool mirror { get; set; }
    }

    public class BlendTree : Motion
    {
        public BlendTreeType blendType { get; set; }

        public string blendParameter { get; set; } = string.Empty;

        public string blendParameterY { get; set; } = string.Empty;

        public bool useAutomaticThresholds { get; set; } = true;

        public ChildMotion[] children { get; set; } = new ChildMotion[0];
    }
}
