/*
 * Parses the builder's reply in two stages and copies the result into the ticket's process data.
 * The outer JSON is read as an envelope whose Payload is itself a JSON string holding the output
 * contents. A blank reply, a parse failure, or an empty payload or contents logs a message and
 * returns before anything is written. On success it fills scripts, setup text, animator setups and
 * the scene patch, adds planned model assets and the solution summary to the ticket, applies
 * terrain output, and builds particle modifications whose missing assets join the same asset
 * basket. The filled data is logged last.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AnimatorExport;
using App.AssetPaths;
using ElvoLia;
using ElvoLia.Assets;
using ElvoLia.ParticleSystems;
using ElvoLia.Tickets;

namespace TicketProcessing
{
    internal static class TicketResponseProcessor
    {
        internal static void ProcessResponseJson(string unifiedBuilderResponse, TicketProcessData ticketProcessData)
        {
            if (string.IsNullOrWhiteSpace(unifiedBuilderResponse))
            {
                Logger.LogDetail(Localization.StringTable.EmptyBuilderResponseMessage());
                return;
            }

            BuilderResponseEnvelope wrapper;
            UnifiedBuilderOutputContentsDto contents;

            try
            {
                wrapper = JsonConvert.DeserializeObject<BuilderResponseEnvelope>(unifiedBuilderResponse);
            }
            catch (Exception ex)
            {
                Logger.LogNote(string.Format(Localization.StringTable.BuilderResponseParseErrorFormat(), ex));
                return;
            }

            // A null result from deserializing the envelope, such as the literal "null", has no
            // payload either.
            if (string.IsNullOrWhiteSpace(wrapper?.Payload))
            {
                Logger.LogDetail(Localization.StringTable.EmptyBuilderContentsMessage());
                return;
            }

            try
            {
                contents = JsonConvert.DeserializeObject<UnifiedBuilderOutputContentsDto>(wrapper.Payload);
            }
            catch (Exception ex)
            {
                Logger.LogNote(string.Format(Localization.StringTable.BuilderContentsParseErrorFormat(), ex));
                return;
            }

            if (contents == null)
            {
                Logger.LogDetail(Localization.StringTable.EmptyBuilderContentsMessage());
                return;
            }

            // Fields are assigned only after both parses succeed, so a bad reply leaves earlier
            // values in place.
            ticketProcessData.ScriptBuilderResponses = ParseScripts(contents.ScriptWriterOutputs);
            // The setup output is kept as compact JSON text, and a missing one becomes an empty
            // string.
            ticketProcessData.ScriptRefSetupSection = contents.ScriptSetupperOutput?.ToString(Formatting.None) ?? string.Empty;
            ticketProcessData.AnimatorControllerWritersResponse = contents.AnimationSetups;
            ticketProcessData.ScenePatch = contents.ScenePatch;
            // The section is read from the payload text, not from the outer reply.
            ticketProcessData.ScenePatchResponseSection = BuildScenePatchSection(wrapper.Payload, contents.ScenePatch);

            TicketAssetLoader.AddPlannedAssets(ticketProcessData, AssetListBuilder.ExtractVisualAssets(contents));
            ticketProcessData.Ticket.AddResponse(contents.SolutionSummaryOutput ?? string.Empty, TextResponseType.FINAL, Localization.StringTable.SolutionSummaryLabel());
            ApplyTerrain(ticketProcessData, contents);
            // Particle parsing also adds missing assets to the ticket's basket, after the visual
            // model assets added above.
            ticketProcessData.ParticleSystemIDsToModifications = BuildParticleModifications(contents, ticketProcessData.Ticket?.AssetBasket);

            Logger.LogTicket(ticketProcessData);
        }

        private static List<NimbleScript> ParseScripts(JToken scriptWriterOutputs)
        {
            var result = new List<NimbleScript>();
            // Accepts two shapes: an object mapping script names to their text, or anything else
            // read as a list of NimbleScript items. Null yields an empty list.
            if (scriptWriterOutputs == null || scriptWriterOutputs.Type == JTokenType.Null)
                return result;

            if (scriptWriterOutputs.Type == JTokenType.Object)
            {
                foreach (var property in scriptWriterOutputs.Children<JProperty>())
                {
                    // Entries whose name or text is blank are dropped, and kept names are trimmed
                    // and passed to AssetPathManager.AddExtension.
                    if (string.IsNullOrWhiteSpace(property.Name))
                        continue;

                    var contents = property.Value?.Value<string>();
                    if (string.IsNullOrWhiteSpace(contents))
                        continue;

                    result.Add(new NimbleScript
                    {
                        ScriptName = AssetPathManager.AddExtension(property.Name.Trim()),
                        Contents = property.Value.Value<string>()
                    });
                }

                return result;
            }

            // A null result from conversion is treated as an empty list, and null items or ones
            // with a blank name or contents are skipped.
            foreach (var script in scriptWriterOutputs.ToObject<List<NimbleScript>>() ?? new List<NimbleScript>())
            {
                if (script == null || string.IsNullOrWhiteSpace(script.ScriptName) || string.IsNullOrWhiteSpace(script.Contents))
                    continue;

                script.ScriptName = AssetPathManager.AddExtension(script.ScriptName.Trim());
                result.Add(script);
            }

            return result;
        }

        private static void ApplyTerrain(TicketProcessData ticketProcessData, UnifiedBuilderOutputContentsDto contents)
        {
            // Blank terrain output leaves TerrainGenerationResponse untouched and imports nothing.
            // Otherwise the text is rewritten by ReplaceSegment first, so the stored text and the
            // importer see the same version.
            var terrainGeneratorResponse = contents.TerrainGeneratorOutput ?? string.Empty;
            if (string.IsNullOrWhiteSpace(terrainGeneratorResponse))
                return;

            terrainGeneratorResponse = TicketTextHelpers.ReplaceSegment(terrainGeneratorResponse);
            ticketProcessData.TerrainGenerationResponse = terrainGeneratorResponse;
            TerrainTextureImporter.ImportTerrainTextures(ticketProcessData, terrainGeneratorResponse);
        }

        private static Dictionary<string, ParticleSystemModification> BuildParticleModifications(UnifiedBuilderOutputContentsDto contents, AssetBasket assetBasket)
        {
            // With ordinal keys, class ids that differ only in case stay separate, and a repeated
            // id keeps the last output seen.
            var pendingJsonById = new Dictionary<string, string>(StringComparer.Ordinal);
            // A missing list still goes through the parser, which returns a new empty dictionary
            // rather than null.
            if (contents.ParticleSystemTargetData == null)
                return ParseParticleModifications(pendingJsonById, assetBasket);

            foreach (var outputDto in contents.ParticleSystemTargetData)
            {
                if (outputDto == null || string.IsNullOrWhiteSpace(outputDto.ClassId) || string.IsNullOrWhiteSpace(outputDto.Output))
                    continue;

                pendingJsonById[outputDto.ClassId] = outputDto.Output;
            }

            return ParseParticleModifications(pendingJsonById, assetBasket);
        }

        private static Dictionary<string, ParticleSystemModification> ParseParticleModifications(Dictionary<string, string> pendingJsonById, AssetBasket assetBasket)
        {
            var modifications = new Dictionary<string, ParticleSystemModification>(StringComparer.Ordinal);
            if (pendingJsonById == null || pendingJsonById.Count == 0)
                return modifications;

            foreach (var kvp in pendingJsonById)
            {
                if (string.IsNullOrWhiteSpace(kvp.Key) || string.IsNullOrWhiteSpace(kvp.Value))
                    continue;

                // Missing assets are added even when no modification is returned; only a non-null
                // modification is stored under its class id.
                var (modification, missingAssets) = ParticleLLMParser.Parse(kvp.Value);
                if (modification != null)
                    modifications[kvp.Key] = modification;

                ActionEnricher.AddPlannedAssets(assetBasket, missingAssets);
            }

            return modifications;
        }

        private static string BuildScenePatchSection(string unifiedBuilderResponse, ElvoLia.Parsing.ScenePatchData scenePatch)
        {
            // Prefers the raw scene patch node from the payload, pretty-printed as given, found
            // under the key from the string table. If the payload is blank, unparsable or lacks
            // that key, it serializes the typed ScenePatch instead, and any serialization error
            // gives an empty string.
            if (!string.IsNullOrWhiteSpace(unifiedBuilderResponse))
            {
                try
                {
                    var root = JsonConvert.DeserializeObject<JObject>(unifiedBuilderResponse);
                    var token = root?[Localization.StringTable.ScenePatchKey()];
                    if (token != null && token.Type != JTokenType.Null)
                        return token.ToString(Formatting.Indented);
                }
                catch
                {
                }
            }

            if (scenePatch == null)
                return string.Empty;

            try
            {
                return JsonConvert.SerializeObject(scenePatch, Formatting.Indented);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
