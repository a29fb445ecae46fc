/*
 * Builds a fresh registry from a scene search, and creates a tile asset from command data.
 * Populate creates an empty ticket and runs a scene search command against it. It then reads
 * ticket.registry back to build a new NimbleRegistry for the caller. GenerateTileFromCommand
 * copies name, sprite, color and collider type into a new Tile, saves it under the root path,
 * reloads the saved asset and selects it.
 */
using System;
using App.Config;
using App.Factories;
using Localization;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace App.AssetPaths
{
    internal static class RegistryPopulator
    {
        /// <summary>
        /// Hands the caller a new registry built from a scene search, in place of the one passed in.
        /// </summary>
        internal static void Populate(ref NimbleRegistry registry)
        {
            Ticket ticket = TicketFactory.CreateEmptyTicket();
            RunSceneSearch(ticket);
            // The ref parameter is reassigned to a new instance, so the caller's old registry
            // object is left untouched, and other holders of it do not see the new one.
            registry = new NimbleRegistry(ticket.registry);
        }

        internal static void RunSceneSearch(Ticket ticket)
        {
            // Populate reads ticket.registry right after this call, so the search must have filled
            // the ticket before it returns.
            PushedCommandFactory.CreateMinimalSceneSearchCommand(StringTable.Ro(), false, 2).RunSearch(ticket);
        }

        /// <summary>
        /// Each entry pairs a type name and a display name with an optional matcher. Only the third
        /// entry carries one, and it accepts only Light components whose type is Directional.
        /// </summary>
        private static readonly (string TypeName, string DisplayName, Func<Component, bool> Matcher)[]
            SpecComponentCatalog = new (string TypeName, string DisplayName, Func<Component, bool> Matcher)[]
            {
                (StringTable.pa(), StringTable.pa(), null),
                (StringTable.RP(), StringTable.Rp(), null),
                (StringTable.RQ(), StringTable.KB(),
                    component => component is Light light && light.type == LightType.Directional),
                (StringTable.Rq(), StringTable.Rq(), null),
                (StringTable.Pk(), StringTable.Pk(), null)
            };
    }

    internal static class TilepaletteGeneration
    {
        internal static void GenerateTileFromCommand(TilemapTileExe tileData)
        {
            Tile tileCopy = ScriptableObject.CreateInstance<Tile>();
            tileCopy.name = tileData.Name;
            tileCopy.sprite = SpriteLoader.LoadSprite(tileData.SpriteName);
            tileCopy.color = tileData.Color;
            // Enum.Parse is case-sensitive here and throws if the string names no ColliderType
            // member, which aborts the method before anything is saved.
            tileCopy.colliderType = (Tile.ColliderType)Enum.Parse(typeof(Tile.ColliderType), tileData.ColliderType);

            AssetPathManager outPathGen = new AssetPathManager(PathProvider.GetRootPath());
            // The path returned by SaveTileAsset is used to load the saved asset back, so the
            // selection points at the stored asset rather than the in-memory tileCopy.
            Tile newTile = AssetDatabase.LoadAssetAtPath<UnityEngine.Tilemaps.Tile>(outPathGen.SaveTileAsset(tileCopy));
            // If the load yields null, nothing is selected or validated and the method returns
            // quietly.
            if (newTile != null)
            {
                Selection.activeObject = newTile;
                UnityObjectHelper.Validate(newTile);
            }
        }
    }
}
