/*
 * Turns a download payload into flat lists of meshes, audio clips and material labels to fetch.
 * Each Plan method is independent and reads one part of the payload. A null payload or a missing
 * part yields an empty list rather than null, and entries with no usable name or id are dropped.
 */
using System;
using System.Collections.Generic;
using Common;
using ElvoLia.Parsing;
using ElvoLia.WebDataTypes;

namespace App.Factories
{
    internal static class DownloadPlanner
    {
        internal static List<PlannedMesh> PlanMeshes(UnifiedDownloadPayload payload)
        {
            List<PlannedMesh> meshes = new List<PlannedMesh>();
            // Both the payload and its Models wrapper may be null. Either case leaves section null
            // and returns the empty list.
            Models3DSection section = payload != null ? payload.Models?.Models : null;
            if (section == null)
            {
                return meshes;
            }
            // Main models are added before minor ones, and each keeps its IsCharacter flag. Names
            // are not checked for duplicates, so the same name can be planned twice.
            if (section.Main != null)
            {
                foreach (Model3DSpec spec in section.Main)
                {
                    if (spec != null && !string.IsNullOrWhiteSpace(spec.Name))
                    {
                        meshes.Add(new PlannedMesh
                        {
                            Name = spec.Name,
                            Description = spec.Description ?? string.Empty,
                            IsCharacter = spec.IsCharacter,
                            IsMinor = false
                        });
                    }
                }
            }
            if (section.Minor != null)
            {
                foreach (Model3DSpec spec in section.Minor)
                {
                    if (spec != null && !string.IsNullOrWhiteSpace(spec.Name))
                    {
                        meshes.Add(new PlannedMesh
                        {
                            Name = spec.Name,
                            Description = spec.Description ?? string.Empty,
                            IsCharacter = spec.IsCharacter,
                            IsMinor = true
                        });
                    }
                }
            }
            return meshes;
        }

        internal static List<PlannedAudioClip> PlanAudioClips(UnifiedDownloadPayload payload)
        {
            List<PlannedAudioClip> clips = new List<PlannedAudioClip>();
            List<AudioClipSpec> specs = payload != null ? payload.AudioClips?.Clips : null;
            if (specs == null || specs.Count == 0)
            {
                return clips;
            }
            // Clips keep payload order, and a null Description becomes an empty string.
            foreach (AudioClipSpec spec in specs)
            {
                if (spec != null && !string.IsNullOrWhiteSpace(spec.Name))
                {
                    clips.Add(new PlannedAudioClip
                    {
                        Name = spec.Name,
                        Description = spec.Description ?? string.Empty
                    });
                }
            }
            return clips;
        }

        internal static List<ResourceLabel> PlanMaterials(UnifiedDownloadPayload payload)
        {
            List<ResourceLabel> materials = new List<ResourceLabel>();
            Dictionary<string, UnifiedDownloadMaterialDto> source = payload != null ? payload.Materials : null;
            if (source == null || source.Count == 0)
            {
                return materials;
            }
            // Ids are compared after trimming and ignoring case, and the first occurrence wins in
            // the dictionary's enumeration order.
            HashSet<string> seenIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, UnifiedDownloadMaterialDto> entry in source)
            {
                UnifiedDownloadMaterialDto material = entry.Value;
                string id = material != null ? material.Id : null;
                // A material with no Id of its own falls back to its dictionary key. For example,
                // key brick with a null Id gives brick, and another entry whose Id is " Brick "
                // trims to Brick, matches ignoring case and is skipped.
                if (string.IsNullOrWhiteSpace(id))
                {
                    id = entry.Key;
                }
                id = id?.Trim();
                if (!string.IsNullOrWhiteSpace(id) && seenIds.Add(id))
                {
                    // When the entry's value is null, the label gets the key as its id and null
                    // for both description and source step.
                    materials.Add(new ResourceLabel(id, material != null ? material.Description : null, material != null ? material.SourceStep : null));
                }
            }
            return materials;
        }
    }
}
