/*
 * Helpers shared by the capture and depth calibration code: picking the first non-null target,
 * checking a scene for a usable light, building a timestamped output path next to the project's
 * data folder and normalizing path separators.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Localization;
using ElvoLia.Interactors.Commands;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace App.Factories
{
    internal static class ScreenshotPaths
    {
        /// <summary>
        /// Returns the first non-null entry, or null for a null, empty or all-null list.
        /// </summary>
        internal static GameObject FindFirstValidObject(List<GameObject> objects)
        {
            if (objects == null)
            {
                return null;
            }

            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i] != null)
                {
                    return objects[i];
                }
            }

            return null;
        }

        internal static bool HasEnabledLight(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded)
            {
                return false;
            }

            foreach (GameObject rootGameObject in scene.GetRootGameObjects())
            {
                // Inactive objects are included in the search but rejected below: a light counts
                // only if its component is enabled and its GameObject is active in the hierarchy.
                foreach (Light light in rootGameObject.GetComponentsInChildren<Light>(true))
                {
                    if (light != null && light.enabled && light.gameObject.activeInHierarchy)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal static string BuildOutputPath(string baseName)
        {
            string name = string.IsNullOrWhiteSpace(baseName) ? StringTable.VY() : baseName.Trim();
            // The base folder is the parent of Application.dataPath; CreateDirectory does nothing
            // when the folder already exists.
            string path = Path.Combine(
                Directory.GetParent(Application.dataPath).FullName,
                StringTable.Vy(),
                StringTable.rR(),
                StringTable.VZ());
            Directory.CreateDirectory(path);
            // The timestamp uses local time, so two calls with the same base name within the
            // format's resolution return the same path.
            string file = name + StringTable.Hg() + DateTime.Now.ToString(StringTable.Vz()) + StringTable.cl();
            return Path.Combine(path, file);
        }

        internal static string NormalizeSeparators(string path)
        {
            // Null or empty input yields an empty string.
            return string.IsNullOrEmpty(path) ? string.Empty : path.Replace(StringTable.N(), StringTable.n());
        }
    }
}
