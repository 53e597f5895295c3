/*
 * Drives the menu screens end to end inside an in-process engine loop. Each test writes or loads a
 * save slot, then builds the screen under test with the fixture's Scene, Ui and Go helpers, whose
 * setup lambdas fill in the fields the screen reads. It then steps frames with EngineLoop and
 * checks visible state, the active scene and the save read back from disk. WorldSelect,
 * LevelButton, Overmap, Options and Cinematic are shared builders. Input comes from calling button
 * handlers directly or from Rewired players and the Press helper, and every test ends by asserting
 * that EngineLoop logged no errors.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace DalviBex.Joggernauts.Tests
{
	public class MenuScreensTests : MenuFixture
	{
		public MenuScreensTests() : base(boot: false) { }

		/// <summary>
		/// Builds a world select screen with three world buttons, locked and unlocked parents for
		/// worlds 2 and 3 only (world 1 has neither), the selected-world labels, a platinum parent
		/// and one thumbnail sprite per world.
		/// </summary>
		static MenuWorldSelectManager WorldSelect() => Scene<MenuWorldSelectManager>(m =>
		{
			m.world1Button = Ui<Button>("World1");
			m.world2Button = Ui<Button>("World2");
			m.world3Button = Ui<Button>("World3");
			m.world2LockedParent = Go("W2Locked"); m.world2UnlockedParent = Go("W2Unlocked");
			m.world3LockedParent = Go("W3Locked"); m.world3UnlockedParent = Go("W3Unlocked");
			m.selectedWorldName = Ui<Text>(); m.selectedGoldTrophyCount = Ui<Text>(); m.selectedPlatTrophyCount = Ui<Text>();
			m.selectedGoldTrophyMax = Ui<Text>(); m.selectedPlatTrophyMax = Ui<Text>();
			m.platinumTrophyParent = Go("Platinum");
			m.currentWorldThumb = Ui<Image>();
			m.worldThumbs = Sprites(3);
		});

		// Worlds locked/unlocked from the save with their trophy counts; a world's first level is chosen for the overmap.
		[Fact]
		public void WorldSelectShowsUnlockedWorldsAndOpensOvermapOnFirstLevel()
		{
			// Slot 1 gets two world 1 completions. With these, world 2 must show as unlocked and
			// world 3 as locked.
			WriteSave(s =>
			{
				Complete(s.slots[1], LevelID.W1_0100, gold1: true);
				Complete(s.slots[1], LevelID.W1_0173, gold1: true, gold2: true);
			});
			// The returned persistent data is kept so the level chosen by the world button can be
			// read from currentLevelID later.
			MenuPersistentData data = LoadSlot(1);
			MenuWorldSelectManager menu = WorldSelect();
			EngineLoop.Frame();

			Assert.True(menu.world2UnlockedParent.activeSelf);
			Assert.False(menu.world2LockedParent.activeSelf);
			Assert.True(menu.world3LockedParent.activeSelf);
			// Selection starts on the world 2 button, so the name label shows world 2's name
			// rather than world 1's.
			Assert.Equal(menu.world2Button.gameObject, EventSystem.current.currentSelectedGameObject);
			Assert.Equal("PLAZLIP", menu.selectedWorldName.text);

			// The trophy count is summed from the save: one gold on W1_0100 plus two golds on
			// W1_0173 gives the asserted "3", against a maximum of 14 for world 1.
			menu.SetSelectedInfoForWorldAtIndex(0);
			Assert.Equal("3", menu.selectedGoldTrophyCount.text);
			Assert.Equal("/14", menu.selectedGoldTrophyMax.text);

			// Pressing world 1 sets the current level to that world's first level and loads the
			// overmap scene.
			menu.ButtonPressedForWorldAtIndex(0);
			EngineLoop.Frame();
			Assert.Equal(LevelID.W1_0100, data.currentLevelID);
			Assert.Equal(SceneName.Story230_overmap.ToString(), ActiveScene);
			Assert.Empty(EngineLoop.Errors);
		}

		/// <summary>
		/// Each level button lives under the world's UI parent so the overmap finds it among its
		/// children, while its MapMarker is a separate object placed at (x, 2, 0); the camera tests
		/// compare its x against the camera's position.
		/// </summary>
		static MenuLevelButton LevelButton(GameObject worldUI, LevelID id, float x)
		{
			GameObject go = Go("Level " + id);
			go.transform.SetParent(worldUI.transform);
			go.AddComponent<Button>();
			MapMarker marker = Scene<MapMarker>(mm =>
			{
				// The marker's three looks are plain objects; the tests read which of them is
				// active to learn the level's locked, unlocked or completed state.
				mm.lockedLook = Go("Locked"); mm.unlockedLook = Go("Unlocked"); mm.completedLook = Go("Completed");
			});
			marker.transform.position = new Vector3(x, 2f, 0f);
			return Scene<MenuLevelButton>(b => { b.levelIdentifier = id; b.mapMarker = marker; }, go);
		}

		/// <summary>
		/// Builds an overmap from (level, x) pairs in order: a game manager, the coach from
		/// LevelFixture, one MapCamera shared by the scroll manager and the overmap manager, and
		/// one level button per pair.
		/// </summary>
		static MenuOvermapManager Overmap(params (LevelID id, float x)[] levels)
		{
			new GameObject("GameManager").AddComponent<JoggernautsGameManager>();
			LevelFixture.Coach();
			MapCamera camera = new GameObject("MapCamera").AddComponent<MapCamera>();
			GameObject world1UI = Go("World1UI");
			MenuLevelButton[] buttons = levels.Select(l => LevelButton(world1UI, l.id, l.x)).ToArray();
			// Links neighbours in array order: each button's right is the next one and that one's
			// left points back. The test checks that this shows up as the Button's selectOnRight.
			for (int i = 0; i + 1 < buttons.Length; i++) { buttons[i].right = buttons[i + 1]; buttons[i + 1].left = buttons[i]; }
			// The overmap object is created with false and gets its scroll manager before being
			// handed to Scene, so both components sit on the same object.
			GameObject go = Go("Overmap", false);
			go.AddComponent<MenuOvermapScrollManager>().mapCamera = camera;
			return Scene<MenuOvermapManager>(m =>
			{
				m.levelNameLabel = Ui<TMPro.TextMeshProUGUI>(); m.orbCountLabel = Ui<Text>(); m.trophyCountLabel = Ui<Text>();
				// The trophies HUD gets four slot images plus its dividers and character slot.
				m.trophiesHUD = Scene<TrophiesHUD>(h =>
				{
					h.trophySlots = Uis<Image>(4);
					h.glowDivider = Go("Glow"); h.characterDivider = Go("CharDivider"); h.characterSlot = Ui<Image>();
				});
				m.scrollUIParent = Go("ScrollUI"); m.scrollUIFakeSelectedButton = Ui<Button>("FakeSelected");
				m.defaultUIParent = Go("DefaultUI"); m.menuUIParent = Go("MenuUI"); m.menuUIChildren = Go("MenuUIChildren");
				// menuUIChildren is parented under menuUIParent; the pause test later puts the
				// pause menu under it.
				m.menuUIChildren.transform.SetParent(m.menuUIParent.transform);
				m.blackout = Ui<Image>("Blackout"); m.playerRepresentation = Go("Player"); m.mapCamera = camera;
				m.world1Parent = Go("World1"); m.world1UIParent = world1UI;
				m.world2Parent = Go("World2"); m.world2UIParent = Go("World2UI");
				m.world3Parent = Go("World3"); m.world3UIParent = Go("World3UI");
				m.modifiersAlert = Ui<Animator>("ModifiersAlert");
			}, go);
		}

		// Levels completed/unlocked/locked from the save; selecting pans the map camera; choosing loads the level.
		[Fact]
		public void OvermapShowsLevelStatesMovesCameraAndNavigatesToChosenLevel()
		{
			// Slot 0 has only W1_0100 completed. The next level, W1_0111, should then be unlocked
			// and W1_0101 still locked.
			WriteSave(s => Complete(s.slots[0], LevelID.W1_0100));
			LoadSlot(0);
			MenuOvermapManager overmap = Overmap((LevelID.W1_0100, 0f), (LevelID.W1_0111, 10f), (LevelID.W1_0101, 20f));
			// GetComponentsInChildren returns the buttons in hierarchy order, which here is the
			// order of the pairs passed to Overmap, so b[0..2] match W1_0100, W1_0111 and W1_0101.
			MenuLevelButton[] b = overmap.world1UIParent.GetComponentsInChildren<MenuLevelButton>();
			EngineLoop.Frame();

			Assert.True(b[0].mapMarker.completedLook.activeSelf);
			Assert.True(b[1].mapMarker.unlockedLook.activeSelf);
			Assert.False(b[1].mapMarker.completedLook.activeSelf);
			Assert.True(b[2].mapMarker.lockedLook.activeSelf);
			// A locked level's button is both non-interactable and taken out of navigation, so it
			// cannot be reached by moving either.
			Assert.False(b[2].Button.interactable);
			Assert.Equal(Navigation.Mode.None, b[2].Button.navigation.mode);
			Assert.Equal(b[1].Button, b[0].Button.navigation.selectOnRight);
			Assert.Equal(b[0].gameObject, EventSystem.current.currentSelectedGameObject);

			EventSystem.current.SetSelectedGameObject(b[1].gameObject);
			// 120 frames give the camera time to pan to the selected marker's x of 10, checked to
			// two decimal places.
			EngineLoop.Frames(120);
			Assert.Equal(10f, MapCamera.Instance.transform.position.x, 2);
			Assert.Equal(LevelID.W1_0111, overmap.selectedLevelID);
			Assert.StartsWith("1-2 ", overmap.levelNameLabel.text);

			// Submitting the level goes through the loading scene, with the level's scene name and
			// the is-level flag queued for it.
			b[1].Button.OnSubmit(new BaseEventData(EventSystem.current));
			EngineLoop.Frame();
			Assert.Equal(JoggernautsSceneManager.LoadingSceneName, ActiveScene);
			Assert.Equal("0111-Plains", JoggernautsSceneManager.SceneToLoad);
			Assert.True(JoggernautsSceneManager.SceneToLoadIsLevel);
			Assert.Empty(EngineLoop.Errors);
		}

		// Difficulty, hearts, checkpoints and speed edited over the overmap, saved on close, the overmap back in charge.
		[Fact]
		public void ModifiersEditedAreSavedOnClose()
		{
			LoadSlot(0);
			MenuOvermapManager overmap = Overmap((LevelID.W1_0100, 0f));
			EngineLoop.Frame();
			// The modifiers button opens the modifiers screen as an overlay over the overmap,
			// built here by the fixture's Modifiers builder.
			overmap.ButtonPressedModifiersButton();
			MenuModifiersManager menu = Overlay(SceneName.Shared130_modifiers, Modifiers);
			EngineLoop.Frame();
			Assert.True(menu.typeNormal.activeSelf);
			Assert.False(menu.typeModifiedLabel.activeSelf);

			// One cycle moves the type from normal to the hard look. The edits after it change
			// hearts to 2 and set double checkpoints and double speed, which marks the type as
			// modified.
			menu.ButtonPressedTypeShouldCycle();
			menu.ButtonPressedHeartValue(2);
			menu.ButtonPressedCheckpointValueDouble();
			menu.ButtonPressedSpeedDouble();
			Assert.True(menu.typeHard.activeSelf);
			Assert.True(menu.typeModifiedLabel.activeSelf);
			// With 2 hearts chosen, cover image 1 is shown and cover image 2 is not.
			Assert.True(menu.heartCoverImages[1].gameObject.activeSelf);
			Assert.False(menu.heartCoverImages[2].gameObject.activeSelf);
			Assert.True(menu.speedOptionSelections[(int)JogModSpeedTypes.Double].activeSelf);

			// After closing and 150 frames, the overlay is gone and the overmap is back in its
			// Normal state. The save on disk has these values under riskyValues, with type Risky,
			// while normalValues keeps 5 hearts.
			menu.ButtonPressedCloseAndSave();
			EngineLoop.Frames(150);
			Assert.Equal(MenuOvermapManager.State.Normal, overmap.currentState);
			Assert.False(JoggernautsSceneManager.AnOverlaidIsActive);
			JoggernautsSaveModifiersData saved = JoggernautsSaveData.LoadFromFs().slots[0].modifiers;
			Assert.Equal(JoggernautsModifierType.Risky, saved.currentType);
			Assert.Equal(2, saved.riskyValues.numberOfHearts);
			Assert.Equal(JoggernautsModifierCheckpoints.Double, saved.riskyValues.checkpoints);
			Assert.Equal(2f, saved.riskyValues.gameSpeed);
			Assert.Equal(5, saved.normalValues.numberOfHearts);
			Assert.Empty(EngineLoop.Errors);
		}

		/// <summary>
		/// Builds an options screen. Each slider is assigned to its field inside the array
		/// initializer, so one statement both wires the fields and collects the sliders for the
		/// loop.
		/// </summary>
		static MenuOptionsManager Options() => Scene<MenuOptionsManager>(m =>
		{
			foreach (Slider s in new[] { m.musicVolumeSlider = Ui<Slider>("Music"), m.sfxVolumeSlider = Ui<Slider>("Sfx"),
				m.screenshakeSlider = Ui<Slider>("Shake"), m.milkshakeSlider = Ui<Slider>("Milkshake") })
			{
				// The foreach variable is captured anew on each iteration, so each listener passes
				// its own slider to SliderValueChanged.
				s.onValueChanged.AddPersistentListener(_ => m.SliderValueChanged(s));
			}
			m.creditsButton = Ui<Button>(); m.introButton = Ui<Button>();
			m.resolutionParent = Go("Resolution"); m.antiAliasingParent = Go("AntiAliasing");
			m.creditsButtonParent = Go("Credits"); m.introButtonParent = Go("Intro"); m.outroButtonParent = Go("Outro");
			m.postlevelButtonsParent = Go("Postlevel"); m.placeholder = Go("Placeholder");
			m.rumbleOnToggle = Ui<Toggle>(); m.rumbleOffToggle = Ui<Toggle>();
			m.rumbleToggleOnDeselectedText = Ui<Text>(); m.rumbleToggleOffDeselectedText = Ui<Text>();
			m.resolution0Toggle = Ui<Toggle>(); m.resolution1Toggle = Ui<Toggle>(); m.resolution2Toggle = Ui<Toggle>();
			m.resolutionToggle0DeselectedText = Ui<Text>(); m.resolutionToggle1DeselectedText = Ui<Text>(); m.resolutionToggle2DeselectedText = Ui<Text>();
			m.antiAliasing4xToggle = Ui<Toggle>(); m.antiAliasing2xToggle = Ui<Toggle>(); m.antiAliasingOffToggle = Ui<Toggle>();
			m.antiAliasingToggle4xDeselectedText = Ui<Text>(); m.antiAliasingToggle2xDeselectedText = Ui<Text>(); m.antiAliasingToggleOffDeselectedText = Ui<Text>();
			// The confirm-defaults canvas starts inactive.
			m.confirmDefaultsCanvas = Go("ConfirmDefaults", false);
		});

		// Volumes reach the FMOD buses, options are saved when the overlay closes, resolution and anti-aliasing go to PlayerPrefs.
		[Fact]
		public void OptionsReachBusesAndAreSavedWithGraphicsPrefs()
		{
			// Graphics settings are reset and applied first, so the resolution and anti-aliasing
			// checks start from a known state.
			JoggernautsGraphics.Reset();
			JoggernautsGraphics.ApplyAll();
			LoadSlot(0);
			MenuOvermapManager overmap = Overmap((LevelID.W1_0100, 0f));
			EngineLoop.Frame();
			// Options are opened from an inactive overmap pause manager, and the options screen is
			// then built as the overlay.
			Go("OvermapPause", false).AddComponent<MenuOvermapPauseManager>().ButtonPressedOptions();
			MenuOptionsManager menu = Overlay(SceneName.Menu040_options, Options);
			EngineLoop.Frame();

			menu.musicVolumeSlider.value = 0.25f;
			menu.sfxVolumeSlider.value = 0.5f;
			menu.screenshakeSlider.value = 1f;
			menu.SetRumbleOn();
			// Rumble is switched on and then off, so the saved value afterwards must be false.
			menu.SetRumbleOff();
			menu.SetResolution(1);
			menu.SetAntiAliasing(4);
			// The slider values must reach the FMOD Music and SFX buses right away, before
			// anything is saved.
			FMODUnity.RuntimeManager.GetBus("Bus:/Music").getVolume(out float music, out _);
			FMODUnity.RuntimeManager.GetBus("Bus:/SFX").getVolume(out float sfx, out _);
			Assert.Equal(0.25f, music);
			Assert.Equal(0.5f, sfx);
			Assert.Equal(Screen.resolutions[3].width, PlayerPrefs.GetInt("ResolutionWidth"));
			Assert.Equal(Screen.resolutions[3].width, Screen.width);
			Assert.Equal(4, QualitySettings.antiAliasing);

			// Closing the options and waiting 150 frames lets the overlay close and the save reach
			// disk.
			menu.CloseOptions();
			EngineLoop.Frames(150);
			Assert.False(JoggernautsSceneManager.AnOverlaidIsActive);
			JoggernautsSaveOptionData saved = JoggernautsSaveData.LoadFromFs().slots[0].options;
			Assert.Equal(0.25f, saved.musicVolume);
			Assert.Equal(1f, saved.screenshake);
			Assert.False(saved.wantsRumble);

			// the rumble setting alone changed is saved too (the sliders, at 0, already show the values)
			JoggernautsSaveOptionData options = MenuPersistentData.Instance.SaveSlotData.options;
			(options.musicVolume, options.sfxVolume, options.screenshake, options.milkshake) = (0f, 0f, 0f, 0f);
			// Reopening builds a fresh options screen; only the rumble toggle changes this time.
			Go("OvermapPause", false).AddComponent<MenuOvermapPauseManager>().ButtonPressedOptions();
			menu = Overlay(SceneName.Menu040_options, Options);
			EngineLoop.Frame();
			menu.SetRumbleOn();
			menu.CloseOptions();
			EngineLoop.Frames(150);
			Assert.True(JoggernautsSaveData.LoadFromFs().slots[0].options.wantsRumble);
			Assert.Empty(EngineLoop.Errors);
		}

		// From world select, one row per trophy level with its gold state; the list cycles through the worlds.
		[Fact]
		public void TrophiesListShowsRowsPerLevelAndCyclesWorlds()
		{
			// Slot 2 gets gold 1 on level 1-1 and both golds on 1-2, which the trophy rows should
			// mirror.
			WriteSave(s =>
			{
				Complete(s.slots[2], LevelID.W1_0100, gold1: true);
				Complete(s.slots[2], LevelID.W1_0111, gold1: true, gold2: true);
			});
			LoadSlot(2);
			WorldSelect();
			Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
			// A Rewired button press on player 0 is made before the trophies overlay is opened
			// from world select.
			player.PressButton(19);
			MenuTrophiesManager menu = Overlay(SceneName.Menu060_trophies, () => Scene<MenuTrophiesManager>(m =>
			{
				m.headerText = Ui<Text>(); m.backButton = Go("Back");
				m.trophyGoldCompleted = new Sprite(); m.trophyPlatinumCompleted = new Sprite(); m.trophyMissing = new Sprite();
				// Seven rows are built, one per world 1 trophy level, each with a label, a name
				// and two gold and two platinum images.
				m.rows = Enumerable.Range(0, 7).Select(i => Scene<MenuTrophiesRow>(r =>
				{
					r.levelAbbr = Ui<Text>(); r.levelName = Ui<Text>();
					r.trophyGold1 = Ui<Image>(); r.trophyGold2 = Ui<Image>(); r.trophyPlatinum1 = Ui<Image>(); r.trophyPlatinum2 = Ui<Image>();
				})).ToArray();
			}));
			EngineLoop.Frame();

			Assert.Equal("W-1: SPLIZORP", menu.headerText.text);
			MenuTrophiesRow[] rows = menu.rows;
			Assert.Equal(new[] { "1-1", "1-2", "1-3", "1-4", "1-5", "1-6", "1-7" }, rows.Select(r => r.levelAbbr.text));
			// The row sprites are checked by reference against the menu's own three sprites, which
			// is why each is a distinct new Sprite.
			Assert.Same(menu.trophyGoldCompleted, rows[0].trophyGold1.sprite);
			Assert.Same(menu.trophyMissing, rows[0].trophyGold2.sprite);
			Assert.Same(menu.trophyGoldCompleted, rows[1].trophyGold2.sprite);
			Assert.NotEqual("???", rows[3].levelName.text);
			// Row 3 shows its real name and row 4 shows "???", so names are hidden past a point
			// the save decides.
			Assert.Equal("???", rows[4].levelName.text);
			Assert.False(rows[0].trophyPlatinum1.gameObject.activeSelf);

			// The same button moves forward with a positive value and backward with -1. Going back
			// from world 1 wraps to world 3, so the list cycles through the worlds.
			player.PressButton(4);
			EngineLoop.Frame();
			Assert.Equal("W-2: PLAZLIP", menu.headerText.text);
			player.PressButton(4, -1f);
			EngineLoop.Frames(2);
			Assert.Equal("W-1: SPLIZORP", menu.headerText.text);
			player.PressButton(4, -1f);
			EngineLoop.Frame();
			Assert.Equal("W-3: ZLOPARI", menu.headerText.text);
			Assert.Empty(EngineLoop.Errors);
		}

		/// <summary>
		/// Builds a cinematic with a slides animator that carries a CinematicConductor, and a coach
		/// emotion unit driving a separate face animator. It has three emoticon-to-emotion entries,
		/// and only the ":o" one plays an FMOD event.
		/// </summary>
		static MenuCinematicManager Cinematic(SceneName scene)
		{
			Animator slides = Ui<Animator>("Slides");
			slides.gameObject.AddComponent<CinematicConductor>();
			Animator face = Ui<Animator>("CoachFace");
			return Scene<MenuCinematicManager>(m =>
			{
				m.sceneName = scene;
				m.animator = slides;
				m.ceu = Scene<CoachEmotionUnit>(c =>
				{
					c.emotionAnimator = face;
					c.emotions = new[]
					{
						new CoachEmotions { emoticon = ":(", emotion = CoachEmotion.Annoyed },
						new CoachEmotions { emoticon = ":o", emotion = CoachEmotion.Surpried, emotionEvent = "event:/coach/gasp" },
						new CoachEmotions { emoticon = ":)", emotion = CoachEmotion.Default },
					};
				});
			});
		}

		// The intro's slides advance with the coach's emotions; its end saves the intro watched and goes on to controllers in story.
		[Fact]
		public void IntroCinematicAdvancesSlidesAndSavesIntroWatched()
		{
			LoadSlot(0);
			MenuCinematicManager menu = Cinematic(SceneName.Story210_intro);
			Animator face = menu.ceu.emotionAnimator;
			EngineLoop.Frame();
			// On the first frame the coach is talking with the Annoyed emotion, the first entry.
			Assert.True(face.GetBool("Talking"));
			Assert.Equal((int)CoachEmotion.Annoyed, face.GetInteger("Emotion"));

			// Submit fires the slides' Continue trigger and moves the coach to the next emotion,
			// playing that entry's gasp one-shot.
			Press(0, RwAction.UISubmit);
			Assert.True(menu.animator.GetTrigger("Continue"));
			Assert.Equal((int)CoachEmotion.Surpried, face.GetInteger("Emotion"));
			Assert.Contains(FMODUnity.RuntimeManager.OneShots, o => o.Contains("gasp"));
			// SlideTrigger and TheSunSetsOnCinematicCity are sent as animation-event messages to
			// the slides object, where the conductor and manager react to them.
			menu.animator.SendMessage("SlideTrigger");
			Assert.True(menu.animator.GetTrigger("AdvanceSlide"));

			menu.animator.SendMessage("TheSunSetsOnCinematicCity");
			EngineLoop.Frames(150);
			Assert.Equal(SceneName.Shared110_controllers.ToString(), ActiveScene);
			// In story, the intro's end records hasSeenIntro in slot 0 on disk and opens the
			// controllers scene.
			Assert.True(JoggernautsSaveData.LoadFromFs().slots[0].storyProgress.hasSeenIntro);
			Assert.Empty(EngineLoop.Errors);
		}

		// Outside story: back from the credits goes to mode select; the outro's trophies cinematic is picked by the save, its end
		// saves the outro watched and goes to mode select; the outro scene itself also marks it watched.
		[Fact]
		public void OutsideStoryCreditsAndOutroEndOnModeSelect()
		{
			// Slot 3 is loaded in Options mode, so the credits and outro are reached from the
			// options buttons rather than from story.
			LoadSlot(3, GameMode.Options);
			Options().ButtonPressedCredits();
			EngineLoop.Frame();
			Assert.Equal(SceneName.Menu050_credits.ToString(), ActiveScene);
			// Every scene reached here gets a new event system before its screen is built and
			// driven.
			NewEventSystem();
			Scene<MenuCreditsManager>(m => m.sceneName = SceneName.Menu050_credits);
			Press(0, 8);
			EngineLoop.Frame();
			Assert.Equal(SceneName.Menu030_modeSelect.ToString(), ActiveScene);

			NewEventSystem();
			Options().ButtonPressedOutro();
			EngineLoop.Frame();
			Assert.Equal(SceneName.Story260_trophiesIncomplete.ToString(), ActiveScene);
			NewEventSystem();
			MenuCinematicManager cinematic = Cinematic(SceneName.Story260_trophiesIncomplete);
			EngineLoop.Frame();
			// With slot 3 holding no trophies, the outro shows the trophies-incomplete cinematic
			// with CinematicID 2 and starts on the surprised emotion.
			Assert.Equal(2, cinematic.animator.GetInteger("CinematicID"));
			Assert.Equal((int)CoachEmotion.Surpried, cinematic.ceu.emotionAnimator.GetInteger("Emotion"));
			// Start ends the cinematic. Mode select follows, and hasSeenOutro is written to slot
			// 3.
			Rewired.ReInput.players.GetPlayer(0).PressButton(RwAction.Start);
			EngineLoop.Frames(150);
			Assert.Equal(SceneName.Menu030_modeSelect.ToString(), ActiveScene);
			Assert.True(JoggernautsSaveData.LoadFromFs().slots[3].storyProgress.hasSeenOutro);

			// The slot is deleted and reloaded so the outro flag starts unset; merely opening the
			// outro scene's manager must then set it again.
			MenuPersistentData.Instance.DeleteSaveSlotAtIndex(3);
			LoadSlot(3, GameMode.Options);
			NewEventSystem();
			Scene<MenuOutroManager>(m => { });
			EngineLoop.Frame();
			Assert.True(MenuPersistentData.Instance.CurrentSaveHasSeenOutro());
			Assert.Empty(EngineLoop.Errors);
		}

		// The modifiers coach tip blocks the overmap until read through, raises the modifiers alert,
		// is saved as seen and is not shown on the next selection.
		[Fact]
		public void OvermapModifiersCoachTipIsShownOnceAndSaved()
		{
			// Two completed levels on slot 0 bring up the blocking modifiers coach tip on the
			// first overmap frame, with its opening line shown.
			WriteSave(s =>
			{
				Complete(s.slots[0], LevelID.W1_0100);
				Complete(s.slots[0], LevelID.W1_0111);
			});
			LoadSlot(0);
			MenuOvermapManager overmap = Overmap((LevelID.W1_0100, 0f), (LevelID.W1_0111, 10f));
			EngineLoop.Frame();
			CoachManager coach = CoachManager.Instance;
			Assert.True(coach.BlockingCoaching);
			Assert.Equal("Look at all those trophies!", coach.coachText.text);
			Assert.False(overmap.modifiersAlert.gameObject.activeSelf);

			Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
			// Three presses, each after 60 frames, read through the tip. It then stops blocking,
			// hides the coach canvas and raises the modifiers alert.
			for (int i = 0; i < 3; i++)
			{
				EngineLoop.Frames(60);
				player.PressButton(7);
			}
			EngineLoop.Frames(60);
			Assert.False(coach.BlockingCoaching);
			Assert.False(coach.coachCanvas.gameObject.activeSelf);
			Assert.True(overmap.modifiersAlert.gameObject.activeSelf);

			// Selecting another level does not bring the tip back. After 150 frames, both
			// hasSeenCoachModifiersTip and needsToShowModifiersAlert are set in the saved story
			// progress.
			EventSystem.current.SetSelectedGameObject(overmap.world1UIParent.GetComponentsInChildren<MenuLevelButton>()[1].gameObject);
			Assert.False(coach.BlockingCoaching);
			EngineLoop.Frames(150);
			JoggernautsSaveStoryProgressData saved = JoggernautsSaveData.LoadFromFs().slots[0].storyProgress;
			Assert.True(saved.hasSeenCoachModifiersTip);
			Assert.True(saved.needsToShowModifiersAlert);
			Assert.Empty(EngineLoop.Errors);
		}

		// The options' debug rig only works in debug builds; there it completes all but the last level.
		[Fact]
		public void OptionsDebugRigOnlyInDebugBuilds()
		{
			MenuPersistentData data = LoadSlot(0);
			Options();
			EngineLoop.Frame();
			Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
			// Outside a debug build the press leaves progress untouched; two frames are stepped so
			// the options screen can read the input.
			player.PressButton(20);
			EngineLoop.Frames(2);
			Assert.Equal(0, data.SaveSlotData.storyProgress.totalLevelsCompleted);

			// Once isDebugBuild is set, the same press completes all levels but the last. That
			// leaves NumberOfLevels - 1 completed and MaxGoldTrophiesInStory - 2 golds, with world
			// 3 unlocked and the intro seen, but not every ship part.
			Debug.isDebugBuild = true;
			player.PressButton(20);
			EngineLoop.Frames(2);
			JoggernautsSaveStoryProgressData progress = data.SaveSlotData.storyProgress;
			Assert.Equal(JoggernautsStoryInfo.NumberOfLevels - 1, progress.totalLevelsCompleted);
			Assert.Equal(JoggernautsStoryInfo.MaxGoldTrophiesInStory - 2, progress.totalGoldTrophyCount);
			Assert.True(progress.hasUnlockedWorld3);
			Assert.True(progress.hasSeenIntro);
			Assert.False(data.CurrentSaveHasAllShipParts());
			Assert.Empty(EngineLoop.Errors);
		}

		// A locked world can't be entered; modifiers go back to the type's defaults only once confirmed.
		[Fact]
		public void LockedWorldIsIgnoredAndModifierResetNeedsConfirmation()
		{
			MenuPersistentData data = LoadSlot(0);
			MenuWorldSelectManager worlds = WorldSelect();
			EngineLoop.Frame();
			Assert.True(worlds.world2LockedParent.activeSelf);
			// Pressing locked world 2 keeps the current level at W1_0100 and does not load the
			// overmap.
			worlds.ButtonPressedForWorldAtIndex(1);
			EngineLoop.Frame();
			Assert.Equal(LevelID.W1_0100, data.currentLevelID);
			Assert.NotEqual(SceneName.Story230_overmap.ToString(), ActiveScene);

			MenuModifiersManager menu = Modifiers();
			EngineLoop.Frame();
			// Nine hearts are chosen, then reset is asked for, which only shows the confirmation
			// canvas.
			menu.ButtonPressedHeartValue(9);
			menu.ButtonPressedResetToDefaults();
			Assert.True(menu.confirmDefaultsCanvas.activeSelf);
			// Cancelling hides the canvas and keeps nine hearts, so cover image 8 stays visible.
			menu.ButtonPressedConfirmationCancel();
			EngineLoop.Frame();
			Assert.False(menu.confirmDefaultsCanvas.activeSelf);
			Assert.True(menu.heartCoverImages[8].gameObject.activeSelf);

			menu.ButtonPressedResetToDefaults();
			// Confirming goes back to the type's defaults: cover image 5 hides and the modified
			// label goes away.
			menu.ButtonPressedConfirmationConfirm();
			EngineLoop.Frame();
			Assert.False(menu.heartCoverImages[5].gameObject.activeSelf);
			Assert.False(menu.typeModifiedLabel.activeSelf);
			Assert.False(menu.confirmDefaultsCanvas.activeSelf);
			Assert.Empty(EngineLoop.Errors);
		}

		// A player takes the map to scroll it with the right stick, and opens the overmap's pause menu.
		[Fact]
		public void OvermapScrollsByStickAndOpensPauseMenu()
		{
			LoadSlot(0);
			MenuOvermapManager overmap = Overmap((LevelID.W1_0100, 0f));
			// The pause menu is built inactive, with seven color labels, one object per controller
			// layout, and four keyboard clusters under the multiplayer keyboard parent.
			MenuOvermapPauseManager pause = Scene<MenuOvermapPauseManager>(p =>
			{
				p.colorLabels = Gos(7);
				p.joystickSingleJoyCon = Go("JoyCon"); p.joystickDualSingleplayer = Go("Dual1"); p.joystickDualMultiplayer = Go("DualN");
				p.joystickProOrPCSingleplayer = Go("Pro1"); p.joystickProOrPCMultiplayer = Go("ProN");
				p.keyboardSingleplayer = Go("Keys1"); p.keyboardMultiplayer = Go("KeysN");
				for (int i = 0; i < 4; i++)
				{
					var keys = Ui<MenuPauseInstructionKeyboardMultiplayer>("Keys" + i, p.keyboardMultiplayer.transform);
					keys.gameObject.AddComponent<Image>();
					(keys.playerKeyboardSlotSprites, keys.colorBubbles, keys.leftKey, keys.rightKey) = (Sprites(4), Gos(6), Ui<Text>(), Ui<Text>());
				}
			}, Go("Pause", false));
			// Put under the overmap's menu children, the pause menu follows the overmap's menu UI
			// when it opens.
			pause.transform.SetParent(overmap.menuUIChildren.transform);
			EngineLoop.Frames(120);
			// Player 1, not player 0, drives this test; opening the pause menu records it as the
			// menu's Rewired player.
			Rewired.Player player = Rewired.ReInput.players.GetPlayer(1);
			float x = MapCamera.Instance.transform.position.x;

			// The same button toggles map scrolling on and off. With axis 4 held at 1 for 30
			// frames, the camera moves more than one unit right.
			player.PressButton(19);
			EngineLoop.Frame();
			Assert.Equal(MenuOvermapManager.State.MapScrolling, overmap.currentState);
			player.SetAxis(4, 1f);
			EngineLoop.Frames(30);
			Assert.True(MapCamera.Instance.transform.position.x > x + 1f);
			player.SetAxis(4, 0f);
			player.PressButton(19);
			EngineLoop.Frame();
			Assert.Equal(MenuOvermapManager.State.Normal, overmap.currentState);

			// Opening the pause menu puts the overmap in Paused and, for a lone keyboard player,
			// shows the singleplayer keyboard layout.
			player.PressButton(6);
			EngineLoop.Frame();
			Assert.Equal(MenuOvermapManager.State.Paused, overmap.currentState);
			Assert.True(pause.gameObject.activeInHierarchy);
			Assert.True(pause.keyboardSingleplayer.activeSelf);
			Assert.Equal(1, JoggernautsJoystickManager.MenuRewiredPlayerId);

			// a keyboard team: each keyboard member's keys shown, also on an opening after fewer members hid some
			PersistentPlayablePrefabs.Instance.allPlayablePrefabs = new JoggernautsPlayableCharacter[0];
			var clusters = pause.keyboardMultiplayer.GetComponentsInChildren<MenuPauseInstructionKeyboardMultiplayer>(true);
			// Keyboard members are added for Rewired players 1 to 3, and the pause menu is
			// disabled and re-enabled after each one so it rebuilds its instructions.
			for (int rwPlayerId = 1; rwPlayerId <= 3; rwPlayerId++)
			{
				Team.AddMemberForJoystick(rwPlayerId, JoystickType.Keyboard, "Player" + (rwPlayerId + 1));
				Team.FinalizeJoystickMemberAssignments();
				pause.gameObject.SetActive(false);
				pause.gameObject.SetActive(true);
			}
			// Three members show the first three keyboard clusters and hide the fourth; the third
			// cluster's left key reads "E".
			Assert.Equal(new[] { true, true, true, false }, clusters.Select(c => c.gameObject.activeSelf));
			Assert.Equal("E", clusters[2].leftKey.text);
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
