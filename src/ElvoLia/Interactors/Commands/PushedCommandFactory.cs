/*
 * Turns pushed command JSON into a command object. Create reads only the command type from the
 * JSON envelope. CreateFromType then maps the trimmed type to a concrete command and passes the
 * full JSON as its payload. Empty input, malformed JSON, a missing or unknown type, and exceptions
 * raised while building all yield an InvalidPushedCommand carrying an error message instead of
 * throwing. Two helpers build preset SearchScene commands over the active scene.
 */
using System;
using System.Collections.Generic;
using App.Config;
using App.Factories;
using Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElvoLia.Interactors.Commands
{
    internal static class PushedCommandFactory
    {
        /// <summary>
        /// The whole JSON string, not only the envelope, is passed on as the payload, so each
        /// command parses its own fields from it.
        /// </summary>
        internal static IResultProvider<object> Create(string commandJson)
        {
            if (string.IsNullOrWhiteSpace(commandJson))
            {
                return new InvalidPushedCommand("[ERROR] Invalid command: empty JSON payload.");
            }

            try
            {
                // The JSON literal null, or a missing or blank command field, gives an empty type,
                // which CreateFromType reports as a missing command type.
                var envelope = JsonConvert.DeserializeObject<SimpleCommand>(commandJson);
                var type = envelope == null || string.IsNullOrWhiteSpace(envelope.Command)
                    ? string.Empty
                    : envelope.Command.Trim();
                return CreateFromType(type, commandJson);
            }
            catch (JsonReaderException)
            {
                // Only JsonReaderException maps to the malformed-JSON message. Other failures,
                // including exceptions from command constructors, fall through to the generic
                // message below.
                return new InvalidPushedCommand("[ERROR] Invalid command: malformed JSON.");
            }
            catch (Exception exception)
            {
                return new InvalidPushedCommand("[ERROR] Invalid command: factory failed. " + exception.Message);
            }
        }

        /// <summary>
        /// commandIndex only reaches GetTicketDataCommand. Create never passes it, so on that path
        /// the command receives -1.
        /// </summary>
        internal static IResultProvider<object> CreateFromType(string commandType, string payloadJson, long commandIndex = -1)
        {
            var normalizedType = string.IsNullOrWhiteSpace(commandType) ? string.Empty : commandType.Trim();
            // These two types come from StringTable at runtime and are checked before the switch,
            // because switch case labels must be constants.
            if (normalizedType == StringTable.OpTakeScreenshot())
                return new SceneScreenshot(payloadJson);
            if (normalizedType == StringTable.OpTakeScreenshotOfPrefab())
                return new PrefabsScreenshot(payloadJson);

            // Matching is exact and case-sensitive after trimming. For example, " script.fetch "
            // selects ScriptFetchCommand, but "Script.Fetch" falls to the default case.
            switch (normalizedType)
            {
                case "scene.search_source":
                    return new SearchScene(payloadJson);
                case "scene.list_gameobjects":
                    return new SceneListGameObjects(payloadJson);
                case "scene.hierarchy_json":
                    return new SceneHierarchyJsonCommand(payloadJson);
                case "assets.list":
                    return new AssetsList(payloadJson);
                case "prefabs.search_source":
                    return new SearchPrefabs(payloadJson);
                case "files.search_source":
                    return new SearchFiles(payloadJson);
                case "file.create":
                    return new FileCreateCommand(payloadJson);
                case "scene.manage_result":
                    return new ManageSceneContextCommand(payloadJson);
                case "prefabs.manage_result":
                    return new ManagePrefabsContextCommand(payloadJson);
                case "files.manage_result":
                    return new ManageFilesContextCommand(payloadJson);
                case "context.fetch":
                    return new GetUnifiedBuilderContextCommand(payloadJson);
                case "code.find":
                    return new FindCodeCommand(payloadJson);
                case "script.fetch":
                    return new ScriptFetchCommand(payloadJson);
                case "script.compile_check":
                    return new ScriptCompileCheckCommand(payloadJson);
                case "terrain.add-foliage-instances":
                    return new TerrainAddFoliageInstances(payloadJson);
                case "ping":
                    return new PingCommand(payloadJson);
                case "debug.get_ticket_data":
                    return new GetTicketDataCommand(payloadJson, commandIndex);
                default:
                    // An empty type and an unknown type get different messages, and the unknown
                    // type is echoed back in the message.
                    return new InvalidPushedCommand(string.IsNullOrEmpty(normalizedType)
                        ? "[ERROR] Invalid command: missing required command type."
                        : "[ERROR] Invalid command: unsupported command '" + normalizedType + "'.");
            }
        }

        /// <summary>
        /// Builds a scene search with no queries over "scene:active". floatDecimals is passed
        /// through NormalizeFloatDecimals, and because the arguments are built with an object
        /// initializer, NormalizeLists is not run on them.
        /// </summary>
        internal static SearchScene CreateMinimalSceneSearchCommand(
            string resultContextName = "Scene Overview",
            bool collapseContext = false,
            int floatDecimals = 2)
        {
            return new SearchScene(
                "scene.search_source",
                new SearchArguments
                {
                    SearchQueries = new List<string>(),
                    SearchAreas = new List<string> { "scene:active" },
                    MaxDepth = -1,
                    FloatDecimals = ContextGroupRenderingSettings.NormalizeFloatDecimals(floatDecimals),
                    Bounds = null,
                    Targets = null,
                    Include = null
                },
                new ObjectContextGroup(),
                null,
                resultContextName,
                collapseContext,
                null);
        }

        /// <summary>
        /// Same shape as the minimal search, but with six fixed type queries and an Include block.
        /// That block lists the "tag" setting and, per component, field names, with empty lists for
        /// Terrain and Camera.
        /// </summary>
        internal static SearchScene CreateEssentialSceneContextCommand(
            string resultContextName = "Initial Context",
            bool collapseContext = false,
            int floatDecimals = 2)
        {
            return new SearchScene(
                "scene.search_source",
                new SearchArguments
                {
                    SearchQueries = new List<string>
                    {
                        "t:Terrain",
                        "t:Volume",
                        "t:GlobalVolume",
                        "t:Light type=Directional",
                        "t:Camera",
                        "t:Animator"
                    },
                    SearchAreas = new List<string> { "scene:active" },
                    MaxDepth = -1,
                    FloatDecimals = ContextGroupRenderingSettings.NormalizeFloatDecimals(floatDecimals),
                    Bounds = null,
                    Targets = null,
                    Include = new SearchIncludeArguments
                    {
                        Settings = new List<string> { "tag" },
                        Components = new SerializableDictionary<string, List<string>>
                        {
                            { "Terrain", new List<string>() },
                            { "Volume", new List<string> { "isGlobal" } },
                            { "GlobalVolume", new List<string> { "isGlobal" } },
                            { "Light", new List<string> { "type" } },
                            { "Camera", new List<string>() },
                            { "Animator", new List<string> { "runtimeAnimatorController" } }
                        }
                    }
                },
                new ObjectContextGroup(),
                null,
                resultContextName,
                collapseContext,
                null);
        }

    }
}
