using System.Linq;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using Xunit;

namespace DalviBex.Joggernauts.Tests
{
	/// Music and the saving indicator: MusicManAger through menus, the level and its triggers; PersistentOverlayCanvasManager.
	public class MusicTests : EngineTest
	{
		const string MenuMusic = "event:/Music/Menu";

		public MusicTests() => UnityEngine.Object.DontDestroyOnLoad(NewEventSystem());

		// Menus asking for the playing menu music keep the one instance (only its section changes); another event replaces it.
		[Fact]
		public void MenuMusicStartsOnceAcrossMenusAndAnotherEventReplacesIt()
		{
			new GameObject("GameManager").AddComponent<JoggernautsGameManager>();
			Open(SceneName.Menu030_modeSelect);
			Scene<MenuModeSelectManager>(m => { m.scenePlaysMenuMusic = true; m.menuMusicEvent = MenuMusic; m.sceneMenuMusicSection = 1f; });
			Open(SceneName.Menu050_credits);
			Scene<MenuCreditsManager>(m => { m.scenePlaysMenuMusic = true; m.menuMusicEvent = MenuMusic; m.sceneMenuMusicSection = 3f; });

			EventState menu = RuntimeManager.Instances.Single().State;
			Assert.Equal((MenuMusic, PLAYBACK_STATE.PLAYING, 1, 3f), (menu.path, menu.playbackState, menu.startCount, menu.parameters["Change section"]));

			Open(SceneName.Menu015_title);
			Scene<MenuTitleScreenManager>(m => { m.scenePlaysMenuMusic = true; m.menuMusicEvent = "event:/Music/Title"; });
			Assert.Equal((PLAYBACK_STATE.STOPPED, true), (menu.playbackState, menu.released));
			Assert.Equal(PLAYBACK_STATE.PLAYING, RuntimeManager.Instances.Last().State.playbackState);
			Assert.Empty(EngineLoop.Errors);
		}

		// The level's music plays; a trigger sets its section once; a menu over the level keeps it; leaving the level stops it.
		[Fact]
		public void LevelMusicTakesTriggerParameterAndStopsOnLeavingTheLevel()
		{
			using var level = new LevelFixture().Load();
			EventState music = RuntimeManager.Instances.Single(i => i.State.path == "event:/Music/" + level.SceneName).State;
			Assert.Equal(PLAYBACK_STATE.PLAYING, music.playbackState);

			TriggerMusicParameter trigger = Scene<TriggerMusicParameter>(t =>
			{
				t.triggerEvent = TriggerGameEvent.TriggerEnter2D;
				t.parameterName = "Change section";
				t.parameterValue = 2f;
			});
			Collider2D red = level.Player(CharacterColor.Red).GetComponent<Collider2D>();
			trigger.SendMessage("OnTriggerEnter2D", red);
			trigger.parameterValue = 3f;
			trigger.SendMessage("OnTriggerEnter2D", red);
			Assert.Equal(2f, music.parameters["Change section"]);

			Scene<ManagedOverlaidMenu>(m => { m.scenePlaysMenuMusic = true; m.menuMusicEvent = MenuMusic; });
			Assert.Equal(1, music.startCount);
			Assert.Equal(PLAYBACK_STATE.PLAYING, music.playbackState);

			JoggernautsSceneManager.OpenOvermapScene();
			Assert.False(level.GameManager.InALevel);
			Assert.Equal((PLAYBACK_STATE.STOPPED, true), (music.playbackState, music.released));
			Assert.Empty(EngineLoop.Errors);
		}

		// The saving indicator shows while MenuPersistentData saves (at least 1.9 s), then hides; a save asked meanwhile follows.
		[Fact]
		public void SavingIndicatorIsShownAroundTheSaveThenTheQueuedSave()
		{
			GameObject saving = Go("Saving", false);
			Scene<PersistentOverlayCanvasManager>(o => o.saving = saving);
			MenuPersistentData data = MenuPersistentData.Instance;
			data.SetupForSaveSlotAtIndex(0);
			EngineLoop.Frames(10);
			Assert.True(saving.activeSelf);
			Assert.True(ReadSave().slots[0].hasCreatedSave);

			JoggernautsSaveOptionData options = data.SaveSlotData.options;
			options.musicVolume = 0.25f;
			data.SaveOptionsForCurrentSaveIndex(options);
			EngineLoop.Frames(100);
			Assert.True(saving.activeSelf);
			Assert.NotEqual(0.25f, ReadSave().slots[0].options.musicVolume);
			EngineLoop.Frames(20);
			Assert.Equal(0.25f, ReadSave().slots[0].options.musicVolume);
			Assert.True(saving.activeSelf);
			Assert.True(EngineLoop.RunUntil(() => !saving.activeSelf, 120));
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
