// Stand-in for Steamworks.NET (not the real library): a local Steam client kept in memory.
using System;
using System.Collections.Generic;
using System.Text;

namespace Steamworks
{
	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultInvalidParam = 8
	}

	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}
	}

	public struct CGameID
	{
		readonly ulong _id;

		public CGameID(AppId_t appId)
		{
			_id = appId.m_AppId;
		}

		public static explicit operator ulong(CGameID id) => id._id;
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserStatsStored_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserAchievementStored_t
	{
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}

	/// <summary>A registered handler; RunCallbacks delivers queued results to every live one.</summary>
	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		static readonly List<Callback<T>> _registered = new List<Callback<T>>();
		readonly DispatchDelegate _func;

		Callback(DispatchDelegate func)
		{
			_func = func;
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> callback = new Callback<T>(func);
			_registered.Add(callback);
			SteamAPI.OnReset += () => _registered.Remove(callback);
			return callback;
		}

		internal static void Post(T param)
		{
			SteamAPI.Pending.Add(() =>
			{
				foreach (Callback<T> c in _registered.ToArray())
					c._func(param);
			});
		}
	}

	public static class SteamAPI
	{
		public const uint AppId = 480;
		public static bool IsRunning { get; private set; }
		internal static readonly List<Action> Pending = new List<Action>();
		internal static event Action OnReset;

		/// <summary>
		/// Always succeeds here, whereas Steamworks.NET's SteamAPI.Init returns false when it
		/// cannot reach a running Steam client.
		/// </summary>
		public static bool Init() => IsRunning = true;

		public static void Shutdown() => IsRunning = false;

		public static void RunCallbacks()
		{
			Action[] due = Pending.ToArray();
			Pending.Clear();
			foreach (Action a in due)
				a();
		}

		/// <summary>For tests: forgets callbacks, pending results and every stat and achievement.</summary>
		public static void Reset()
		{
			OnReset?.Invoke();
			OnReset = null;
			Pending.Clear();
			IsRunning = false;
			SteamUserStats.Reset();
		}
	}

	public static class SteamClient
	{
		/// <summary>
		/// The hook is ignored and never called in this stub, whereas Steamworks.NET passes it to
		/// the Steam client.
		/// </summary>
		public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t function) { }
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID() => new AppId_t(SteamAPI.AppId);
	}

	public static class SteamApps
	{
		/// <summary>Steam's name for the environment's language (LC_ALL, LC_MESSAGES or LANG), else english.</summary>
		public static string GetCurrentGameLanguage()
		{
			string lang = "";
			foreach (string v in new[] { "LC_ALL", "LC_MESSAGES", "LANG" })
				if (string.IsNullOrEmpty(lang))
					lang = Environment.GetEnvironmentVariable(v) ?? "";
			switch (lang.Length >= 2 ? lang.Substring(0, 2).ToLowerInvariant() : "")
			{
				case "fr": return "french";
				case "de": return "german";
				case "it": return "italian";
				case "es": return "spanish";
				default: return "english";
			}
		}
	}

	/// <summary>Stats and achievements as the game set them (Stats, Achievements) and as last stored
	/// on "the server" (StoredStats, StoredAchievements); tests read both and may preset the stored ones.</summary>
	public static class SteamUserStats
	{
		public static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
		public static readonly HashSet<string> Achievements = new HashSet<string>();
		public static readonly Dictionary<string, int> StoredStats = new Dictionary<string, int>();
		public static readonly HashSet<string> StoredAchievements = new HashSet<string>();
		/// <summary>Names in the order SetAchievement was called.</summary>
		public static readonly List<string> SetAchievementCalls = new List<string>();
		public static int StoreCount { get; private set; }
		static bool _received;

		static ulong GameId => (ulong)new CGameID(SteamUtils.GetAppID());

		/// <summary>
		/// The stats are filled in at once, so GetStat and SetStat work before UserStatsReceived_t
		/// is delivered; real Steam answers this request asynchronously.
		/// </summary>
		public static bool RequestCurrentStats()
		{
			if (!SteamAPI.IsRunning)
				return false;
			Stats.Clear();
			Achievements.Clear();
			foreach (KeyValuePair<string, int> kv in StoredStats)
				Stats[kv.Key] = kv.Value;
			Achievements.UnionWith(StoredAchievements);
			_received = true;
			Callback<UserStatsReceived_t>.Post(new UserStatsReceived_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK });
			return true;
		}

		/// <summary>
		/// An unknown name gives 0 and true here, and SetAchievement below accepts any name,
		/// whereas Steam returns false for a stat or achievement the app does not define.
		/// </summary>
		public static bool GetStat(string pchName, out int pData)
		{
			pData = Stats.TryGetValue(pchName, out int v) ? v : 0;
			return _received;
		}

		public static bool SetStat(string pchName, int nData)
		{
			if (_received)
				Stats[pchName] = nData;
			return _received;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = Achievements.Contains(pchName);
			return _received;
		}

		public static bool SetAchievement(string pchName)
		{
			SetAchievementCalls.Add(pchName);
			if (_received)
				Achievements.Add(pchName);
			return _received;
		}

		public static bool StoreStats()
		{
			if (!_received)
				return false;
			StoreCount++;
			foreach (KeyValuePair<string, int> kv in Stats)
				StoredStats[kv.Key] = kv.Value;
			foreach (string name in Achievements)
				if (StoredAchievements.Add(name))
					Callback<UserAchievementStored_t>.Post(new UserAchievementStored_t { m_nGameID = GameId, m_rgchAchievementName = name });
			Callback<UserStatsStored_t>.Post(new UserStatsStored_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK });
			return true;
		}

		internal static void Reset()
		{
			Stats.Clear();
			Achievements.Clear();
			StoredStats.Clear();
			StoredAchievements.Clear();
			SetAchievementCalls.Clear();
			StoreCount = 0;
			_received = false;
		}
	}
}
