/*
 * Stores editor view state: scroll position, editor mode, chat view width and node view zoom. A
 * fresh instance starts at width 100 and zoom 1, and a copy takes all four values.
 */
using ElvoLia.Tickets;
using Newtonsoft.Json;
using System;
using ElvoLia.UI;
using UnityEngine;

namespace ElvoLia.Database.Data
{
    [Serializable]
    internal class UIStateData
    {
        [JsonProperty("ScrollPosition")]
        [SerializeField]
        internal float ScrollPosition;
        [JsonProperty("ChatModeOn")]
        [SerializeField]
        internal NimbleEditorMode ChatMode;
        [JsonProperty("ChatViewWidth")]
        [SerializeField]
        internal float ChatViewWidth = 100;
        [JsonProperty("NodeViewZoomLevel")]
        [SerializeField]
        internal float NodeViewZoomLevel = 1;

        internal UIStateData() { }
        internal UIStateData(UIStateData other)
        {
            // A null source keeps the field initializer values, width 100 and zoom 1.
            if (other == null)
                return;

            ScrollPosition = other.ScrollPosition;
            ChatMode = other.ChatMode;
            ChatViewWidth = other.ChatViewWidth;
            NodeViewZoomLevel = other.NodeViewZoomLevel;
        }

        /// <summary>
        /// Newtonsoft.Json passes a type default for any key missing from the JSON, so an object
        /// without a zoom value loads with zoom 0, not 1.
        /// </summary>
        [JsonConstructor]
        internal UIStateData(
           [JsonProperty("ScrollPosition")] float scrollPosition,
           [JsonProperty("ChatMode")] NimbleEditorMode chatMode,
           [JsonProperty("ChatViewWidth")] float chatViewWidth,
           [JsonProperty("NodeViewZoomLevel")] float nodeViewZoomLevel,
           [JsonProperty("NodeViewOffset")] Vector2 nodeViewOffset)
        {
            ScrollPosition = scrollPosition;
            ChatMode = chatMode;
            ChatViewWidth = chatViewWidth;
            NodeViewZoomLevel = nodeViewZoomLevel;
        }
    }
}
