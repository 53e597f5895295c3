using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace DalviBex.Joggernauts.Tests
{
	/// JoggernautsSceneManager's menu moves, the loading screen, the post-level queue.
	public class NavigationTests : MenuFixture
	{
		// The ship's time is waited for; back closes the overlay first (its menu told), then reaches the menu's GoBack.
		[Fact]
		public void ShipTransitionThenOverlayTakesBackBeforeTheMenu()
		{
			Data.SetupForSaveSlotAtIndex(0);
			Ship();
			JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Menu015_title);
			Assert.True(Reaches(SceneName.Menu015_title, 3));
			JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Menu030_modeSelect);
			EngineLoop.Frames(50);
			Assert.Equal(nameof(SceneName.Menu015_title), ActiveScene);
			Assert.True(Reaches(SceneName.Menu030_modeSelect, 20));

			MenuModeSelectManager menu = Scene<MenuModeSelectManager>(m => m.optionsButton = Go("Options"));
			// of two background focus buttons, one puts the focus back on the last selected object
			Scene<MenuBackgroundFocusButton>();
			Scene<MenuBackgroundFocusButton>();
			EventSystem.current.SetSelectedGameObject(menu.optionsButton);
			EngineLoop.Frames(2);
			EventSystem.current.SetSelectedGameObject(null);
			EngineLoop.Frame();
			Assert.Same(menu.optionsButton, EventSystem.current.currentSelectedGameObject);

			menu.ButtonPressedOpenOptions();
			Overlay(SceneName.Menu040_options, () => Scene<ManagedOverlaidMenu>());
			EventSystem.current.SetSelectedGameObject(null);

			Press(0, RwAction.UICancel);
			EngineLoop.Frame();
			Assert.False(JoggernautsSceneManager.AnOverlaidIsActive);
			Assert.Null(JoggernautsSceneManager.CurrentOverlaidMenu);
			Assert.Equal(1, SceneManager.sceneCount);
			Assert.Same(menu.optionsButton, EventSystem.current.currentSelectedGameObject);
			Assert.Equal(nameof(SceneName.Menu030_modeSelect), ActiveScene);

			Press(0, RwAction.UICancel);
			Assert.True(Reaches(SceneName.Menu020_saveSelect, 3));
			Assert.Empty(EngineLoop.Errors);
		}

		// A level chosen goes through the loading scene, whose JoggernautsLoadingScreen fills its bar and activates the level.
		[Fact]
		public void LevelIsLoadedThroughTheLoadingScreen()
		{
			Data.SetupForSaveSlotAtIndex(0);
			SceneManager.sceneLoaded += BuildLoadingScreen;
			JoggernautsSceneManager.NavigateToLevelWithIdentifier(LevelID.W1_0111);
			Image bar = null;
			Assert.True(EngineLoop.RunUntil(() => (bar = Object.FindObjectOfType<JoggernautsLoadingScreen>()?.LoadingProgressBar.GetComponent<Image>()) != null
				&& bar.fillAmount > 0f && bar.fillAmount < 1f, 10));
			Assert.False(JoggernautsGameManager.JogInstance.InALevel);

			Assert.True(EngineLoop.RunUntil(() => ActiveScene == "0111-Plains", 300));
			Assert.Equal(1f, bar.fillAmount);
			Assert.True(JoggernautsGameManager.JogInstance.InALevel);
			Assert.Equal(LevelID.W1_0111, Data.currentLevelID);
			Assert.Empty(EngineLoop.Errors);
		}

		// The queued post-level scenes are shown in turn, then the sequence ends on the overmap.
		[Fact]
		public void QueuedPostlevelScenesAreShownInTurnThenTheOvermap()
		{
			Data.currentMode = GameMode.Story;
			MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story240_postlevel);
			MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story260_trophiesIncomplete);
			JoggernautsSceneManager.OpenStoryPostlevelScene();
			Assert.True(Reaches(SceneName.Story240_postlevel, 2));
			Scene<MenuPostLevelManager>(m => m.postLevelAnimator = Ui<Animator>());
			EngineLoop.Frame();
			Press(0, RwAction.UIAction3);
			Assert.True(Reaches(SceneName.Story260_trophiesIncomplete, 2));
			JoggernautsSceneManager.ButtonPressedStoryPostlevel();
			Assert.True(Reaches(SceneName.Story230_overmap, 2));
			Assert.True(Object.FindObjectOfType<MenuPostlevelSceneManager>() == null);
			Assert.Empty(EngineLoop.Errors);
		}

		// After a finished world the queue's credits go back into the queue, which ends on world select;
		// outside Story (the options' post-level buttons) the sequence ends on mode select.
		[Fact]
		public void PostlevelEndsOnWorldSelectAfterAWorldAndOnModeSelectOutsideStory()
		{
			Data.currentMode = GameMode.Story;
			MenuPostlevelSceneManager.Instance.finishedWorld = WorldID.World3;
			MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story280_trophiesAllSecret);
			MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Menu050_credits);
			JoggernautsSceneManager.OpenStoryPostlevelScene();
			Assert.True(Reaches(SceneName.Story280_trophiesAllSecret, 2));
			JoggernautsSceneManager.ButtonPressedStoryPostlevel();
			Assert.True(Reaches(SceneName.Menu050_credits, 2));
			Scene<MenuCreditsManager>();
			EngineLoop.Frame();
			Press(0, RwAction.UICancel);
			Assert.True(Reaches(SceneName.Story220_worldSelect, 2));

			Data.currentMode = GameMode.Options;
			MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story240_postlevel);
			JoggernautsSceneManager.OpenStoryPostlevelScene();
			Assert.True(Reaches(SceneName.Story240_postlevel, 2));
			JoggernautsSceneManager.ButtonPressedStoryPostlevel();
			Assert.True(Reaches(SceneName.Menu030_modeSelect, 2));
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
