/*
 * Drives the menu scenes through player input and button handlers: title, save select, mode
 * select, controllers, character select and controller mode. Each test opens a scene, builds its
 * manager with the MenuFixture builders, and runs a frame so the manager starts. It then presses
 * buttons through Rewired players or calls handlers directly, and checks with Reaches that the
 * next scene loads within a few frames. State that crosses scenes lives in MenuPersistentData
 * (Data), in team 0 of the game manager (Team) and in the save file. Every test ends by asserting
 * that the engine logged no errors.
 */
using System.Linq;
using MoreMountains.Tools;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace DalviBex.Joggernauts.Tests
{
	/// Title, save slots, mode select, controllers, character select, controller mode.
	public class MenuFlowTests : MenuFixture
	{
		[Fact]
		public void TitleStartOpensSaveSelect()
		{
			// The frame after building lets the manager start; the mode stays None until Start is
			// pressed.
			Open(SceneName.Menu015_title);
			Scene<MenuTitleScreenManager>();
			EngineLoop.Frame();
			Assert.Equal(GameMode.None, Data.currentMode);

			Press(0, RwAction.Start);
			Assert.True(Reaches(SceneName.Menu020_saveSelect, 3));
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void IdleTitleShowsTheIntroOrTheAttractDemoByChance()
		{
			// Seed 2 is expected to pick the intro and seed 1 the loading scene of the attract
			// demo; both passes use the same title setup.
			foreach ((int seed, string scene) in new[] { (2, "Story210_intro"), (1, JoggernautsSceneManager.LoadingSceneName) })
			{
				Open(SceneName.Menu015_title);
				Scene<MenuTitleScreenManager>();
				Scene<MenuAutoLoadTimer>(t => { t.autoLoadAfterSeconds = 0.5f; t.currentScene = SceneName.Menu015_title; });
				// Seeding just before the frames makes the random pick reproducible.
				Random.InitState(seed);
				// 25 frames are not enough for the title to be left, but the next 10 must be.
				EngineLoop.Frames(25);
				Assert.Equal(nameof(SceneName.Menu015_title), ActiveScene);
				EngineLoop.RunUntil(() => ActiveScene != nameof(SceneName.Menu015_title), 10);
				Assert.Equal(scene, ActiveScene);
			}
			// These checks see the state left by the last pass, which is the attract demo: its
			// manager exists, the mode is Attract and a level is queued to load.
			Assert.True(AttractModeManager.HasInstance);
			Assert.Equal(GameMode.Attract, Data.currentMode);
			Assert.True(JoggernautsSceneManager.SceneToLoadIsLevel);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void SaveSlotsShowTheirTilesDeleteOneAndChooseAnother()
		{
			// Slot 0 is at 12%, slot 2 is at 40% with world 2 unlocked, 7 gold and 3 secret
			// trophies, and slots 1 and 3 are empty.
			WriteSave(d =>
			{
				d.slots[0].hasCreatedSave = true;
				d.slots[0].totalCompletePercent = 12;
				d.slots[2].hasCreatedSave = true;
				d.slots[2].totalCompletePercent = 40;
				d.slots[2].storyProgress.hasUnlockedWorld2 = true;
				d.slots[2].storyProgress.totalGoldTrophyCount = 7;
				d.slots[2].storyProgress.hasUnlockedSecretTrophies = true;
				d.slots[2].storyProgress.totalSecretTrophyCount = 3;
			});
			Open(SceneName.Menu020_saveSelect);
			MenuSaveSlotManager menu = SaveSlotMenu();
			EngineLoop.Frame();
			MenuSaveSlotButtonBehavior[] tiles = menu.saveButtons;
			Assert.Equal("12%", tiles[0].percentLabel.text);
			Assert.False(tiles[0].platinumTrophyObj.activeSelf);
			Assert.True(tiles[1].noSaveParent.activeSelf);
			Assert.Equal(("40%", "7", "3"), (tiles[2].percentLabel.text, tiles[2].goldTrophyCountLabel.text, tiles[2].platinumTrophyCountLabel.text));
			// A slot with world 2 unlocked is expected to show the second world thumbnail.
			Assert.Same(menu.worldThumbs[1], tiles[2].levelThumb.sprite);

			// Delete the selected slot 2 with the action button, then confirm.
			EventSystem.current.SetSelectedGameObject(tiles[2].gameObject);
			// The action button on the selected tile opens the delete confirmation instead of
			// choosing the slot.
			Press(0, RwAction.UIAction2);
			Assert.True(menu.confirmSaveSlotDeleteCanvas.activeSelf);
			menu.ButtonPressedSaveSlotDeleteConfirm();
			// The frames give the canvas time to close and the file time to be rewritten; only
			// slot 0 is left on disk.
			EngineLoop.Frames(10);
			Assert.False(menu.confirmSaveSlotDeleteCanvas.activeSelf);
			Assert.True(tiles[2].noSaveParent.activeSelf);
			JoggernautsSaveData file = ReadSave();
			Assert.Equal(new[] { true, false, false, false }, file.slots.Select(s => s.hasCreatedSave));

			// Choosing the empty slot 1 creates and saves it, then mode select opens.
			menu.ButtonPressSaveSlot(tiles[1]);
			Assert.True(Reaches(SceneName.Menu030_modeSelect, 3));
			// Slot 1 is checked in Data and on disk only after mode select has had 150 frames to
			// run.
			EngineLoop.Frames(150);
			Assert.Equal(1, Data.CurrentSaveIndex);
			Assert.Equal(new[] { true, true, false, false }, ReadSave().slots.Select(s => s.hasCreatedSave));
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void ModeSelectSetsTheModeAndOpensControllersOrTheIntroOfANewStory()
		{
			// Slot 0 has seen the intro, so story mode goes straight to controllers, while slot 1
			// has no save and so starts with the intro.
			WriteSave(d => { d.slots[0].hasCreatedSave = true; d.slots[0].storyProgress.hasSeenIntro = true; });
			Data.SetupForSaveSlotAtIndex(0);
			// Each entry pairs a mode button handler with the mode it must set.
			var buttons = new (System.Action<MenuModeSelectManager> press, GameMode mode)[]
			{
				(m => m.ButtonPressedModeSelectStoryMode(), GameMode.Story),
				(m => m.ButtonPressedModeSelectPartyMode(), GameMode.Party),
				(m => m.ButtonPressedModeSelectTeamVersusTeamMode(), GameMode.TeamVersusTeam),
			};
			foreach ((System.Action<MenuModeSelectManager> press, GameMode mode) in buttons)
			{
				Open(SceneName.Menu030_modeSelect);
				MenuModeSelectManager menu = Scene<MenuModeSelectManager>(m => m.optionsButton = Go("Options"));
				EngineLoop.Frame();
				press(menu);
				Assert.True(Reaches(SceneName.Shared110_controllers, 3));
				Assert.Equal(mode, Data.currentMode);
				MenuControllersManager controllers = ControllersMenu();
				EngineLoop.Frame();
				// Only Story shows the story panel and only Party shows the party panel;
				// TeamVersusTeam shows neither.
				Assert.Equal((mode == GameMode.Story, mode == GameMode.Party), (controllers.modeStoryParent.activeSelf, controllers.modePartyParent.activeSelf));
			}

			Data.SetupForSaveSlotAtIndex(1);
			Open(SceneName.Menu030_modeSelect);
			Scene<MenuModeSelectManager>().ButtonPressedModeSelectStoryMode();
			Assert.True(Reaches(SceneName.Story210_intro, 3));
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void ControllersJoinAndLeaveThenTheTeamIsFinalized()
		{
			LoadSlot(0);
			// The pad sits on Rewired player 1, while player 0 keeps the keyboard.
			ReInput.controllers.ConnectJoystick("Xbox Controller", 1);
			Open(SceneName.Shared110_controllers);
			MenuControllersManager menu = ControllersMenu();
			EngineLoop.Frame();

			// Nobody has joined: OK does nothing.
			menu.ButtonPressedOk();
			// The scene stays on controllers after a few frames.
			EngineLoop.Frames(3);
			Assert.Equal(nameof(SceneName.Shared110_controllers), ActiveScene);

			// A keyboard half joins with both bumpers, the pad with Start.
			Player keys = ReInput.players.GetPlayer(0);
			// Holding the right bumper while pressing the left one joins the keyboard half on
			// player 0, whose keys show as X and C.
			keys.SetButton(RwAction.RightBumper, true);
			Press(0, RwAction.LeftBumper);
			keys.SetButton(RwAction.RightBumper, false);
			Press(1, RwAction.Start);
			Assert.Equal(new[] { JoystickType.Keyboard, JoystickType.ProOrPC }, Team.teamMembers.Where(m => m.active).Select(m => m.joystickType));
			MenuControllerButton[] buttons = menu.controllerButtonsFourUp;
			Assert.True(buttons[1].IsFilled && buttons[1].gamepadProControllerParent.activeSelf && buttons[0].keysParent.activeSelf);
			Assert.Equal(("X", "C"), (buttons[0].onLeftKey.text, buttons[0].onRightKey.text));

			// The pad leaves with the action button, which frees its tile.
			Press(1, RwAction.UIAction2);
			Assert.Equal(1, Team.ActiveMembersCount());
			Assert.False(buttons[1].IsFilled);

			// The pad rejoins, then a pad on player 4 fills the third tile.
			Press(1, RwAction.Start);
			// A pad on the fifth player, which has no keyboard keys, joins: its tile shows the pad and no keys.
			ReInput.controllers.ConnectJoystick("Xbox Controller", 4);
			Press(4, RwAction.Start);
			Assert.True(buttons[2].IsFilled && buttons[2].gamepadProControllerParent.activeSelf && !buttons[2].keysParent.activeSelf);
			// Submit finalizes three members (keyboard, pad, player 4 pad) and opens character
			// select.
			Press(1, RwAction.UISubmit);
			Assert.True(Reaches(SceneName.Shared120_characters, 3));
			Assert.True(Team.IsMultiplayer);
			Assert.Equal(3, Team.LastFinalizedCopy.ActiveMembersCount());
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void AnUnpluggedPadLeavesAndALoneJoyConIsWarnedOff()
		{
			LoadSlot(0, GameMode.Party);
			Joystick pad = ReInput.controllers.ConnectJoystick("Xbox Controller", 0);
			ReInput.controllers.ConnectJoystick("Nintendo Joy-Con (R)", 1);
			Open(SceneName.Shared110_controllers);
			MenuControllersManager menu = ControllersMenu();
			EngineLoop.Frame();
			Press(0, RwAction.Start);
			Press(1, RwAction.Start);
			Assert.Equal(2, Team.ActiveMembersCount());

			// The member is dropped without waiting for a frame, and the lone Joy-Con becomes
			// member 0.
			ReInput.controllers.DisconnectJoystick(pad);
			Assert.Equal(1, Team.ActiveMembersCount());
			Assert.Equal(JoystickType.JoyConSingle, Team.MemberAtIndex(0).joystickType);

			// In Party mode, submitting with only the single Joy-Con shows the warning and keeps
			// the scene; cancel closes it.
			Press(1, RwAction.UISubmit);
			EngineLoop.Frames(3);
			Assert.True(menu.singlePlayerWarningPanel.activeSelf);
			Assert.Equal(nameof(SceneName.Shared110_controllers), ActiveScene);
			Press(1, RwAction.UICancel);
			Assert.False(menu.singlePlayerWarningPanel.activeSelf);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void APadLostAfterJoiningSendsBackToControllersAndNoJoysticksWaitsForOne()
		{
			// The overlay is registered with PersistentOverlayCanvasManager and starts inactive,
			// so the test can see MenuNoJoysticks.Show turn it on.
			PersistentOverlayCanvasManager overlays = new GameObject("Overlays").AddComponent<PersistentOverlayCanvasManager>();
			overlays.noJoysticks = Scene<MenuNoJoysticks>();
			overlays.noJoysticks.transform.SetParent(overlays.transform);
			overlays.noJoysticks.gameObject.SetActive(false);
			LoadSlot(0);
			Joystick pad = ReInput.controllers.ConnectJoystick("Xbox Controller", 0);
			Open(SceneName.Shared110_controllers);
			ControllersMenu();
			EngineLoop.Frame();
			Press(0, RwAction.Start);
			Press(0, RwAction.UISubmit);
			Assert.True(Reaches(SceneName.Shared120_characters, 3));
			Assert.True(Team.IsSinglePlayer);

			Open(SceneName.Shared125_controllerMode);
			ControllerModeMenu();
			EngineLoop.Frame();
			// Losing the only pad on the controller-mode screen sends the flow back to controllers
			// and empties the team.
			ReInput.controllers.DisconnectJoystick(pad);
			Assert.True(Reaches(SceneName.Shared110_controllers, 3));
			Assert.Equal(0, Team.ActiveMembersCount());

			// With no pad at all the overlay shows until one is plugged in.
			MenuNoJoysticks.Show();
			EngineLoop.Frames(3);
			Assert.True(overlays.noJoysticks.gameObject.activeSelf);
			// Plugging a pad in hides the overlay on the next frame.
			ReInput.controllers.ConnectJoystick();
			EngineLoop.Frame();
			Assert.False(overlays.noJoysticks.gameObject.activeSelf);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void CharacterSelectCyclesColourKeepsLocksAndContinuesWithPrefabs()
		{
			// Fish is unlocked in slot 0, and Gas stays locked.
			WriteSave(d => { d.slots[0].hasCreatedSave = true; d.slots[0].characters.hasUnlocked_Fish = true; });
			LoadSlot(0);
			ReInput.controllers.ConnectJoystick("Xbox Controller", 0);
			ReInput.controllers.ConnectJoystick("Xbox Controller", 1);
			// The two members are joined and finalized directly, without going through the
			// controllers menu.
			Team.AddMemberForJoystick(0, JoystickType.ProOrPC, "Player1");
			Team.AddMemberForJoystick(1, JoystickType.ProOrPC, "Player2");
			Team.FinalizeJoystickMemberAssignments(false);
			Open(SceneName.Shared120_characters);
			MenuCharactersManager menu = CharactersMenu();
			new GameObject("Picker").AddComponent<CharacterPickerClickForColor>().memberIndex = 1;
			EngineLoop.Frame();
			MenuCharacterButton Button(CharacterID id) => Object.FindObjectsOfType<MenuCharacterButton>().Single(b => b.character == id);
			Assert.True(Button(CharacterID.C_Fish).unselectedParent.activeSelf);
			Assert.True(Button(CharacterID.C_Gas).lockedParent.activeSelf);

			// Clicking player 2's character cycles its colour; player 1 steps right past the taken Antlers.
			GameObject.Find("Picker").SendMessage("OnMouseDown");
			Assert.Equal(CharacterColor.Green, Team.MemberAtIndex(1).color);
			Assert.True(Button(CharacterID.C_Antlers).greenParent.activeSelf);
			Press(0, RwAction.UIHorizontal);
			Assert.Equal(CharacterID.C_Blob, Team.MemberAtIndex(0).character);

			// The prefab is taken before confirming so its identity can be compared after the
			// scene change.
			JoggernautsPlayableCharacter blob = Button(CharacterID.C_Blob).playableCharacterPrefab;
			// Both players submitting shows the ready overlay, and a further submit from player 0
			// confirms it.
			Press(0, RwAction.UISubmit);
			Press(1, RwAction.UISubmit);
			Assert.True(menu.readyConfirmOverlay.activeSelf);
			Press(0, RwAction.UISubmit);
			Assert.True(Reaches(SceneName.Story220_worldSelect, 3));
			Assert.Same(blob, Team.MemberAtIndex(0).characterPrefab);
			// Player 2 keeps Antlers, so its prefab is checked by character id.
			Assert.Equal(CharacterID.C_Antlers, Team.MemberAtIndex(1).characterPrefab.joggernautsCharacterID);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void ControllerModeSetsRightHandFrontAndOpensWorldSelect()
		{
			// rightHandIsFront starts false so the button's effect can be seen.
			Team.AddMemberForJoystick(0, JoystickType.Keyboard, "Player1");
			Team.FinalizeJoystickMemberAssignments(false);
			Team.rightHandIsFront = false;
			Open(SceneName.Shared125_controllerMode);
			MenuControllerModeManager menu = ControllerModeMenu();
			EngineLoop.Frame();
			// A keyboard member shows the keyboard panel and not the pad one.
			Assert.True(menu.keyboard.activeSelf && !menu.joystickProOrPC.activeSelf);

			// A submit event on mode A's button stands for pressing it; it sets the right hand to
			// the front and opens world select.
			ExecuteEvents.Execute(menu.buttonModeA.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
			Assert.True(Team.IsSinglePlayer && Team.rightHandIsFront);
			Assert.True(Reaches(SceneName.Story220_worldSelect, 3));
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
