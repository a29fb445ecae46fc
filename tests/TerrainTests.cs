using System.Linq;
using System.Threading;
using AnimatorExport;
using App.AssetPaths;
using ElvoLia.NimbleModifications;
using ElvoLia.Terrain.Core;
using ElvoLia.Tickets;
using Execution;
using UnityEngine;
using Xunit;
using ExecutionContext = Execution.ExecutionContext;

namespace ElvoLia.Tests
{
    [Collection("Unity editor")]
    public class TerrainTests
    {
        static TerrainTests()
        {
            TestEditor.Start("terrain");
        }

        // One height map from a Perlin template and one texture layer over every height and slope,
        // as the terrain generator's output carries them.
        private const string AssignmentJson = @"{
  ""Identifier_TA"": ""Ground"",
  ""HeightMaps_TA"": [ { ""Template_HT"": { ""TemplateName_HT"": ""Hills"", ""FastNoise_HT"": {
      ""Seed_TA"": 7, ""NoiseType_TA"": 3, ""FractalType_TA"": 1, ""Frequency_TA"": 0.02, ""Octaves_TA"": 4,
      ""Lacunarity_TA"": 2, ""Gain_TA"": 0.5, ""AmplitudeMeters_TA"": 20 } },
    ""HeightScale_HT"": 1, ""HeightMapScale_HT"": 1, ""NoiseScaleMultiplier_HT"": 1 } ],
  ""Textures_TA"": [ { ""Layer_TA"": { ""Name"": ""Grass"", ""MinHeight"": 0, ""MaxHeight"": 1, ""MinSlope"": 0, ""MaxSlope"": 1 }, ""Path_TA"": ""Assets/Grass.png"" } ]
}";

        [Fact]
        public void AssignmentRaisesHeightsPaintsItsLayerAndItsSnapshotRestoresTheFlatTerrain()
        {
            var ground = new GameObject("Ground");
            var terrain = ground.AddComponent<UnityEngine.Terrain>();
            var data = new TerrainData { heightmapResolution = 33, alphamapResolution = 16, size = new Vector3(100f, 50f, 100f) };
            terrain.terrainData = data;

            TerrainAssignment assignment = TerrainAssignmentFactory.Parse(null, null, AssignmentJson);
            var ticket = new Ticket("session", "prompt", null, null, null, null, null, null, new NimbleRegistry());
            var context = new ExecutionContext(ground, null, ground.name, new AssetPathManager(System.IO.Path.GetTempPath()), ticket);
            IModificationHandler handler = assignment;

            Assert.True(handler.CanApply(context));
            // Revert is the path that applies the assignment; its later steps run in the background
            // until the progress count falls back to zero.
            Assert.Equal(ModificationResult.OBJECT_MODIFIED, handler.Revert(context));
            for (int i = 0; i < 400 && ProgressBarGuard.HasActiveProgress(); i++)
                Thread.Sleep(25);

            float[,] raised = terrain.terrainData.GetHeights(0, 0, 33, 33);
            Assert.True(raised.Cast<float>().Min() > 0f);
            Assert.True(raised.Cast<float>().Max() > raised.Cast<float>().Min());
            Assert.Equal(new[] { "Grass" }, terrain.terrainData.terrainLayers.Select(l => l.name));
            Assert.All(terrain.terrainData.GetAlphamaps(0, 0, 16, 16).Cast<float>(), w => Assert.Equal(1f, w));

            // Execute restores the snapshot taken before the first apply.
            Assert.Equal(ModificationResult.OBJECT_MODIFIED, handler.Execute(context));
            Assert.All(terrain.terrainData.GetHeights(0, 0, 33, 33).Cast<float>(), h => Assert.Equal(0f, h));
            Assert.Equal(0, terrain.terrainData.alphamapLayers);
        }

        /// <summary>
        /// Border smoothing of a 2x2 tile grid gives the four corner samples at the junction the
        /// same height, also when the tile diagonal to the first one holds the highest.
        /// </summary>
        [Fact]
        public void BorderSmoothingMatchesAllFourCornersAtAJunction()
        {
            var tiles = new[] { (0f, 0f), (10f, 0f), (0f, 10f), (10f, 10f) }.Select(p =>
            {
                var tile = new GameObject("Tile").AddComponent<UnityEngine.Terrain>();
                tile.transform.position = new Vector3(p.Item1, 0f, p.Item2);
                tile.terrainData = new TerrainData { heightmapResolution = 33, size = new Vector3(10f, 10f, 10f) };
                return tile;
            }).ToList();
            tiles[3].terrainData.SetHeights(0, 0, new float[,] { { 0.5f } });

            TerrainTopologyUtils.SmoothHeightsAcrossBorders(tiles);

            Assert.Equal(new[] { 0.5f, 0.5f, 0.5f, 0.5f }, new[]
            {
                tiles[0].terrainData.GetHeights(32, 32, 1, 1)[0, 0], tiles[1].terrainData.GetHeights(0, 32, 1, 1)[0, 0],
                tiles[2].terrainData.GetHeights(32, 0, 1, 1)[0, 0], tiles[3].terrainData.GetHeights(0, 0, 1, 1)[0, 0],
            });
        }
    }
}
