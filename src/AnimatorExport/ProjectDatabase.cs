/*
 * Keeps the editor's per-project state in one lazily created instance. A SerializedData asset at
 * the cache index path is loaded or created, its CachedData is held in memory, and the session
 * methods read and change that in-memory copy. Changes call Serialize, which only sets a dirty
 * flag; Save later copies the data into the asset and writes it to disk. Both steps are skipped
 * while the reflected AssetDatabase isPlaying getter returns true. The static constructor hooks
 * Flush to assembly reloads, editor quit and play mode transitions, so pending changes are written
 * at those points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.AssetPaths;
using App.Config;
using Execution;
using ElvoLia;
using ElvoLia.Database;
using ElvoLia.Database.Data;
using ElvoLia.Tickets;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace AnimatorExport
{
	internal class ProjectDatabase : IProjectSession
	{
		/// <summary>
		/// Created by ClearState on its first call and reused afterwards. Flush does nothing while
		/// this is null.
		/// </summary>
		private static ProjectDatabase _instance;
		internal readonly string assetPath;
		/// <summary>
		/// Set by Serialize and cleared only after Save has written the asset, so changes from many
		/// calls accumulate into one write.
		/// </summary>
		private bool _dirty;
		/// <summary>
		/// Returned by IsDirty unless the inspect and dev settings are both on.
		/// </summary>
		private bool _forcePro;
		private CachedData _cachedData;
		private SerializedData _serializedData;
		static ProjectDatabase()
		{
			// Looked up once. If the getter is not found, the field is null, Invoke then throws
			// inside CanUnityCallAssetWrite, the catch returns false, and writes are allowed.
			_getIsPlayingMethod = typeof(AssetDatabase).GetMethod("get_isPlaying", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);

			AssemblyReloadEvents.beforeAssemblyReload += Flush;
			EditorApplication.quitting += Flush;
			EditorApplication.playModeStateChanged += OnPlayModeExited;
		}

		/// <summary>
		/// The root path is resolved only on the first call, so later changes to it do not move the
		/// database.
		/// </summary>
		internal static ProjectDatabase ClearState()
		{
			if (_instance == null)
			{
				var paths = new AssetPathManager(PathProvider.GetRootPath());
				_instance = new ProjectDatabase(paths.GetCacheIndexPath());
			}

			return _instance;
		}

		private ProjectDatabase(string databasePath)
		{
			assetPath = AssetPathManager.NormalizeSlashes(databasePath);
			LoadDatabases();
		}

		private SerializedData GetData()
		{
			LoadDatabases();
			return _serializedData;
		}

		internal AssetLibraryData GetAssetLibrary()
		{
			return _serializedData.GetAssetLibraryData();
		}
		AssetLibraryData IProjectSession.GetAssetLibrary()
		{
			return _serializedData.GetAssetLibraryData();
		}

		internal void SetAssetLibraryData(AssetLibraryData data)
		{
			_serializedData.SetAssetLibraryData(data);
		}

		/// <summary>
		/// Marks state for a later Save instead of writing now. Nothing is marked while the
		/// isPlaying check is true, so changes made then stay in memory only.
		/// </summary>
		private void Serialize()
		{
			if (CanUnityCallAssetWrite())
				return;

			_dirty = true;
			ActionCounter.Increment();
		}

		private static bool CanUnityCallAssetWrite()
		{
			try
            {
				object ret = _getIsPlayingMethod.Invoke(null, null);
				return ret is bool && (bool) ret == true;
			}
			catch {
				return false;
			}
		}

		private static readonly System.Reflection.MethodInfo _getIsPlayingMethod;

		/// <summary>
		/// Runs at the start of most accessors. The asset reference and the cached data are each
		/// loaded only while null, so after the first successful load the in-memory copy is
		/// authoritative and the asset is not reread.
		/// </summary>
		private void LoadDatabases()
		{
			bool canWrite = CanUnityCallAssetWrite();
			if (_serializedData == null)
			{
				_serializedData = AssetDatabase.LoadAssetAtPath<SerializedData>(assetPath);

				// While the isPlaying check is true, a missing asset is not created. The cached
				// data then starts empty in memory, Save returns early on the null asset, and the
				// next call tries loading the asset again.
				if (_serializedData == null && !canWrite)
				{
					_serializedData = ScriptableObject.CreateInstance<SerializedData>();

					AssetDatabase.CreateAsset(_serializedData, assetPath);
					AssetDatabase.SaveAssets();
				}
			}
			
			if (_cachedData == null)
			{
				if (_serializedData != null)
				{
					_cachedData = _serializedData.Load();
				}
				else
					_cachedData = new CachedData();

				// Assigns a client ID the first time data is loaded without one, and marks it for
				// saving.
				if (string.IsNullOrEmpty(_cachedData.ClientID))
				{
					_cachedData.ClientID = Guid.NewGuid().ToString();
					Serialize();
				}

				VersionUpgrades();
				PatchProjectDb();
			}
		}

		private static void Flush()
        {
	        if (_instance == null)
		        return;
	        
	        _instance.Save();
        }

        [Group("Flushing database")]
		public void Save()
		{
			// The guards run in order: the isPlaying check, nothing changed, and either side not
			// loaded. Any of them returns with _dirty unchanged.
			if (CanUnityCallAssetWrite())
				return;

			if (!_dirty)
				return;

			if (_cachedData == null)
				return;

			if (_serializedData == null)
				return;

			_serializedData.Save(_cachedData);

			// SetDirty tells Unity the asset changed, so SaveAssetIfDirty actually writes it to
			// disk.
			EditorUtility.SetDirty(_serializedData);

			SaveIfDirty();

			_dirty = false;
		}

		private static void OnPlayModeExited(PlayModeStateChange q)
		{
			// Flushes when leaving edit mode as well as play mode, so state is on disk before each
			// transition.
			if (q == PlayModeStateChange.ExitingEditMode || q == PlayModeStateChange.ExitingPlayMode)
			{
				Flush();
			}
		}
		private void SaveIfDirty()
		{
			AssetDatabase.SaveAssetIfDirty(_serializedData);
		}

		/// <summary>
		/// Resets the session by emptying the ticket list (which also raises the ticket cleared
		/// event), setting the session ID to an empty string and emptying the floating actions.
		/// Each step marks the data dirty.
		/// </summary>
		void IProjectSession.ClearState()
		{
			LoadDatabases();

			((IProjectSession)this).Refresh();
			((IProjectSession)this).GetTicketLabel(String.Empty);
			((IProjectSession)this).ClearFloatingActions();
		}

		public bool IsDirty()
		{
			// Both settings flags on forces true. Otherwise the value last given to SetDirty is
			// returned.
			if (GlobalState.Settings.InspectDatabaseMode && GlobalState.Settings.DevMode)
			{
				return true;
			}
			else
			{
				return _forcePro;
			}
		}

		public void SetDirty(bool value)
		{
			_forcePro = value;
		}

		public UserSubscriptionData GetSubscription()
		{
			LoadDatabases();
			return _cachedData.SubscriptionData;
		}

		public void SetSubscription(UserSubscriptionData value)
		{
			LoadDatabases();

			_cachedData.SubscriptionData = value;
			Serialize();
		}

		void IProjectSession.SaveDocumentAsync(string hashId, string download, Task task)
		{
			LoadDatabases();

			// Removing an existing entry first makes a repeated hash ID replace the old download
			// record instead of making Add fail on a duplicate key.
			if (_cachedData.PendingModelDownloads.ContainsKey(hashId))
				_cachedData.PendingModelDownloads.Remove(hashId);

			_cachedData.PendingModelDownloads.Add(hashId, new DownloadData
			{
				AssetID = hashId,
				AssetDownloadURL = download,
				DownloadTask = task
			});

			Serialize();
		}

		void IProjectSession.DeleteTicketById(string hashId)
		{
			LoadDatabases();
			_cachedData.PendingModelDownloads.Remove(hashId);
			Serialize();
		}

		void IProjectSession.AddTicket(Ticket ticket)
		{
			LoadDatabases();

			int amount = _cachedData.Tickets.Count;

			// If we already have 32 tickets, we should start pruning the old ones. Do it once we hit 32 tickets, prune down to 32
			if (amount >= 32)
			{
				// Each call removes at most one ticket. Only above 64 tickets does PruneTickets
				// fall back past finished non-favourites; for example, at 40 tickets with none
				// finished, nothing is removed.
				PruneTickets(amount > 64);
			}

			// I dont believe this is possible, but idk. Its cheap
			if (ticket == null)
			{
				Logger.LogFlagged("Error, cannot add null ticket to database", false);
				return;
			}
			
			// A ticket with the same ID is replaced in place and keeps its position. Otherwise the
			// new one goes to the end, so the end of the list holds the most recently added
			// tickets.
			int index = _cachedData.Tickets.FindIndex(Predicate);
			
			if (index >= 0)
			{
				_cachedData.Tickets[index] = ticket;
				
				Serialize();
				
				return;
			}
			
			_cachedData.Tickets.Add(ticket);

			Serialize();
			
			
			bool Predicate(Ticket ticketToCheck)
			{
				return ticketToCheck.ID == ticket.ID;
			}
		}

		/// <summary>
		/// Returns the stored ticket itself, not a copy, or null when no ID matches. Changes to it
		/// alter the cache without marking it dirty.
		/// </summary>
		Ticket IProjectSession.FindTicket(string id)
		{
			LoadDatabases();
			return _cachedData.Tickets.Find(Predicate);
			
			bool Predicate(Ticket ticket)
			{
				return ticket.ID == id;
			}
		}

		int IProjectSession.CountTickets()
		{
			LoadDatabases();
			// Null entries are skipped, so this can be lower than the list's Count.
			return _cachedData.Tickets.Count(ticket => ticket != null);
		}

		[Group("Copying tickets from database")]
		List<Ticket> IProjectSession.GetTickets()
		{
			LoadDatabases();
			List<Ticket> originals = _cachedData.Tickets;

			//WE MUST MAKE DEEP COPIES OR WE WILL TAKE OVERWRITE THE AL CACHED REFERENCES. VERY BAD!
			List<Ticket> copies = new List<Ticket>();

			// Callers get a new list, so adding or removing entries in it leaves the cache
			// untouched.
			for (int i = 0; i < originals.Count; i++)
			{
				copies.Add(new Ticket(originals[i]));
			}
			
			return copies;
		}

		/// <summary>
		/// Returns the live list through a read-only interface, so later changes to the cache show
		/// through it.
		/// </summary>
		internal IReadOnlyList<Ticket> ClearLoadingActions()
		{
			LoadDatabases();
			return _cachedData.Tickets;
		}

		List<string> IProjectSession.GetTicketIds()
		{
			LoadDatabases();
			List<Ticket> copies = new List<Ticket>(_cachedData.Tickets);
			// Reversing walks from newest to oldest, and collection stops at the first executed
			// ticket. For example, [A executed, B, C] yields [C, B].
			copies.Reverse();

			List<string> RVO = new List<string>();
			foreach (Ticket ticket in copies)
			{
				if (ticket.HasExecuted)
					break;
				
				RVO.Add(ticket.ID);
				continue;
			}
			
			return RVO;
		}

		/// <summary>
		/// Returns at most one ID: that of the newest ticket with actions not wiped and at least
		/// one action whose Exe reports available for a tracker built from the ticket and paths.
		/// The list is empty if none qualify.
		/// </summary>
		List<string> IProjectSession.GetTicketIdsFiltered(AssetPathManager paths)
		{
			LoadDatabases();
			List<Ticket> copies = new List<Ticket>(_cachedData.Tickets);
			copies.Reverse();

			List<string> RVO = new List<string>();
			foreach (Ticket ticket in copies)
			{
				if (ticket.ActionsWiped || ticket.Actions == null)
					continue;

				TicketTracker pov = new TicketTracker(ticket, paths);
				
				bool shouldAdd = false;
				foreach (NimbleAction action in ticket.Actions)
				{
					if (action?.Exe == null || !action.Exe.IsAvailable(pov))
						continue;

					shouldAdd = true;
					break;
				}
				
				if (!shouldAdd)
					continue;
				
				RVO.Add(ticket.ID);
				break;
			}
			
			return RVO;
		}

		/// <summary>
		/// Removes the first ticket with this ID and returns true when it did. With no match,
		/// nothing changes and nothing is marked dirty.
		/// </summary>
		bool IProjectSession.HasTicket(string id)
		{
			LoadDatabases();
			List<Ticket> tickets = _cachedData.Tickets;
			Ticket removeMe = tickets.Find(Predicate);

			if (removeMe != null)
			{
				var ret = tickets.Remove(removeMe);
				
				Serialize();
				
				return ret;
			}
			
			return false;
			
			bool Predicate(Ticket ticket)
			{
				return ticket.ID == id;
			}
		}

		int IProjectSession.GetTicketAt(int hourCutoff)
		{
			LoadDatabases();
			// Removes every non-favourite ticket older than hourCutoff hours and returns how many
			// were removed. For example, with a cutoff of 24, a ticket created 30 hours ago is
			// removed unless favourited. The data is marked dirty even when nothing was removed.
			var now = DateTime.Now;
			var ret = _cachedData.Tickets.RemoveAll(ticket => (now - new DateTime(ticket.DateCreatedTicks)).TotalHours > hourCutoff && !ticket.Favourite);
			Serialize();

			return ret;
		}

		void IProjectSession.Refresh()
		{
			LoadDatabases();
			_cachedData.Tickets.Clear();
			Serialize();
			TicketEvents.RaiseTicketCleared();
		}

		ProjectSourceOfTruth IProjectSession.GetSourceOfTruth()
		{
			LoadDatabases();
			// Returns a copy so callers can edit it without touching the cache, while
			// SetSourceOfTruth stores the given object itself.
			var cloneInstance = new ProjectSourceOfTruth(_cachedData.ProjectSourceOfTruth);

			return cloneInstance;
		}

		void IProjectSession.SetSourceOfTruth(ProjectSourceOfTruth value)
		{
			LoadDatabases();
			_cachedData.ProjectSourceOfTruth = value;
			Serialize();
		}

		string IProjectSession.GetProjectPath()
		{
			LoadDatabases();
			return _cachedData.ProjectSourceOfTruth.ToString();
		}

		string IProjectSession.GetProjectName()
		{
			LoadDatabases();
			string feedback = "PROMPT HISTORY ORDERED BY TIME: \n\n";

			// Takes the last five tickets, oldest first. With 8 tickets it skips 3 and uses
			// tickets 4 to 8; with fewer than five, Math.Max keeps all of them.
			foreach (Ticket recentTicket in _cachedData.Tickets.Skip(Math.Max(0, _cachedData.Tickets.Count - 5)).ToList())
			{
				feedback += recentTicket.LatestAnswerContent;
				feedback += "\n\n__________________________________\n\n";
			}

			return feedback;
		}

		bool IProjectSession.IsNameTaken(string option)
		{
			LoadDatabases();
			// Marks dirty whatever the parse result.
			var isSuccess = _cachedData.ProjectSourceOfTruth.ParseProjectText(option);
			Serialize();
			return isSuccess;
		}

		List<FloatingAction> IProjectSession.GetFloatingActions()
		{
			LoadDatabases();
			// Returns the live list, so changes made through it are not marked dirty; the loading
			// actions getter behaves the same way.
			return _cachedData.FloatingTasks;
		}

		void IProjectSession.AddFloatingAction(FloatingAction action)
		{
			LoadDatabases();
			_cachedData.FloatingTasks.Add(action);
			Serialize();
		}

		void IProjectSession.ClearFloatingActions()
		{
			LoadDatabases();
			_cachedData.FloatingTasks.Clear();
			Serialize();
		}

		List<LoadingAction> IProjectSession.GetLoadingActions()
		{
			LoadDatabases();
			return _cachedData.LoadingActions;
		}

		void IProjectSession.AddLoadingAction(LoadingAction action)
		{
			LoadDatabases();
			_cachedData.LoadingActions.Add(action);
			Serialize();
		}

		void IProjectSession.ClearLoadingActions()
		{
			LoadDatabases();
			_cachedData.LoadingActions.Clear();
			Serialize();
		}

		string IProjectSession.GetSelectedId()
		{
			LoadDatabases();
			return _cachedData.PublicAPIKey;
		}

		void IProjectSession.SetSelectedId(string value)
		{
			LoadDatabases();
			_cachedData.PublicAPIKey = value;
			Serialize();
		}

		string IProjectSession.GetLastError()
		{
			LoadDatabases();
			// Repeats the LoadDatabases fallback, for a client ID cleared after loading.
			if (string.IsNullOrEmpty(_cachedData.ClientID))
			{
				_cachedData.ClientID = Guid.NewGuid().ToString();
				Serialize();
			}
			return _cachedData.ClientID;
		}

		string IProjectSession.GetVersion()
		{
			LoadDatabases();
			return _cachedData.SessionID;
		}

		string IProjectSession.GetTicketLabel(string value)
		{
			LoadDatabases();
			_cachedData.SessionID = value;
			Serialize();

			return _cachedData.SessionID;
		}

		string IProjectSession.GetLocale()
		{
			LoadDatabases();
			return _cachedData.APIKey;
		}

		void IProjectSession.SetLocale(string value)
		{
			LoadDatabases();
			_cachedData.APIKey = value;
			Serialize();

			// Unlike the other setters, this saves at once so the value reaches disk without
			// waiting for a flush, unless the isPlaying check blocks it.
			Save();
		}

		private void PruneTickets(bool forceDelete)
		{
			LoadDatabases();

			#region LINQD

			// The first choice is the oldest finished non-favourite ticket. Only with forceDelete
			// does it fall back to the oldest non-favourite, then to the oldest ticket of any
			// kind.
			Ticket found = _cachedData.Tickets.Where(t => t.Status == TicketStatus.DONE && !t.Favourite).OrderBy(t => t.DateCreatedTicks).FirstOrDefault();
			
			if (found == null && forceDelete)
			{
				Ticket backup = null;
				backup = _cachedData.Tickets.Where(t => t.Favourite == false).OrderBy(t => t.DateCreatedTicks).FirstOrDefault();

				backup ??= _cachedData.Tickets.OrderBy(t => t.DateCreatedTicks).FirstOrDefault();

				found = backup;
			}

			if (found != null)
			{
				Logger.LogUnityInfo("Removing Ticket "+found.Name+" with ID ");
				_cachedData.Tickets.Remove(found);
				
				Serialize();
			}

			#endregion


		}

		ElvoLiaSettings IProjectSession.GetSettings()
		{
			LoadDatabases();
			// Returns a copy, while SetSettings stores the given object itself.
			var cloneInstance = new ElvoLiaSettings(_cachedData.Settings);

			return cloneInstance;
		}

		void IProjectSession.SetSettings(ElvoLiaSettings value)
		{
			LoadDatabases();
			_cachedData.Settings = value;
			Serialize();
		}

		UIStateData IProjectSession.GetUiState()
		{
			LoadDatabases();
			// We need a clone instance to avoid reference issues.
			var cloneInstance = new UIStateData(_cachedData.UIState);

			return cloneInstance;
		}

		void IProjectSession.SetUiState(UIStateData value)
		{
			LoadDatabases();
			// Stores a copy, so later edits by the caller do not reach the cache.
			_cachedData.UIState = new UIStateData(value);
			Serialize();
		}

		void VersionUpgrades()
		{
			// Only fills in a missing UI state, once per load, and marks it for saving.
			if(_cachedData.UIState != null)
				return;

			_cachedData.UIState = new UIStateData(_cachedData.UIState);

			Serialize();
		}

		void PatchProjectDb()
		{

		}
	}
}
