using System;
using System.Linq;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DalviBex.Joggernauts.Tests
{
	/// <summary>What the menu scenes share: the first scene's JoggernautsStoryInfo, a scene's EventSystem, the save, and
	/// GameObjects made inactive so their inspector fields are set before Awake, as a loaded scene has them.</summary>
	public abstract class MenuScreensFixture : EngineTest
	{
		protected MenuScreensFixture()
		{
			JoggernautsSceneManager.CurrentMenu = null;
			JoggernautsSceneManager.CurrentOverlaidMenu = null;
			JoggernautsSceneManager.PopAnyOverlaidScene(); // static: an overlay left open by an earlier test
			MenuWorldSelectManager.worldMapToAnimate = WorldID.None;
			new GameObject("JoggernautsStoryInfo").AddComponent<JoggernautsStoryInfo>();
			NewEventSystem();
			JoggernautsJoystickManager.Instance.GiveMenuControlToAllJoysticks(); // static menu player: all of them
		}

		public override void Dispose()
		{
			Debug.isDebugBuild = false;
			base.Dispose();
		}

		/// Once the overlay scene pushed over the current menu has loaded, builds its objects inside it, as the scene holds them.
		protected static T Overlay<T>(SceneName scene, System.Func<T> build)
		{
			Scene menuScene = SceneManager.GetActiveScene();
			EngineLoop.Frame();
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene.ToString()));
			T built = build();
			SceneManager.SetActiveScene(menuScene);
			return built;
		}

		protected static GameObject[] Gos(int n) => Enumerable.Range(0, n).Select(i => Go("Option" + i)).ToArray();
		protected static T[] Uis<T>(int n) where T : Component => Enumerable.Range(0, n).Select(i => Ui<T>()).ToArray();

		protected static void NewEventSystem()
		{
			var es = new GameObject("EventSystem");
			es.AddComponent<EventSystem>();
			es.AddComponent<RewiredStandaloneInputModule>();
		}

		/// Writes the save file (all 4 slots) as the game would have left it, edited by the test.
		protected static void WriteSave(Action<JoggernautsSaveData> edit)
		{
			var save = new JoggernautsSaveData();
			edit(save);
			save.SaveToFs(true);
		}

		protected static void Complete(JoggernautsSaveSlotData slot, LevelID id, bool gold1 = false, bool gold2 = false)
		{
			slot.hasCreatedSave = true;
			JoggernautsLevelSaveData level = slot.storyProgress.GetSaveDataForLevel(id);
			level.didUnlockLevel = level.didCompleteLevel = true;
			level.didCompleteWithGoldTrophy1 = gold1;
			level.didCompleteWithGoldTrophy2 = gold2;
			slot.UpdateStoryWithLevelSaveData(level);
		}

		/// The save loaded by MenuPersistentData and a slot chosen, as the save-select menu does.
		protected static MenuPersistentData LoadSlot(int slot, GameMode mode = GameMode.Story)
		{
			MenuPersistentData data = MenuPersistentData.Instance;
			data.SetupForSaveSlotAtIndex(slot);
			data.currentMode = mode;
			return data;
		}

		protected static GameObject Go(string name, bool active = true)
		{
			var go = new GameObject(name, typeof(RectTransform));
			go.SetActive(active);
			return go;
		}

		protected static T Ui<T>(string name = null) where T : Component => Go(name ?? typeof(T).Name).AddComponent<T>();

		/// A scene object: inactive while its fields are set, then activated (Awake, OnEnable).
		protected static T Scene<T>(Action<T> fields, GameObject go = null) where T : Component
		{
			go = go ?? Go(typeof(T).Name);
			go.SetActive(false);
			T c = go.AddComponent<T>();
			fields(c);
			go.SetActive(true);
			return c;
		}
	}
}
