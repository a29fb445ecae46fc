using Common;
using ElvoLia.Assets;
using Localization;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace ElvoLia.Tests
{
    [Collection("Unity editor")]
    public partial class RenderingRulesTests
    {
        static RenderingRulesTests()
        {
            TestEditor.Start("blocks");
        }

        // The keys are the hidden names the parser reads: block object, id, size, outline. The
        // builder reads the stored payload back through ParseRootObject.
        [Fact]
        public void BlockMeshIsItsSizedBoxCutToTheOutlineItInheritsFromTheRoot()
        {
            var plain = new JObject
            {
                [StringTable.ac()] = new JObject
                {
                    [StringTable.gv()] = "plain",
                    [StringTable.gw()] = new JArray(2f, 3f, 4f)
                }
            };
            Assert.True(BlockJsonParser.ParseBlock(plain, out NimbleBlock box));
            Mesh cached = null;
            Mesh boxMesh = BlockMeshBuilder.BuildMesh(box, ref cached);
            Assert.Same(boxMesh, cached);
            Assert.Equal(24, boxMesh.vertexCount);
            Assert.Equal(36, boxMesh.triangles.Length);
            AssertVector(new Vector3(2f, 3f, 4f), boxMesh.bounds.size);

            var outlined = new JObject
            {
                [StringTable.gx()] = new JArray(new JArray(0f, 0f), new JArray(1f, 0f), new JArray(1f, 1.5f), new JArray(0f, 1.5f)),
                [StringTable.ac()] = new JObject
                {
                    [StringTable.gv()] = "outlined",
                    [StringTable.gw()] = new JArray(2f, 3f, 4f)
                }
            };
            Assert.True(BlockJsonParser.ParseBlock(outlined, out NimbleBlock block));
            cached = null;
            Mesh mesh = BlockMeshBuilder.BuildMesh(block, ref cached);
            AssertVector(new Vector3(1f, 1.5f, 4f), mesh.bounds.size);
            AssertVector(Vector3.zero, mesh.bounds.min);
            // The box's faces cut to the outline's two triangles, unwelded: three corners each.
            Assert.Equal(33, mesh.triangles.Length / 3);
            Assert.Equal(99, mesh.vertexCount);
        }
    }
}
