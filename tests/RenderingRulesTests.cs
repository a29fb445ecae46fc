using App.Factories;
using UnityEngine;
using Xunit;

namespace ElvoLia.Tests
{
    public partial class RenderingRulesTests
    {
        private static void AssertVector(Vector3 expected, Vector3 actual)
        {
            Assert.Equal(expected.x, actual.x, 3);
            Assert.Equal(expected.y, actual.y, 3);
            Assert.Equal(expected.z, actual.z, 3);
        }

        [Fact]
        public void HierarchyBoundsJoinTheScaledRendererAndColliderShapes()
        {
            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.transform.position = new Vector3(10f, 0f, 0f);
            cube.transform.localScale = new Vector3(2f, 2f, 2f);
            var box = cube.GetComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.5f, 0f);
            box.size = new Vector3(2f, 1f, 2f);

            Bounds bounds = BoundsCalculator.ComputeHierarchyBounds(cube);

            AssertVector(new Vector3(8f, -1f, -2f), bounds.min);
            AssertVector(new Vector3(12f, 2f, 2f), bounds.max);

            var capsuleHolder = new GameObject("capsule");
            var capsule = capsuleHolder.AddComponent<CapsuleCollider>();
            capsule.radius = 0.5f;
            capsule.height = 3f;
            capsule.direction = 2;

            AssertVector(new Vector3(1f, 1f, 3f), BoundsCalculator.ComputeHierarchyBounds(capsuleHolder).size);
            Object.DestroyImmediate(cube);
            Object.DestroyImmediate(capsuleHolder);
        }
    }
}
