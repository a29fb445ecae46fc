using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Config;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace ElvoLia.Tests
{
    [Collection("Unity editor")]
    public class PushedCommandTests
    {
        private static readonly string Project;

        static PushedCommandTests()
        {
            Project = TestEditor.Start("commands");
        }

        private static TicketProcessData NewData()
        {
            return new TicketProcessData(TestEditor.NewTicket(), CancellationToken.None, TaskScheduler.Default, null);
        }

        /// <summary>
        /// One pushed event as FetchContext.ProcessTicket runs it: the factory, then ProcessAsync
        /// (with the editor loop stepping) or CanProcess, then the result as the JSON posted back.
        /// </summary>
        private static async Task<(bool Processed, JToken Result)> Run(string type, string payload, TicketProcessData data)
        {
            var command = PushedCommandFactory.CreateFromType(type, payload, 3);
            bool processed;
            if (command is IAsyncResultProvider<object> asyncCommand)
            {
                // Its scene reads are queued to the editor thread, which the editor loop runs.
                Task<bool> task = asyncCommand.ProcessAsync(data);
                for (int i = 0; i < 500 && !task.IsCompleted; i++)
                {
                    UnityEditor.EditorApplication.Step();
                    await Task.Delay(10);
                }
                processed = await task;
            }
            else
            {
                processed = command.CanProcess(data);
            }
            object result = command.GetResult();
            return (processed, result == null ? null : JToken.FromObject(result));
        }

        private static JToken Gunzip(JToken base64)
        {
            using var input = new GZipStream(new MemoryStream(Convert.FromBase64String((string)base64)), CompressionMode.Decompress);
            using var reader = new StreamReader(input, Encoding.UTF8);
            return JToken.Parse(reader.ReadToEnd());
        }

        private static string Search(string name)
        {
            return "{\"command\":\"" + StringTable.OpSearchScene() + "\",\"params\":{\"result\":{\"contextName\":\"" + name + "\"}}}";
        }

        [Fact]
        public async Task SceneSearchesListTheSceneAndManageMergesTheirGroupsIntoTheContext()
        {
            string name = "Crate-" + Guid.NewGuid().ToString("N");
            var crate = GameObject.CreatePrimitive(PrimitiveType.Cube);
            crate.name = name;
            var lamp = new GameObject("Lamp");
            lamp.transform.SetParent(crate.transform);
            try
            {
                var data = NewData();

                var (found, group) = await Run("scene.search_source", Search("first"), data);
                Assert.True(found);
                Assert.Equal("first", (string)group["id"]);
                JToken crateNode = group["data"]["objects"].Single(o => (string)o["name"] == name);
                Assert.Equal("Lamp", (string)crateNode["children"].Single()["name"]);
                Assert.True((await Run("scene.search_source", Search("second"), data)).Processed);

                string merge = "{\"command\":\"" + StringTable.OpManageSceneContext() + "\",\"params\":{\"operation\":\"" + StringTable.Tz()
                               + "\",\"contextIds\":{\"base\":\"first\",\"others\":[\"second\"]},\"finalContextName\":\"merged\"}}";
                var (merged, mergeResult) = await Run("scene.manage_result", merge, data);
                Assert.True(merged);
                Assert.Contains(name, (string)mergeResult["Context"]);

                // Only the merged group is staged: the context the backend fetches holds it alone,
                // and the scene hierarchy is filtered to its objects.
                var (_, context) = await Run("context.fetch", "{}", data);
                JToken sceneGroup = context["context"]["scene"]["groups"].Single();
                Assert.Equal("merged", (string)sceneGroup["name"]);
                Assert.Contains(sceneGroup["data"]["objects"], o => (string)o["name"] == name);

                var (built, hierarchy) = await Run("scene.hierarchy_json", "{}", data);
                Assert.True(built);
                Assert.Contains("\"" + name + "\"", hierarchy["sceneHierarchyJson"].ToString(Formatting.None));
                var (_, cut) = await Run("scene.hierarchy_json", "{\"params\":{\"maxCharacters\":20}}", data);
                Assert.True((bool)cut["Item2"]);
                Assert.Equal(20, ((string)cut["Item4"]).Length);

                // A manage of a group that no search made is refused.
                string unknown = merge.Replace("\"first\"", "\"nowhere\"");
                Assert.False((await Run("scene.manage_result", unknown, data)).Processed);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(crate);
            }
        }

        [Fact]
        public async Task DiagnosticsEchoThePingAndListTheSceneAndTheAssets()
        {
            string name = "Crate-" + Guid.NewGuid().ToString("N");
            var crate = new GameObject(name);
            new GameObject("Lid").transform.SetParent(crate.transform);
            var tree = new GameObject("Pine");
            UnityEditor.PrefabUtility.SaveAsPrefabAsset(tree, "Assets/Trees/Pine.prefab");
            try
            {
                var data = NewData();

                var (pinged, echo) = await Run("ping", "hello", data);
                Assert.True(pinged);
                Assert.Equal(StringTable.uL() + "hello", (string)echo["message"]);
                Assert.Equal(StringTable.ul(), (string)(await Run("ping", " ", data)).Result["message"]);

                var (listed, scene) = await Run("scene.list_gameobjects", "{}", data);
                Assert.True(listed);
                JToken crateNode = scene["roots"].Single(r => (string)r["name"] == name);
                Assert.Equal("Lid", (string)crateNode["children"].Single()["name"]);
                var (_, zipped) = await Run("scene.list_gameobjects", "{\"params\":{\"compression\":\"gzip\"}}", data);
                Assert.Equal((int)scene["count"], (int)Gunzip(zipped["compressed"])["count"]);

                var (assets, compressed) = await Run("assets.list", "{\"compression\":\"gzip\"}", data);
                Assert.True(assets);
                string listing = Gunzip(compressed["compressed"]).ToString(Formatting.None);
                Assert.Contains("\"Trees\"", listing);
                Assert.Contains("\"Pine.prefab\"", listing);
                // Only a gzip listing is offered.
                Assert.False((await Run("assets.list", "{\"compression\":\"none\"}", data)).Processed);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(crate);
                UnityEngine.Object.DestroyImmediate(tree);
            }
        }

        [Fact]
        public async Task FoliageInstancesAreAddedInsideTheTerrainAsTreesOfThePrefab()
        {
            var bush = new GameObject("Bush");
            UnityEditor.PrefabUtility.SaveAsPrefabAsset(bush, "Assets/Bush.prefab");
            var ground = new GameObject("Meadow");
            ground.transform.position = new Vector3(100f, 0f, 0f);
            var terrain = ground.AddComponent<UnityEngine.Terrain>();
            terrain.terrainData = new TerrainData { heightmapResolution = 33, size = new Vector3(100f, 50f, 200f) };
            try
            {
                string payload = "{\"terrain_name\":\"meadow\",\"prefab_path\":\"Assets/Bush.prefab\",\"instances\":["
                                 + "{\"x\":150,\"z\":50,\"rotation\":1.5,\"height_scale\":2},{\"x\":10,\"z\":50}]}";
                var (added, result) = await Run("terrain.add-foliage-instances", payload, NewData());

                Assert.True(added);
                Assert.Equal(1, (int)result["added_count"]);
                Assert.Equal(1, (int)result["skipped_count"]);
                Assert.Equal("Bush", terrain.terrainData.treePrototypes.Single().prefab.name);
                TreeInstance instance = terrain.terrainData.treeInstances.Single();
                Assert.Equal(0.5f, instance.position.x, 4);
                Assert.Equal(0.25f, instance.position.z, 4);
                Assert.Equal(2f, instance.heightScale);

                // A second command with the same prefab reuses its prototype.
                Assert.True((await Run("terrain.add-foliage-instances", payload, NewData())).Processed);
                Assert.Single(terrain.terrainData.treePrototypes);
                Assert.Equal(2, terrain.terrainData.treeInstances.Length);
                Assert.False((await Run("terrain.add-foliage-instances", payload.Replace("meadow", "desert"), NewData())).Processed);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(ground);
                UnityEngine.Object.DestroyImmediate(bush);
            }
        }

        [Fact]
        public async Task FileCreateWritesUnderTheProjectAndRefusesAPathOutsideIt()
        {
            string Payload(string relativeName) => new JObject
            {
                [StringTable.CF()] = StringTable.Uu(),
                [StringTable.BU()] = relativeName,
                [StringTable.pH()] = "hello"
            }.ToString();

            var (written, _) = await Run("file.create", Payload("Assets/Notes/notes.txt"), NewData());
            Assert.True(written);
            Assert.Equal("hello", File.ReadAllText(Path.Combine(Project, "Assets", "Notes", "notes.txt")));

            Assert.False((await Run("file.create", Payload("Assets/Notes/notes.txt"), NewData())).Processed);
            Assert.False((await Run("file.create", Payload("../outside.txt"), NewData())).Processed);
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(Project), "outside.txt")));
        }

        [Fact]
        public async Task ScreenshotCommandsCaptureTheirTargetsAndRefuseTheOtherOperationsPayload()
        {
            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.name = "Shot-" + Guid.NewGuid().ToString("N");
            try
            {
                // The backend names its targets by the ids that a scene search gave it.
                var data = NewData();
                var (_, group) = await Run("scene.search_source", Search("shot"), data);
                string id = (string)group["data"]["objects"].Single(o => (string)o["name"] == cube.name)["id"];
                string payload = "{\"command\":\"" + StringTable.OpTakeScreenshot() + "\",\"params\":{\"targets\":[\""
                                 + id + "\"],\"camera_settings\":{\"width\":32,\"height\":24}}}";

                var (captured, result) = await Run(StringTable.OpTakeScreenshot(), payload, data);
                Assert.True(captured);
                Assert.Equal(32, (int)result["CameraFrame_CR"]["Width_SCF"]);
                Assert.False(string.IsNullOrEmpty((string)result["ScreenshotId_CR"]));

                // The prefab screenshot's builder refuses a payload that names the scene operation.
                var prefabs = PushedCommandFactory.CreateFromType(StringTable.OpTakeScreenshotOfPrefab(), payload);
                Assert.False(prefabs.CanProcess(data));
                Assert.StartsWith(StringTable.uc(), prefabs.GetName());
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(cube);
            }
        }

        /// <summary>
        /// File search areas: an area inside another one, reached from it at the depth limit, still
        /// has its own contents collected down to the limit.
        /// </summary>
        [Fact]
        public void ASearchAreaInsideAnotherIsCollectedToItsOwnDepth()
        {
            var index = FileSearchIndex.CreateIndex(new List<FileSearchNode>
            {
                new FileSearchNode("Assets", "Assets", "", "Assets", FileNodeKind.Folder),
                new FileSearchNode("Assets/Trees", "Trees", "Assets", "Assets/Trees", FileNodeKind.Folder, "Assets"),
                new FileSearchNode("Assets/Trees/Pine.prefab", "Pine.prefab", "Assets/Trees", "Assets/Trees/Pine.prefab", FileNodeKind.File, "Assets/Trees")
            });
            var areas = FileSearchResolver.ResolveSelectionList(index, null, new List<string> { "Assets", "Assets/Trees" }).MatchedNodes;

            var found = DepthLimitedNodeCollector.CollectWithinDepth(areas, index, 1).Select(n => n.Id);
            Assert.Equal(new[] { "Assets", "Assets/Trees", "Assets/Trees/Pine.prefab" }, found);
        }

        /// <summary>
        /// File search selection: a file named by its node id, or matched among the given nodes,
        /// comes out after its ancestor folders.
        /// </summary>
        [Fact]
        public void ASelectedFileComesWithItsAncestorFolders()
        {
            var index = FileSearchIndex.CreateIndex(new List<FileSearchNode>
            {
                new FileSearchNode("d1", "Assets", "", "Assets", FileNodeKind.Folder),
                new FileSearchNode("f1", "A.cs", "d1", "Assets/A.cs", FileNodeKind.File, "Assets")
            });
            string[] Select(List<FileSearchNode> nodes, HashSet<string> visible, HashSet<string> indexed)
                => FileSearchSelector.SelectMatchingNodes(nodes, index, visible, indexed, true).Select(n => n.Id).ToArray();

            Assert.Equal(new[] { "d1", "f1" }, Select(null, null, new HashSet<string> { "f1" }));
            Assert.Equal(new[] { "d1", "f1" }, Select(index.AllNodes, new HashSet<string> { "Assets/A.cs" }, null));
        }

        /// <summary>
        /// The registry's tree report: a file line sits one level below its folder line.
        /// </summary>
        [Fact]
        public void TheTreeReportIndentsFilesUnderTheirFolder()
        {
            string type = FileRegistry.SupportedFileExtensions[0];
            var registry = new NimbleRegistry();
            registry.RegisterFile(Path.Combine(Application.dataPath, "Trees", "Pine." + type), type);

            Assert.True(App.AssetPaths.RegistryReport.TryWriteTreeReport(registry, out string report));
            Assert.Contains("\n  Trees" + StringTable.DirectorySuffix() + "\n    Pine." + type + StringTable.IdOpen(), report);
        }
    }
}
