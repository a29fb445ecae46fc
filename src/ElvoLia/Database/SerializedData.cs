/*
 * A Unity asset that stores the project's cached data and, separately, each ticket's scene game
 * objects as serialized fields. Save keeps the given CachedData and rebuilds the scene states from
 * its tickets. Load returns the stored data, or a new empty one, after reattaching those scene
 * game objects to the tickets with matching IDs.
 */
using System;
using System.Collections.Generic;
using AnimatorExport;
using ElvoLia.Database.Data;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using Object = System.Object;

namespace ElvoLia.Database
{
	internal class SerializedData : ScriptableObject
	{
		[HideInInspector, JsonProperty("EncryptedData_SD"), SerializeField]
		private string _encryptedData;

		[HideInInspector, JsonProperty("OpenData_SD"), SerializeField]
		private CachedData _openData;

		[HideInInspector, JsonProperty("AssetLibraryData_SD"), SerializeField]
		private AssetLibraryData _assetLibraryData;

		[HideInInspector, JsonProperty("TicketSceneStates_SD"), SerializeField]
		private List<TicketSceneState> _ticketSceneStates = new List<TicketSceneState>();

		internal AssetLibraryData GetAssetLibraryData()
		{
			return _assetLibraryData;
		}

		internal void SetAssetLibraryData(AssetLibraryData data)
		{
			_assetLibraryData = data;
		}

		internal CachedData Load()
		{
			CachedData data = default;

			if (data == null)
            {
				// Returns the stored instance itself, not a copy, so changes made to the result
				// also change this asset's field before Save runs.
				data = _openData;

				if (data == null)
				{
					data = new CachedData();
				}
			}

			if (data.Tickets != null && _ticketSceneStates != null)
			{
				foreach (Ticket ticket in data.Tickets)
				{
					// Every ticket is checked against every state. If several states share an ID,
					// the last one applied wins.
					foreach (TicketSceneState ticketSceneState in _ticketSceneStates)
					{
						if (ticket.ID == ticketSceneState.ticketId)
						{
							ticket.registry.GameObjectRegistry.SetExistingGameObjects(ticketSceneState.sceneGameObjects);
						}
					}
				}
			}
			
			return data;
		}

		internal void Save(CachedData data)
		{
			_openData = data;
			_ticketSceneStates = TicketSceneStateMapper.MapToSceneStates(data.Tickets);
		}
	}
}
