/*
 * Chooses one of two inner/outer box pairs and 2D points by yaw, then measures how far the inner
 * box can shift inside the outer one on x and z. It then picks the nearest of a center anchor and
 * four edge anchors and packs the point, anchor offset, remainder and ratios into a ViewportRect.
 * Tilt above the limit rejects the input, and output vectors are snapped near zero.
 */
using UnityEngine;

namespace Execution
{
    internal static class PlacementSolver
    {
        /// <summary>
        /// Yaw within 2 degrees of any multiple of 90 counts as axis-aligned.
        /// </summary>
        private const float AngleTolerance = 2f;
        /// <summary>
        /// Only tilt strictly above 60 is rejected; exactly 60 is accepted.
        /// </summary>
        private const float MaxTilt = 60f;

        internal static bool TryComputePlacement(
            Bounds firstInner,
            Bounds firstOuter,
            Bounds secondInner,
            Bounds secondOuter,
            Vector2 firstPoint,
            Vector2 secondPoint,
            float yaw,
            float tilt,
            out ViewportRect result)
        {
            result = default;

            if (tilt > MaxTilt)
            {
                return false;
            }

            // Index 1 (axis-aligned yaw) selects the first* inputs and index 2 the second*; the
            // index also decides which anchor codes are searched.
            var index = IsAxisAligned(yaw) ? 1 : 2;
            var inner = index == 1 ? firstInner : secondInner;
            var outer = index == 1 ? firstOuter : secondOuter;
            var point = index == 1 ? firstPoint : secondPoint;

            // Slack is outer half-extent minus inner half-extent, floored at 0, and point.x pairs
            // with x while point.y pairs with z. For example, outer extents x 3, z 2 and inner x
            // 1, z 1.5 give slack (2, 0.5).
            var slack = new Vector2(
                Mathf.Max(0f, outer.extents.x - inner.extents.x),
                Mathf.Max(0f, outer.extents.z - inner.extents.z));
            // Ratio is the point as a fraction of slack; an axis with slack at or below Epsilon
            // yields 0 instead of a huge or infinite value.
            var ratio = new Vector2(SafeDivide(point.x, slack.x), SafeDivide(point.y, slack.y));

            var anchor = FindNearestAnchor(point, slack, index);
            var anchorPoint = GetAnchorPoint(anchor, slack);
            var remainder = GeometryUtil.SnapVector2ToZero(point - anchorPoint);

            // Count holds the anchor code, Size the anchor offset, Pivot the point minus that
            // offset, and Offset the ratio.
            result = new ViewportRect
            {
                Index = index,
                Count = anchor,
                Origin = GeometryUtil.SnapVector2ToZero(point),
                Size = GeometryUtil.SnapVector2ToZero(anchorPoint),
                Pivot = remainder,
                Offset = GeometryUtil.SnapVector2ToZero(ratio)
            };
            return true;
        }

        /// <summary>
        /// The center (First) is scored first, and because ConsiderAnchor needs a strictly smaller
        /// distance, ties keep the earlier candidate. With slack (2,1) and point (1.5,0.2), the
        /// squared distances are 2.29 for the center, 2.89 and 3.69 for ±y, and 0.29 for +x, so the
        /// +x anchor wins with remainder (-0.5,0.2).
        /// </summary>
        private static int FindNearestAnchor(Vector2 point, Vector2 slack, int index)
        {
            var best = LabelKeys.First;
            var candidate = GetAnchorPoint(best, slack);
            var bestDistance = (point - candidate).sqrMagnitude;

            if (index == 2)
            {
                ConsiderAnchor(LabelKeys.Code101, point, slack, ref best, ref bestDistance);
                ConsiderAnchor(LabelKeys.Code102, point, slack, ref best, ref bestDistance);
                ConsiderAnchor(LabelKeys.Code104, point, slack, ref best, ref bestDistance);
                ConsiderAnchor(LabelKeys.Code103, point, slack, ref best, ref bestDistance);
                return best;
            }

            ConsiderAnchor(LabelKeys.Code201, point, slack, ref best, ref bestDistance);
            ConsiderAnchor(LabelKeys.Code202, point, slack, ref best, ref bestDistance);
            ConsiderAnchor(LabelKeys.Code203, point, slack, ref best, ref bestDistance);
            ConsiderAnchor(LabelKeys.Code204, point, slack, ref best, ref bestDistance);
            return best;
        }

        private static void ConsiderAnchor(int anchor, Vector2 point, Vector2 slack, ref int best, ref float bestDistance)
        {
            var anchorPoint = GetAnchorPoint(anchor, slack);
            var distance = (point - anchorPoint).sqrMagnitude;
            if (distance >= bestDistance)
            {
                return;
            }

            best = anchor;
            bestDistance = distance;
        }

        /// <summary>
        /// Codes not listed, including First, map to zero, which is the center anchor.
        /// </summary>
        private static Vector2 GetAnchorPoint(int anchor, Vector2 slack)
        {
            switch (anchor)
            {
                case LabelKeys.Code101:
                case LabelKeys.Code201:
                    return new Vector2(0f, slack.y);
                case LabelKeys.Code102:
                case LabelKeys.Code202:
                    return new Vector2(0f, -slack.y);
                case LabelKeys.Code104:
                case LabelKeys.Code203:
                    return new Vector2(slack.x, 0f);
                case LabelKeys.Code103:
                case LabelKeys.Code204:
                    return new Vector2(-slack.x, 0f);
            }

            return Vector2.zero;
        }

        /// <summary>
        /// Mathf.DeltaAngle handles wrap-around: 359 snaps to 360 with a delta of -1, so it is
        /// aligned, while 93 snaps to 90 with a delta of 3, so it is not.
        /// </summary>
        private static bool IsAxisAligned(float angle)
        {
            var snapped = Mathf.Round(angle / 90f) * 90f;
            return Mathf.Abs(Mathf.DeltaAngle(angle, snapped)) <= AngleTolerance;
        }

        private static float SafeDivide(float value, float divisor)
        {
            if (divisor <= GeometryUtil.Epsilon)
            {
                return 0f;
            }

            return value / divisor;
        }
    }
}
