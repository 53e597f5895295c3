// Stand-in for UnityEngine (not the real engine): Application, Screen, QualitySettings, Debug, PlayerPrefs (a file),
// Resources (files under the output's Resources/ folder) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13, PS4 = 25, XboxOne = 27, Switch = 32 }
	public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Spanish = 34, Unknown = 42 }

	public static class Application
	{
		/// <summary>A per-user folder; the environment variable UNITY_PERSISTENT_DATA_PATH points it elsewhere (tests do).</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalviBex", "Joggernauts");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static bool isPlaying => true;
		public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
			: OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		/// <summary>From the environment's language (LANGUAGE, LC_ALL or LANG), as the OS tells Unity.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = new[] { "LANGUAGE", "LC_ALL", "LANG" }.Select(Environment.GetEnvironmentVariable).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? "en";
				switch (lang.Length >= 2 ? lang.Substring(0, 2).ToLowerInvariant() : lang)
				{
					case "en": case "c": case "C.": return SystemLanguage.English;
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "it": return SystemLanguage.Italian;
					case "es": return SystemLanguage.Spanish;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			// This only sets a flag for the frame loop, unlike Unity, which closes the player.
			EngineLoop.QuitRequested = true;
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class Screen
	{
		public static Resolution[] resolutions { get; } =
		{
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 },
			new Resolution { width = 2560, height = 1440, refreshRate = 60 },
		};
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static bool fullScreen { get; set; } = true;

		/// <summary>
		/// This only stores the values, and no window or display changes, unlike Unity.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
			Debug.Log("Screen.SetResolution " + width + "x" + height + (fullscreen ? " fullscreen" : ""));
		}
	}

	public static class QualitySettings
	{
		static int _antiAliasing;
		public static int antiAliasing
		{
			get => _antiAliasing;
			set { _antiAliasing = value; Debug.Log("QualitySettings.antiAliasing " + value); }
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; set; }
		public static void Log(object message) => Console.WriteLine(message);
		/// <summary>
		/// The context object is ignored here, whereas Unity uses it to highlight that object in
		/// the editor.
		/// </summary>
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
		/// <summary>
		/// Both overloads draw nothing, whereas Unity draws the ray in the editor's Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
	}

	/// <summary>Kept in PlayerPrefs.json under persistentDataPath, written on each change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values;
		static string _loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, string> Values
		{
			get
			{
				string path = FilePath;
				if (_values == null || _loadedFrom != path)
				{
					_loadedFrom = path;
					_values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return _values;
			}
		}

		static void Set(string key, string value) { Values[key] = value; Save(); }
		static string Get(string key) => Values.TryGetValue(key, out string v) ? v : null;

		public static void SetInt(string key, int value) => Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		public static int GetInt(string key, int defaultValue = 0) => int.TryParse(Get(key), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
		public static void DeleteKey(string key) { if (Values.Remove(key)) { Save(); } }
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
	}

	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { bytes = System.Text.Encoding.UTF8.GetBytes(text); }
		public byte[] bytes { get; internal set; } = new byte[0];
		public string text => System.Text.Encoding.UTF8.GetString(bytes);
	}

	/// <summary>Reads files under the output's Resources/ folder; the path is given without extension, as in Unity.</summary>
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			string stem = Path.GetFileName(path);
			if (!Directory.Exists(dir)) { return null; }
			string file = Directory.GetFiles(dir, stem + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem);
			// Only a TextAsset can come back, so a request for any other asset type gives null.
			// Each call also makes a new object, whereas Unity returns its one loaded asset.
			if (file == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) { return null; }
			return new TextAsset { name = stem, bytes = File.ReadAllBytes(file) };
		}
	}
}
