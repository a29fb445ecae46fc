using System;
using ElvoLia;
using ElvoLia.Tickets;
using UnityEngine;

namespace App.AssetPaths
{
    /// <summary>
    /// Puts an object down as its placement asks: where it is (Absolute), or dropped straight
    /// down onto the nearest other collider, searching from its own bottom, from high above or
    /// from height 0, with its lowest point on the hit plus the vertical offset. True when the
    /// placement is done; false when it cannot be done yet, so the caller tries again later.
    /// </summary>
    internal static class ObjectPlacementApplier
    {
        private const float SkyHeight = 10000f;

        internal static bool Deprecated_ApplyPlacement(GameObject gameObject, ObjectPlacementSettings placement, NimbleRegistry registry, GameObject relativeTarget)
        {
            if (gameObject == null || placement == null)
            {
                return true;
            }

            Bounds bounds = WorldBounds(gameObject);
            Vector3 position = gameObject.transform.position;
            float startY;
            switch (placement.Mode)
            {
                case ObjectPlacementMode.Absolute:
                    return true;
                case ObjectPlacementMode.RaycastDown:
                    startY = bounds.min.y;
                    break;
                case ObjectPlacementMode.RaycastDownFromSky:
                    startY = SkyHeight;
                    break;
                case ObjectPlacementMode.RaycastDownFromY0:
                    startY = 0f;
                    break;
                default:
                    // A screenshot-based drop needs the screenshot's camera, which this path does
                    // not have; the object stays where it is.
                    TicketProcessing.Logger.LogNote("Placement mode " + placement.Mode + " is left as placed for " + gameObject.name);
                    return true;
            }

            Vector3 origin = new Vector3(bounds.center.x, startY, bounds.center.z);
            RaycastHit nearest = default;
            bool found = false;
            foreach (RaycastHit hit in Physics.RaycastAll(origin, Vector3.down))
            {
                if (hit.collider == null || hit.collider.transform.IsChildOf(gameObject.transform))
                {
                    continue;
                }

                if (!found || hit.distance < nearest.distance)
                {
                    nearest = hit;
                    found = true;
                }
            }

            if (!found)
            {
                return false;
            }

            float lift = nearest.point.y + placement.VerticalOffset - bounds.min.y;
            gameObject.transform.position = new Vector3(position.x, position.y + lift, position.z);
            return true;
        }

        private static Bounds WorldBounds(GameObject gameObject)
        {
            Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
            {
                return new Bounds(gameObject.transform.position, Vector3.zero);
            }

            Bounds bounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++)
            {
                bounds.Encapsulate(renderers[i].bounds);
            }
            return bounds;
        }
    }
}
