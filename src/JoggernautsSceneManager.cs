using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DalviBex.Joggernauts
{
	/// Scene navigation: the menu and its overlay, ship transitions, the loading screen, the post-level queue.
	/// Scene names are the SceneName identifiers.
	public static class JoggernautsSceneManager
	{
		/// The scene holding JoggernautsLoadingScreen; at boot it loads the title.
		public const string LoadingSceneName = "SplashAndLoad";

		public static IManagedMenu CurrentMenu { get; set; }
		public static IManagedOverlaidMenu CurrentOverlaidMenu { get; set; }

		public static string SceneToLoad { get; set; } = SceneName.Menu015_title.ToString();
		public static bool SceneToLoadIsLevel { get; set; }

		// The overlay scene loaded over the current menu, if any
		private static string _overlaidScene;

		public static bool AnOverlaidIsActive
		{
			get { return _overlaidScene != null; }
		}

		#region menus

		/// Opens the scene once the ship (when present) has animated to it.
		public static void TransitionToShipMenuScene(SceneName scene)
		{
			MenuShipManager ship = MenuShipManager.JogInstance;
			float delay = (ship != null) ? ship.TimeForTransitionToShipScene(scene) : 0f;
			if (delay > 0f)
			{
				MenuPersistentData.Instance.StartCoroutine(OpenSceneAfter(scene.ToString(), delay));
			}
			else
			{
				OpenScene(scene.ToString());
			}
		}

		public static void ImmediatelyGoToNonShipMenuScene(SceneName scene)
		{
			OpenScene(scene.ToString());
		}

		public static void PushOverlaidScene(SceneName scene)
		{
			_overlaidScene = scene.ToString();
			SceneManager.LoadScene(_overlaidScene, LoadSceneMode.Additive);
		}

		public static void PopAnyOverlaidScene()
		{
			if (_overlaidScene == null)
			{
				return;
			}
			IManagedOverlaidMenu overlay = CurrentOverlaidMenu;
			SceneManager.UnloadSceneAsync(_overlaidScene);
			_overlaidScene = null;
			if (CurrentMenu != null)
			{
				CurrentMenu.OnPopOverlaid(overlay);
			}
		}

		/// An overlay goes back first, else the current menu.
		public static void MenuWantsBack()
		{
			if (AnOverlaidIsActive)
			{
				if (CurrentOverlaidMenu != null)
				{
					CurrentOverlaidMenu.GoBack();
				}
				PopAnyOverlaidScene();
			}
			else if (CurrentMenu != null)
			{
				CurrentMenu.GoBack();
			}
		}

		public static void ReturnToControllersMenu()
		{
			TransitionToShipMenuScene(SceneName.Shared110_controllers);
		}

		public static void OpenWorldSelectScene()
		{
			TransitionToShipMenuScene(SceneName.Story220_worldSelect);
		}

		/// One overmap scene shows every world; it picks the world of MenuPersistentData.currentLevelID.
		public static void OpenOvermapScene()
		{
			OpenScene(SceneName.Story230_overmap.ToString());
		}

		#endregion

		#region post-level

		/// Shows the next queued post-level scene; when none is left, goes on to world select or the overmap.
		public static void OpenStoryPostlevelScene()
		{
			MenuPostlevelSceneManager postlevel = MenuPostlevelSceneManager.Instance;
			SceneName next = postlevel.SceneNameForNextPostlevelScene();
			if (next != SceneName.None)
			{
				OpenScene(next.ToString());
				return;
			}
			bool finishedWorld = postlevel.finishedWorld != WorldID.None;
			postlevel.PostlevelSequenceCompleted();
			if (MenuPersistentData.Instance.currentMode != GameMode.Story)
			{
				TransitionToShipMenuScene(SceneName.Menu030_modeSelect);
			}
			else if (finishedWorld)
			{
				OpenWorldSelectScene();
			}
			else
			{
				OpenOvermapScene();
			}
		}

		public static void ButtonPressedStoryPostlevel()
		{
			OpenStoryPostlevelScene();
		}

		#endregion

		#region levels

		/// Loads the level through the loading screen.
		public static void NavigateToLevelWithIdentifier(LevelID levelID)
		{
			MenuPersistentData.Instance.currentLevelID = levelID;
			SceneToLoad = JoggernautsStoryInfo.LevelLookup[levelID].sceneName;
			SceneToLoadIsLevel = true;
			OpenScene(LoadingSceneName);
		}

		#endregion

		private static IEnumerator OpenSceneAfter(string sceneName, float delay)
		{
			yield return new WaitForSecondsRealtime(delay);
			OpenScene(sceneName);
		}

		/// Every move to another scene leaves the level, if in one, and drops the overlay.
		private static void OpenScene(string sceneName)
		{
			if (JoggernautsGameManager.HasInstance)
			{
				JoggernautsGameManager.JogInstance.BeforeLeaveLevel();
			}
			_overlaidScene = null;
			SceneManager.LoadScene(sceneName);
		}
	}
}
