using System.Linq;
using System.Threading;
using AnimatorExport;
using App.AssetPaths;
using ElvoLia.NimbleModifications;
using ElvoLia.Tickets;
using Execution;
using UnityEngine;
using Xunit;
using ExecutionContext = Execution.ExecutionContext;

namespace ElvoLia.Tests
{
    public class TerrainTests
    {
        // One height map from a Perlin template and one texture layer over every height and slope,
        // as the terrain generator's output carries them.
        private const string AssignmentJson = @"{
  ""Identifier_TA"": ""Ground"",
  ""HeightMaps_TA"": [ { ""Template_HT"": { ""TemplateName_HT"": ""Hills"", ""FastNoise_HT"": {
      ""Seed_TA"": 7, ""NoiseType_TA"": 3, ""FractalType_TA"": 1, ""Frequency_TA"": 0.02, ""Octaves_TA"": 4,
      ""Lacunarity_TA"": 2, ""Gain_TA"": 0.5, ""AmplitudeMeters_TA"": 20 } },
    ""HeightScale_HT"": 1, ""HeightMapScale_HT"": 1, ""NoiseScaleMultiplier_HT"": 1 } ],
  ""Textures_TA"": [ { ""Layer_TA"": { ""Name"": ""Grass"", ""MinHeight"": 0, ""MaxHeight"": 1, ""MinSlope"": 0, ""MaxSlope"": 1 } } ]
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
    }
}
