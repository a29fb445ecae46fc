/*
 * Pairs a ticket ID with a list of scene GameObjects for Unity serialization only; it has no JSON
 * attributes, and the list starts empty.
 */
using ElvoLia.Tickets;
using Newtonsoft.Json;
using System;
using ElvoLia.UI;
using UnityEngine;
using System.Collections.Generic;

namespace ElvoLia.Database.Data
{
    [Serializable]
    internal class TicketSceneState
    {
        [SerializeField] internal string ticketId;
        [SerializeField]
        internal List<GameObject> sceneGameObjects = new List<GameObject>();
    }
}
