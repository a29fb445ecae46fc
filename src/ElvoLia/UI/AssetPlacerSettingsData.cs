/*
 * Holds serializable per-prefab placement options whose defaults are a scale of 0.8–1.2 and a
 * rotation of 0–360 about Y. Each Has check is true only when its option is on and its range
 * differs from those defaults.
 */
using UnityEngine;

namespace ElvoLia.UI
{
    [System.Serializable]
    internal class AssetPlacerSettingsData
    {
        [SerializeField] internal bool _useRandomRotation;
        [SerializeField] internal bool _userRandomScale;
        [SerializeField] internal bool _alignToSurfaceNormal;

        internal bool HasCustomScale()
        {
            if (_userRandomScale)
            {
                // The comparison is exact, so any edited value other than the literal defaults
                // counts as custom.
                if (scaleMin != 0.8f || scaleMax != 1.2f) return true;
            }
            return false;
        }

        internal bool HasCustomRotation()
        {
            if (_useRandomRotation)
            {
                // Example: with random rotation on and the maximum changed to (0, 180, 0), this
                // returns true.
                if (rotationMin != Vector3.zero || rotationMax != new Vector3(0, 360, 0)) return true;
            }
            return false;
        }

        [SerializeField] internal float scaleMin = .8f;
        [SerializeField] internal float scaleMax = 1.2f;
        [SerializeField] internal Vector3 rotationMin = new Vector3(0, 0, 0);
        [SerializeField] internal Vector3 rotationMax = new Vector3(0, 360, 0);
    }
}
