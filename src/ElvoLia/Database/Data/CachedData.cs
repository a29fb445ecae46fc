/*
 * Holds the persisted project state, each part under a fixed JSON key: queued floating and loading
 * actions, pending model downloads, client and session identifiers and keys, tickets,
 * subscription, UI state, settings and the project node map. Three constructors build it: a fresh
 * one with defaults and a random client ID, a deep copy of another instance, and the one
 * Newtonsoft.Json calls on load. Every path replaces missing members with empty or default
 * objects, so no top-level field is left null after construction.
 */
using ElvoLia.Planning;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.Database.Data
{
    [Serializable]
    internal class CachedData
    {
        [JsonProperty("FloatingTasks")]
        [SerializeField]
        internal List<FloatingAction> FloatingTasks;
        [JsonProperty("LoadingActions")]
        [SerializeField]
        internal List<LoadingAction> LoadingActions;
        [JsonProperty("PendingModelDownloads")]
        [SerializeField]
        internal SerializableDictionary<string, DownloadData> PendingModelDownloads;
        [JsonProperty("ClientID")]
        [SerializeField]
        internal string ClientID;
        [JsonProperty("PublicAPIKey")]
        [SerializeField]
        internal string PublicAPIKey;
        [JsonProperty("APIKey")]
        [SerializeField, HideInInspector]
        internal string APIKey;
        [JsonProperty("SessionID")]
        [SerializeField]
        internal string SessionID;
        [JsonProperty("Tickets")]
        [SerializeField]
        internal List<Ticket> Tickets;
        [JsonProperty("SubscriptionData")]
        [SerializeField]
        internal UserSubscriptionData SubscriptionData;
        [JsonProperty("UIState")]
        [SerializeField]
        internal UIStateData UIState;
        [JsonProperty("Settings")]
        [SerializeField]
        internal ElvoLiaSettings Settings;
        /// <summary>
        /// The JSON key is "NodeMap" although the field holds the whole ProjectSourceOfTruth; the
        /// JSON constructor's parameter uses the same key, and both must change together for saved
        /// data to load.
        /// </summary>
        [JsonProperty("NodeMap")]
        [SerializeField]
        internal ProjectSourceOfTruth ProjectSourceOfTruth;


        /// <summary>
        /// For creating a new project.
        /// </summary>
        internal CachedData()
        {
            FloatingTasks = new List<FloatingAction>();
            LoadingActions = new List<LoadingAction>();
            PendingModelDownloads = new SerializableDictionary<string, DownloadData>();
            // A fresh project gets a new random GUID string; the copy and JSON paths never
            // generate one, so a missing ID there becomes empty.
            ClientID = Guid.NewGuid().ToString();
            PublicAPIKey = string.Empty;
            APIKey = string.Empty;
            SessionID = string.Empty;
            Tickets = new List<Ticket>();
            SubscriptionData = new UserSubscriptionData();
            UIState = new UIStateData();
            Settings = BulidDefaultSettings();
            ProjectSourceOfTruth = new ProjectSourceOfTruth(new NodeMap());
        }



        /// <summary>
        /// For Loading an exisiting project.
        /// </summary>
        internal CachedData(CachedData other) : this()
        {
            // Because this() ran first, a null source still leaves a fully defaulted instance,
            // including a newly generated ClientID.
            if (other == null)
            {
                Logger.LogNote("Trying to copy cached data but is null");
                return;
            }

            // The lists made by this() are replaced and filled with new objects from each
            // element's own copy constructor, so no list or item object is shared with the source;
            // null entries are dropped.
            FloatingTasks = new List<FloatingAction>();
            if (other.FloatingTasks != null)
            {
                foreach (var floatingTask in other.FloatingTasks)
                {
                    if (floatingTask == null)
                        continue;

                    FloatingTasks.Add(new FloatingAction(floatingTask));
                }
            }

            LoadingActions = new List<LoadingAction>();
            if (other.LoadingActions != null)
            {
                foreach (var loadingAction in other.LoadingActions)
                {
                    if (loadingAction == null)
                        continue;

                    LoadingActions.Add(new LoadingAction(loadingAction));
                }
            }


            PendingModelDownloads = new SerializableDictionary<string, DownloadData>();
            if (other.PendingModelDownloads != null)
            {
                foreach (var pendingModelDownload in other.PendingModelDownloads)
                {
                    // Every key is kept, including those whose value is null; the copies carry
                    // only the ID and URL, so any running DownloadTask stays with the source.
                    PendingModelDownloads[pendingModelDownload.Key] = pendingModelDownload.Value != null ? new DownloadData(pendingModelDownload.Value) : null;
                }
            }


            // A null source string becomes empty here, not a new GUID as in the fresh-project
            // constructor.
            ClientID = other.ClientID ?? string.Empty;
            PublicAPIKey = other.PublicAPIKey ?? string.Empty;
            APIKey = other.APIKey ?? string.Empty;
            SessionID = other.SessionID ?? string.Empty;

            Tickets = new List<Ticket>();

            if (other.Tickets != null)
            {
                foreach (var ticket in other.Tickets)
                {
                    if (ticket == null)
                        continue;

                    Tickets.Add(new Ticket(ticket));
                }
            }

            if (other.SubscriptionData != null)
            {
                SubscriptionData = new UserSubscriptionData(other.SubscriptionData);
            }
            else
            {
                SubscriptionData = new UserSubscriptionData();
            }


            UIState = other.UIState != null ? new UIStateData(other.UIState) : new UIStateData();
            // Null nested objects fall back to the same defaults the fresh constructor uses.
            Settings = other.Settings != null ? new ElvoLiaSettings(other.Settings) : BulidDefaultSettings();
            ProjectSourceOfTruth = other.ProjectSourceOfTruth != null ? new ProjectSourceOfTruth(other.ProjectSourceOfTruth) : new ProjectSourceOfTruth(new NodeMap());
        }

        /// <summary>
        /// Newtonsoft.Json matches each parameter to a JSON key by its JsonProperty name; an absent
        /// key arrives as null and is replaced below. Unlike the copy constructor, lists are kept
        /// as deserialized, so null entries inside them survive.
        /// </summary>
        [JsonConstructor]
        internal CachedData(
            [JsonProperty("FloatingTasks")] List<FloatingAction> floatingTasks,
            [JsonProperty("LoadingActions")] List<LoadingAction> loadingActions,
            [JsonProperty("PendingModelDownloads")] SerializableDictionary<string, DownloadData> pendingModelDownloads,
            [JsonProperty("ClientID")] string clientID,
            [JsonProperty("PublicAPIKey")] string publicAPIKey,
            [JsonProperty("APIKey")] string apiKey,
            [JsonProperty("SessionID")] string sessionID,
            [JsonProperty("Tickets")] List<Ticket> tickets,
            [JsonProperty("SubscriptionData")] UserSubscriptionData subscriptionData,
            [JsonProperty("UIState")] UIStateData uiState,
            [JsonProperty("Settings")] ElvoLiaSettings settings,
            [JsonProperty("NodeMap")] ProjectSourceOfTruth projectSourceOfTruth)
        {
            this.FloatingTasks = floatingTasks ?? new List<FloatingAction>();
            this.LoadingActions = loadingActions ?? new List<LoadingAction>();
            this.PendingModelDownloads = pendingModelDownloads ?? new SerializableDictionary<string, DownloadData>();
            this.ClientID = clientID ?? string.Empty;
            this.PublicAPIKey = publicAPIKey ?? string.Empty;
            this.APIKey = apiKey ?? string.Empty;
            this.SessionID = sessionID ?? string.Empty;
            this.Tickets = tickets ?? new List<Ticket>();
            this.SubscriptionData = subscriptionData ?? new UserSubscriptionData();
            UIState = uiState ?? new UIStateData();
            Settings = settings ?? BulidDefaultSettings();
            ProjectSourceOfTruth = projectSourceOfTruth ?? new ProjectSourceOfTruth(new NodeMap());
        }


        /// <summary>
        /// The positional arguments give an empty description, script access on, sprite generation
        /// on, sprite perspective 0, settings not yet viewed and automatic run off.
        /// </summary>
        private static ElvoLiaSettings BulidDefaultSettings()
        {
            return new ElvoLiaSettings(string.Empty, true, true, 0, false, false);
        }
    }
}
