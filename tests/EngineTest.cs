using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalviBex.Joggernauts.Tests
{
	/// <summary>Each test starts on a fresh engine stand-in with its own persistent data folder, and no menu, overlay,
	/// achievement or stat left by an earlier test. Helpers do the engine's part: scene objects, the event system, Steam.</summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "jog-tests-" + Guid.NewGuid().ToString("N"));

		protected EngineTest()
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
			Reset();
		}

		static void Reset()
		{
			EngineLoop.Reset();
			EventSystem.ResetAll();
			Rewired.ReInput.Reset();
			FMODUnity.RuntimeManager.Reset();
			Steamworks.SteamAPI.Reset();
			JoggernautsSceneManager.CurrentMenu = null;
			JoggernautsSceneManager.CurrentOverlaidMenu = null;
			JoggernautsSceneManager.PopAnyOverlaidScene(); // static: an overlay left open by an earlier test
			JoggernautsSceneManager.SceneToLoad = nameof(SceneName.Menu015_title); // statics: as at boot
			JoggernautsSceneManager.SceneToLoadIsLevel = false;
			Achievements.achievementStore = null;
			Achievements.achievements.Clear();
			Stats.statsStore = null;
			Stats.stats.Clear();
		}

		public virtual void Dispose()
		{
			SceneManager.sceneLoaded -= BuildLoadingScreen;
			Reset();
			if (Directory.Exists(DataPath)) { Directory.Delete(DataPath, true); }
		}

		protected static string ActiveScene => SceneManager.GetActiveScene().name;

		/// A UI object (RectTransform), active or not, under parent when given.
		public static GameObject Go(string name, bool active = true, Transform parent = null)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			go.SetActive(active);
			return go;
		}

		/// A scene object: inactive while its fields are set, then activated (Awake, OnEnable).
		public static T Scene<T>(Action<T> fields = null, GameObject go = null) where T : Component
		{
			go = go ?? Go(typeof(T).Name);
			go.SetActive(false);
			T c = go.AddComponent<T>();
			fields?.Invoke(c);
			go.SetActive(true);
			return c;
		}

		public static T Ui<T>(string name = null, Transform parent = null) where T : Component => Go(name ?? typeof(T).Name, true, parent).AddComponent<T>();

		protected static GameObject NewEventSystem()
		{
			GameObject es = new GameObject("EventSystem");
			es.AddComponent<EventSystem>();
			es.AddComponent<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
			return es;
		}

		/// Goes to the scene as the game does, then runs a frame so it is the active one.
		protected static void Open(SceneName scene)
		{
			JoggernautsSceneManager.ImmediatelyGoToNonShipMenuScene(scene);
			EngineLoop.Frame();
		}

		/// The save file as written, unsanitized.
		protected static JoggernautsSaveData ReadSave() => LocalFile.LoadAsJSON<JoggernautsSaveData>("JoggernautsSaveData");

		protected static void StartSteam()
		{
			new GameObject("SteamManager").AddComponent<SteamManager>();
			Assert.True(EngineLoop.RunUntil(() => SteamManager.Instance.StatsValid, 10));
		}

		/// Subscribed to SceneManager.sceneLoaded: builds the loading scene's JoggernautsLoadingScreen when it loads.
		protected static void BuildLoadingScreen(Scene scene, LoadSceneMode mode)
		{
			if (scene.name != JoggernautsSceneManager.LoadingSceneName) { return; }
			Scene<JoggernautsLoadingScreen>(l =>
			{
				l.LoadingText = Ui<Text>();
				l.LoadingProgressBar = Ui<CanvasGroup>("Bar");
				l.LoadingProgressBar.gameObject.AddComponent<Image>();
				l.Fader = Ui<Image>("Fader");
				l.ShipImage = Ui<Image>("Ship");
			});
		}
	}
}
