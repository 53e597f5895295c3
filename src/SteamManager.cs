/*
 * Owns the Steam API lifetime. The first instance initializes Steam in Awake, persists across
 * scenes, and shuts Steam down when destroyed. While Steam is initialized, Update pumps Steam
 * callbacks and requests current stats until that request succeeds. When NeedsStoreStats is set,
 * Update also commits local stats and asks Steam to store them. A successful stats-received
 * callback sets StatsValid, then creates and loads new Steam achievement and stats stores. Store
 * results and achievement unlocks are only logged, except an invalid-parameter store result, which
 * reloads the stats.
 */
using System.Text;
using UnityEngine;
using Steamworks;
namespace DalviBex.Joggernauts
{
	[DisallowMultipleComponent]
	public class SteamManager : MonoBehaviour
	{
		static private SteamManager _instance;
		static private bool _everInialized;
		private bool _initialized;
		private SteamAPIWarningMessageHook_t _steamAPIWarningMessageHook;
		private CGameID _gameID;
		private Callback<UserStatsReceived_t> cbUserStatsReceived;
		private Callback<UserStatsStored_t> cbUserStatsStored;
		protected bool _statsRequested;
		private Callback<UserAchievementStored_t> cbUserAchievementStored;
		public static SteamManager Instance
		{
			get
			{
				if (_instance == null)
				{
					// Creating the object runs Awake, which assigns _instance, so later calls
					// return this same component.
					return new GameObject("SteamManager").AddComponent<SteamManager>();
				}
				return _instance;
			}
		}
		public static bool Initialized
		{
			get
			{
				// Checks _instance first, so reading Initialized never creates a SteamManager
				// through Instance.
				return _instance != null && Instance._initialized;
			}
		}
		public bool StatsValid { get; protected set; }
		public bool NeedsStoreStats { get; set; }
		protected virtual void Awake()
		{
			// A duplicate leaves _instance and Steam initialization to the first instance; its own
			// _initialized stays false.
			if (_instance != null)
			{
				return;
			}
			_instance = this;
			DontDestroyOnLoad(gameObject);
			// When this returns false, OnEnable registers no callbacks and Update returns at once.
			_initialized = SteamAPI.Init();
		}
		protected virtual void OnEnable()
		{
			if (_instance == null)
			{
				_instance = this;
			}
			if (!_initialized)
			{
				return;
			}
			// The hook is created once and kept in a field, so the delegate handed to Steam stays
			// referenced.
			if (_steamAPIWarningMessageHook == null)
			{
				_steamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
				SteamClient.SetWarningMessageHook(_steamAPIWarningMessageHook);
			}
			_gameID = new CGameID(SteamUtils.GetAppID());
			cbUserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
			cbUserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);

			// These need to be reset to get the stats upon an Assembly reload in the Editor.
			_statsRequested = false;
			StatsValid = false;
			cbUserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
		}
		protected virtual void OnDestroy()
		{
			if (_instance != this)
			{
				return;
			}
			_instance = null;
			if (!_initialized)
			{
				return;
			}
			SteamAPI.Shutdown();
		}
		protected virtual void Update()
		{
			if (!_initialized)
			{
				return;
			}
			SteamAPI.RunCallbacks();
			if (!_statsRequested)
			{
				// Repeats every frame until RequestCurrentStats returns true; the result arrives
				// later through OnUserStatsReceived.
				_statsRequested = SteamUserStats.RequestCurrentStats();
			}
            if (NeedsStoreStats)
            {
            	// Local stat values are pushed with SetStat before StoreStats uploads them.
            	Stats.statsStore.CommitStats();
            	// StoreStats returns false when the request could not be sent, which leaves the
            	// flag set so the next frame retries.
            	NeedsStoreStats = !SteamUserStats.StoreStats();
            }
		}
		private void OnUserStatsReceived(UserStatsReceived_t callback)
		{
			if (!_initialized)
			{
				return;
			}
			// Callbacks for a different game ID are ignored.
			if ((ulong)_gameID != callback.m_nGameID)
			{
				return; 
			}
			if (callback.m_eResult != EResult.k_EResultOK)
			{
				Debug.LogWarning("RequestStats - failed, " + callback.m_eResult);
			}
			else
			{
				Debug.Log("Received stats and achievements from Steam");
				StatsValid = true;

				// load achievements
				Achievements.achievementStore = new SteamAchievementsStore();
				// Both stores return early unless StatsValid is true, so it has to be set before
				// GetAchievements and GetStats run.
				Achievements.achievementStore.GetAchievements();

				// load stats
				Stats.statsStore = new SteamStatsStore();
				Stats.statsStore.GetStats();
			}
		}
		private void OnUserStatsStored(UserStatsStored_t callback)
		{
			if ((ulong)_gameID != callback.m_nGameID)
			{
				return; 
			}
			if (callback.m_eResult == EResult.k_EResultInvalidParam)
			{
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				Debug.Log("Store Steam Stats Invalid Param");

				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t userStatsStoredCallback = new UserStatsReceived_t();
				userStatsStoredCallback.m_eResult = EResult.k_EResultOK;
				userStatsStoredCallback.m_nGameID = (ulong)_gameID;
				OnUserStatsReceived(userStatsStoredCallback);
			}
			else if (callback.m_eResult == EResult.k_EResultOK)
			{
				Debug.Log("Store Steam Stats Success");
			}
			else
			{
				Debug.LogWarning("Store Steam Stats FAIL - " + callback.m_eResult);
			}
		}
		private void OnAchievementStored(UserAchievementStored_t callback)
		{
			if ((ulong)_gameID != callback.m_nGameID)
			{
				return; 
			}
			// A maximum progress of 0 means a full unlock; otherwise the callback reports progress
			// towards one.
			if (callback.m_nMaxProgress == 0)
			{
				Debug.Log("Achievement '" + callback.m_rgchAchievementName + "' unlocked!");
			}
			else
			{
				Debug.Log("Achievement '" + callback.m_rgchAchievementName + "' progress callback, (" + callback.m_nCurProgress + "," + callback.m_nMaxProgress + ")");
			}
		}
		protected static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
		{
			// Steam warning text goes to the Unity log; the severity value is not used.
			Debug.LogWarning(pchDebugText);
		}
	}
}
