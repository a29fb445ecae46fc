/*
 * Places a prefab instance in the open scene at the point where a ray from a GUI position hits a
 * collider, or at a fixed distance along the ray if it hits nothing. The per-prefab settings are
 * looked up from AssetLibraryData on each call and decide surface alignment, random rotation and
 * random uniform scale. The new instance is registered for undo and selected.
 */
using ElvoLia.Assets;
using System;
using Execution;
using UnityEditor;
using UnityEngine;

namespace ElvoLia.UI
{
    public class AssetPlacer
    {
        private AssetLibraryData _data;
        private AssetPlacerSettingsData _settings;
        /// <summary>
        /// The distance in world units along the ray where the instance goes when no collider is
        /// hit.
        /// </summary>
        private float _placementRay = 10f;

        internal AssetPlacer(AssetLibraryData settings)
        {
            _data = settings;
        }

        public GameObject SpawnInScene(GameObject prefab, Vector2 GUIPosition)
        {
            if(prefab == null) return null;

            Ray ray = HandleUtility.GUIPointToWorldRay(GUIPosition);

            // The settings are fetched again for every spawn, so edits to a prefab's settings
            // apply to the next placement.
            _settings = _data.GetPlacerSettings(prefab);

            Vector3 position;
            Quaternion rotation = Quaternion.identity;

            // The raycast has no distance limit or layer mask, so the nearest collider of any kind
            // decides the position.
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                position = hit.point;

                if (_settings._alignToSurfaceNormal)
                {
                    // This turns the instance's up axis onto the hit surface's normal; a miss
                    // keeps the identity rotation.
                    rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
                }
            }
            else
            {
                position = ray.origin + ray.direction * _placementRay;
            }

            GameObject instance = (GameObject)PrefabUtility.InstantiatePrefab(prefab);

            if (_settings._useRandomRotation)
            {
                float rotX = UnityEngine.Random.Range(_settings.rotationMin.x, _settings.rotationMax.x);
                float rotY = UnityEngine.Random.Range(_settings.rotationMin.y, _settings.rotationMax.y);
                float rotZ = UnityEngine.Random.Range(_settings.rotationMin.z, _settings.rotationMax.z);

                Vector3 euler = new Vector3(rotX, rotY, rotZ);
                // Multiplying on the right applies the random angles in the aligned frame, so with
                // the default 0–360 Y range an aligned instance spins about the surface normal.
                rotation = rotation * Quaternion.Euler(euler);
            }

            instance.transform.SetPositionAndRotation(position, rotation);

            if (_settings._userRandomScale)
            {
                // One factor is used for all three axes, so the proportions are kept; with the
                // defaults, scale lands between 0.8 and 1.2.
                float uniformScale = UnityEngine.Random.Range(_settings.scaleMin, _settings.scaleMax);
                instance.transform.localScale = _settings._userRandomScale
                    ? Vector3.one * uniformScale
                    : Vector3.one;
            }

            ObjectUtility.RegisterCreatedObjectUndo(instance, "Spawned In Prophet");
            Selection.activeObject = instance;

            return instance;
        }
    }
}
