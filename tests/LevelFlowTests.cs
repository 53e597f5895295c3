/*
 * Drives whole levels through an engine loop to check what happens around play: finishing a level,
 * pausing, a pad unplugged mid-level, and a locked character joining the team. Each test builds a
 * LevelFixture and reaches an event by calling Hit with a trigger and a player or by pressing
 * buttons on a Rewired player. It then steps frames with EngineLoop and checks the level manager,
 * HUD, active scene, save file, sound one-shots and Steam achievement calls. Tests that restart
 * the level call Load again and expect Builds to reach 2. Every test ends by asserting that
 * EngineLoop logged no errors.
 */
using System.Linq;
using MoreMountains.CorgiEngine;
using Rewired;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static DalviBex.Joggernauts.Tests.LevelFixture;
using Object = UnityEngine.Object;

namespace DalviBex.Joggernauts.Tests
{
	/// <summary>Level completion, pause, the in-level team config, a locked character tagged in.</summary>
	public class LevelFlowTests : EngineTest
	{
		/// <summary>
		/// The event system is kept across scene loads, so UI input still works after the reloads
		/// and the switches to post-level, overmap or world-select scenes that several tests
		/// trigger.
		/// </summary>
		public LevelFlowTests() => Object.DontDestroyOnLoad(NewEventSystem());

		/// The save file once the save coroutine (at least 1.9 s of its indicator) has written it.
		static JoggernautsSaveSlotData SavedSlot()
		{
			// Reading before these frames pass would return the slot as it was before completion.
			EngineLoop.Frames(240);
			// Reading back from the file system, not the in-memory save, proves the values were
			// written.
			return JoggernautsSaveData.LoadFromFs().slots[0];
		}

		/// The level's JoggernautsLevelCompleted trigger sits under the level manager.
		static JoggernautsLevelCompleted Finish(LevelFixture level) =>
			Make<JoggernautsLevelCompleted>(new Vector3(390, 1), 0, (go, _) => go.transform.SetParent(level.Manager.transform));

		// Trophies collected, the level end shown (HUD faded out), the level completed: save, achievements,
		// post-level scenes queued and shown.
		[Fact]
		public void TrophiesLevelEndAndCompletionWriteTheSaveAndQueueThePostLevelScenes()
		{
			// Steam is started so achievement calls are recorded in SteamUserStats for the checks
			// at the end.
			StartSteam();
			using var level = new LevelFixture(players: 2, level: LevelID.W1_0173);
			Trophy[] trophies = null;
			// The lambda fills trophies only when Load runs it, before the level's objects wake,
			// so the array is null until the next line.
			level.BeforeAwake = l => trophies = new[] { Trophy<Trophy>(20), Trophy<Trophy>(30) };
			level.Load();
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red);

			// Red takes trophy A and blue takes trophy B, so the session sets both gold flags and
			// the first two HUD slots switch to the full sprite.
			Hit(trophies[0], red);
			Hit(trophies[1], level.Player(CharacterColor.Blue));
			Assert.True(level.Session.goldTrophyA && level.Session.goldTrophyB);
			Assert.All(level.Gui.trophiesHUD.trophySlots.Take(2), s => Assert.Equal("trophy-full", s.sprite.name));

			// The title gets a placeholder so the check below can see it replaced by the level's
			// number: W1_0173 renders as "Level 1-7".
			level.Gui.GUILevelEnding.levelTitle.text = "Level {{lev_num}}";
			// Reaching the level end with both gold trophies held picks the both-gold ending and
			// plays bothGoldEndingEvent as a one-shot.
			Hit(Make<ShowLevelEnd>(new Vector3(380, 1), 0, (_, e) => e.bothGoldEndingEvent = "event:/Ending/BothGold"), red);
			// 60 frames let the HUD fade to alpha 0 and the ending panel fade in to alpha 1.
			EngineLoop.Frames(60);
			GUILevelEnding ending = level.Gui.GUILevelEnding;
			Assert.True(level.Manager.InEnd);
			Assert.Equal(0f, level.Gui.hudGroup.alpha);
			Assert.True(ending.levelEndingGroup.gameObject.activeSelf);
			Assert.Equal(1f, ending.levelEndingGroup.alpha);
			Assert.True(ending.statusBothGoldEnd.activeSelf && !ending.statusNormalEnd.activeSelf);
			Assert.Equal("goldB", ending.goldTrophies.transform.Find("GoldB-Empty").GetComponent<Image>().sprite.name);
			Assert.Contains("event:/Ending/BothGold", FMODUnity.RuntimeManager.OneShots);
			Assert.Equal("Level 1-7", ending.levelTitle.text);

			// Completing freezes the finishing runner and, with world 2 not yet unlocked, queues
			// the world 1 ship-part unlock in the post-level manager.
			Hit(Finish(level), red);
			Assert.Equal(CharacterStates.CharacterConditions.Frozen, Condition(red));
			MenuPostlevelSceneManager postlevel = MenuPostlevelSceneManager.Instance;
			Assert.True(postlevel.needsToShowShipPartUnlock);
			Assert.Equal(WorldID.World1, postlevel.finishedWorld);
			// RunUntil's result is asserted, so not reaching the post-level scene within 300
			// frames fails the test.
			Assert.True(EngineLoop.RunUntil(() => ActiveScene == SceneName.Story240_postlevel.ToString(), 300));
			JoggernautsSaveSlotData slot = SavedSlot();
			JoggernautsLevelSaveData saved = slot.storyProgress.GetSaveDataForLevel(LevelID.W1_0173);
			// Finishing W1_0173 with both trophies stores the completion and unlocks world 2 and
			// level W2_0201.
			Assert.True(saved.didCompleteLevel && saved.didCompleteWithGoldTrophy1 && saved.didCompleteWithGoldTrophy2);
			Assert.True(slot.storyProgress.hasUnlockedWorld2);
			Assert.True(slot.storyProgress.GetSaveDataForLevel(LevelID.W2_0201).didUnlockLevel);
			// The order is checked: the two-player achievement is set before the ship-part one,
			// and only ach_ship_flooper is checked as stored.
			Assert.Equal(new[] { "ach_two_player", "ach_ship_flooper" }, SteamUserStats.SetAchievementCalls);
			Assert.Contains("ach_ship_flooper", SteamUserStats.StoredAchievements);
			Assert.Empty(EngineLoop.Errors);
		}

		// The next scene by where the level lies (world already unlocked: no post-level), a second completion
		// ignored, the bonus area counted.
		[Theory]
		[InlineData(LevelID.W1_0101, SceneName.Story230_overmap)]
		[InlineData(LevelID.W1_0173, SceneName.Story220_worldSelect)]
		public void CompletionGoesToTheOvermapOrWorldSelectAndCountsTheBonus(LevelID id, SceneName next)
		{
			using var level = new LevelFixture(players: 2, level: id).Load();
			// With world 2 marked unlocked after load, finishing has no ship-part unlock to show
			// and goes straight to the next menu scene.
			level.Save.SaveSlotData.storyProgress.hasUnlockedWorld2 = true;
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red);
			// Entering the bonus area puts the manager in bonus mode with one life and hides the
			// orbs HUD.
			Hit(Make<ShowBonusHUD>(new Vector3(300, 1)), red);
			Assert.True(level.Manager.InBonus);
			Assert.Equal(1, level.Manager.Lives);
			Assert.False(level.Gui.orbsHUD.gameObject.activeSelf);

			JoggernautsLevelCompleted finish = Finish(level);
			// Blue hitting the same trigger must not start a second completion: afterwards only
			// one scene is loaded and no post-level manager exists.
			Hit(finish, red);
			Hit(finish, level.Player(CharacterColor.Blue));
			// As the InlineData pairs give, W1_0101 leads to the overmap and W1_0173 to world
			// select.
			Assert.True(EngineLoop.RunUntil(() => ActiveScene == next.ToString(), 300));
			Assert.True(SavedSlot().storyProgress.GetSaveDataForLevel(id).didCompleteBonusLevel);
			Assert.Equal(1, SceneManager.sceneCount);
			Assert.Null(Object.FindObjectOfType<MenuPostlevelSceneManager>());
			Assert.Empty(EngineLoop.Errors);
		}

		/// The level with its pause menu (MenuPause, its screen hidden).
		static LevelFixture PausableLevel(int players = 2, LevelID id = LevelID.W1_0101)
		{
			var level = new LevelFixture(players, id);
			// The pause menu object is made in BeforeAwake so it is in place when the level wakes.
			// Its screen starts hidden so the tests can see pausing show it.
			level.BeforeAwake = l => Scene<MenuPause>(p =>
			{
				p.pauseScreen = Obj("PauseScreen", p.transform);
				p.pauseScreen.SetActive(false);
			});
			return level.Load();
		}

		// A player's pause input stops time and shows the pause menu; only that player's press resumes;
		// a non-user pause (coach) keeps time stopped through pause presses.
		[Fact]
		public void PauseInputStopsTimeAndShowsThePauseMenuAndACoachPauseHoldsTime()
		{
			using var level = PausableLevel();
			GameObject screen = MenuPause.Instance.pauseScreen;
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red);

			// Player 1 pauses: time stops, the screen shows, and red is put in the Paused
			// condition.
			level.Input(1).PressButton("Pause");
			EngineLoop.Frame();
			Assert.Equal(0f, Time.timeScale);
			Assert.True(screen.activeSelf);
			Assert.Equal(CharacterStates.CharacterConditions.Paused, Condition(red));
			float x = red.transform.position.x;
			// Player 0's Pause press doesn't resume a pause started by player 1: five frames later
			// red hasn't moved from x and the screen is still up.
			level.Input(0).PressButton("Pause");
			EngineLoop.Frames(5);
			Assert.Equal(x, red.transform.position.x);
			Assert.True(screen.activeSelf);

			// Only the pausing player's UICancel resumes, restoring timeScale 1 and red's Normal
			// condition.
			level.Input(1).PressButton("UICancel");
			EngineLoop.Frame();
			Assert.Equal(1f, Time.timeScale);
			Assert.False(screen.activeSelf);
			Assert.Equal(CharacterStates.CharacterConditions.Normal, Condition(red));

			// A coach pause stops time without showing the pause screen, and a player's Pause
			// press during it neither shows the screen nor resumes.
			level.GameManager.SetNonUserPause(PauseType.Coach, true);
			level.Input(0).PressButton("Pause");
			EngineLoop.Frames(3);
			Assert.Equal(0f, Time.timeScale);
			Assert.False(screen.activeSelf);
			// Clearing the coach pause restores time at once, and red then runs on past x.
			level.GameManager.SetNonUserPause(PauseType.Coach, false);
			Assert.Equal(1f, Time.timeScale);
			EngineLoop.Frames(5);
			Assert.True(red.transform.position.x > x);
			Assert.Empty(EngineLoop.Errors);
		}

		// The system pause toggles too; options opened from pause close back to it; a modifiers change
		// made from pause asks to restart, and the confirmed restart reloads the level with the pause menu gone.
		[Fact]
		public void SystemPauseAndOverlaysOpenedFromPause()
		{
			using var level = PausableLevel();
			MenuPause pause = MenuPause.Instance;
			// Rewired's system player, not a team player, presses Pause here, and it still pauses
			// and shows the screen.
			Player system = ReInput.players.GetSystemPlayer();
			system.PressButton("Pause");
			EngineLoop.Frame();
			Assert.Equal(0f, Time.timeScale);
			Assert.True(pause.pauseScreen.activeSelf);

			// Options is checked as a loaded scene by name. Closing it unloads the scene within
			// two frames and brings the pause screen back.
			pause.ButtonPressedOptions();
			EngineLoop.Frame();
			Assert.True(SceneManager.GetSceneByName(SceneName.Menu040_options.ToString()).isLoaded);
			pause.OptionsScreenWantsClose();
			EngineLoop.Frames(2);
			Assert.False(SceneManager.GetSceneByName(SceneName.Menu040_options.ToString()).isLoaded);
			Assert.True(pause.pauseScreen.activeSelf);

			pause.ButtonPressedModifiers();
			MenuModifiersManager m = MenuFixture.Overlay(SceneName.Shared130_modifiers, MenuFixture.Modifiers);
			EngineLoop.Frame();

			// Changing hearts to 2 mid-level needs a restart, so close-and-save shows the restart
			// confirmation instead of closing.
			m.ButtonPressedHeartValue(2);
			m.ButtonPressedCloseAndSave();
			Assert.True(m.confirmRestart.activeSelf);
			m.ButtonPressedRestartConfirm();
			// Builds reaching 2 proves a fresh build, with 2 lives taken from the new heart count
			// that also reached the save file.
			level.Load(maxFrames: 400);
			Assert.Equal(2, level.Builds);
			Assert.Equal(2, level.Manager.Lives);
			Assert.Equal(2, SavedSlot().modifiers.GetCurrentValues().numberOfHearts);
			// The reload must leave the game unpaused even though the restart began from the pause
			// menu.
			Assert.False(level.GameManager.Paused);
			Assert.True(Time.timeScale > 0f);
			Assert.Empty(EngineLoop.Errors);
		}

		// A locked character met in the level is tagged in: the player becomes it, and the level's end saves the unlock.
		[Fact]
		public void LockedCharacterTaggedInReplacesThePlayerAndIsUnlockedAtLevelEnd()
		{
			StartSteam();
			using var level = new LevelFixture(players: 2, level: LevelID.W1_0171);
			level.Load();
			// The holder stays inactive while the fish is set up, so the fish and its
			// LockedCharacter don't run Awake or OnEnable until holder.SetActive(true). By then
			// all their fields are assigned.
			var holder = Obj("Locked");
			holder.SetActive(false);
			var fish = Object.Instantiate(level.Prefab(CharacterID.C_Fish), new Vector3(15, 1, 0), Quaternion.identity, holder.transform);
			// The fish is an AI character with the white colour, apart from the red and blue
			// runners.
			fish.CharacterType = Character.CharacterTypes.AI;
			fish.pnum = (uint)CharacterColor.White;
			var locked = fish.gameObject.AddComponent<LockedCharacter>();
			locked.lockedCharacterPrefab = level.Prefab(CharacterID.C_Fish);
			locked.unlockEvent = "event:/Unlock";
			holder.SetActive(true);
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red);
			Assert.Equal("character-empty", level.Gui.trophiesHUD.characterSlot.sprite.name);

			// Red touching the locked fish swaps red's slot to a fish: level.Player(Red) and
			// Players[0] now return the new runner, the HUD slot fills and the unlock sound plays.
			Hit(locked, red);
			JoggernautsPlayableCharacter fishRed = level.Player(CharacterColor.Red);
			Assert.Equal(CharacterID.C_Fish, fishRed.joggernautsCharacterID);
			Assert.Same(fishRed, level.Manager.Players[0]);
			Assert.Equal("character-full", level.Gui.trophiesHUD.characterSlot.sprite.name);
			Assert.Contains("event:/Unlock", FMODUnity.RuntimeManager.OneShots);
			// Up to 300 frames are allowed for the new runner to become active and Normal, and by
			// then the old red object is inactive.
			Assert.True(EngineLoop.RunUntil(() => fishRed.gameObject.activeSelf && Condition(fishRed) == CharacterStates.CharacterConditions.Normal, 300));
			Assert.False(red.gameObject.activeSelf);
			// Unity's overloaded == reports a destroyed component as null while the C# reference
			// still exists, so Assert.Null wouldn't see the LockedCharacter as destroyed.
			Assert.True(locked == null);
			// Two runners alive shows that the fish replaced red rather than adding a third.
			Assert.Equal(2, level.Manager.CurrentSpawnedAndAliveCount);
			level.Input(0).PressButton("Jump");
			EngineLoop.Frame();
			Assert.Equal(CharacterStates.MovementStates.Jumping, fishRed.MovementState.CurrentState);

			// Finishing with the fish writes C_Fish into team member 0 and queues the character
			// unlock, tagged red because the fish joined in the red slot.
			Hit(Finish(level), fishRed);
			Assert.Equal(CharacterID.C_Fish, level.Team.MemberAtIndex(0).character);
			MenuPostlevelSceneManager postlevel = MenuPostlevelSceneManager.Instance;
			Assert.True(postlevel.needsToShowCharacterUnlock);
			Assert.Equal(CharacterID.C_Fish, postlevel.unlockedCharacter);
			Assert.Equal(CharacterColor.Red, postlevel.unlockedCharacterColor);
			Assert.True(EngineLoop.RunUntil(() => ActiveScene == SceneName.Story240_postlevel.ToString(), 300));
			Assert.True(SavedSlot().characters.hasUnlocked_Fish);
			Assert.Contains("ach_fish", SteamUserStats.StoredAchievements);
			Assert.Empty(EngineLoop.Errors);
		}

		/// The persistent overlay canvas with the in-level team config (inactive), as the game holds it.
		static MenuTeamConfigInLevel TeamConfigOverlay()
		{
			// Pointing the canvas's inLevelTeamConfig at this instance lets code reaching the
			// config through the canvas find it. It starts inactive, and the tests expect a lost
			// pad or Show to open it.
			var canvas = Obj("PersistentOverlayCanvas", null, typeof(PersistentOverlayCanvasManager)).GetComponent<PersistentOverlayCanvasManager>();
			GameObject go = Obj("InLevelTeamConfig", canvas.transform);
			go.SetActive(false);
			var m = canvas.inLevelTeamConfig = go.AddComponent<MenuTeamConfigInLevel>();
			// Each panel or label is an empty child, so the tests can read its activeSelf.
			GameObject O(string n) => Obj(n, go.transform);
			m.singlePlayerWarningPanel = O("SinglePlayerWarning");
			m.confirmRestartPanel = O("ConfirmRestart");
			m.confirmRestartLabelLevel = O("RestartLevel");
			m.confirmRestartLabelCheckpoint = O("RestartCheckpoint");
			m.confirmRestartCancelButton = O("RestartCancel");
			m.confirmQuitPanel = O("ConfirmQuit");
			m.confirmQuitCancelButton = O("QuitCancel");
			m.waitingPanel = O("Waiting");
			m.changeTeamTitle = O("ChangeTeam");
			m.disconnectTitle = O("Disconnect");
			m.resumeLevelActionLabel = O("Resume");
			m.restartLevelActionLabel = O("Restart");
			m.okActionLabel = O("Ok");
			m.indicatorSprites = Enumerable.Range(0, 13).Select(i => new Sprite { name = "dots" + i }).ToArray();
			m.controllerJoinSFX = "event:/UI/Join";
			m.controllerDropSFX = "event:/UI/Drop";
			// There are no eight-up buttons. The four four-up buttons are the ones whose IsFilled
			// the tests read.
			m.controllerButtonsEightUp = new MenuControllerButtonInLevel[0];
			m.controllerButtonsFourUp = Enumerable.Range(0, 4).Select(i => MenuFixture.ControllerButton<MenuControllerButtonInLevel>(go.transform)).ToArray();
			return m;
		}

		/// <summary>
		/// Rewired action ids that the team config tests pass to PressButton by number.
		/// </summary>
		const int RwStart = 6, RwContinue = 7;

		/// A level of 3 pads whose third pad is then unplugged.
		static LevelFixture LostPadLevel(out MenuTeamConfigInLevel config)
		{
			config = TeamConfigOverlay();
			var level = new LevelFixture(players: 3);
			// Members get screen orders 0, 1 and 2 to match their indices, so member 2 is the one
			// whose pad is unplugged and later rejoins.
			for (int i = 0; i < 3; i++) { level.Team.MemberAtIndex(i).teamSetupScreenOrder = i; } // as the controllers menu placed them
			JoggernautsJoystickManager.Instance.EndJoystickEnrollmentPeriod(); // as the controllers menu does when left
			level.Load();
			// The third player's joystick is disconnected after the level is running, and one
			// frame lets the loss open the team config.
			ReInput.controllers.DisconnectJoystick(level.Input(2).controllers.Joysticks[0]);
			EngineLoop.Frame();
			return level;
		}

		// A pad lost in a level shows the team config (time stopped, its member dropped); the pad back, its
		// player joins with Start, Continue resumes the level with the team as it was.
		[Fact]
		public void ControllerLostInALevelShowsTheTeamConfigAndRejoiningContinues()
		{
			using var level = LostPadLevel(out MenuTeamConfigInLevel config);
			// Losing the pad opens the config with the disconnect title and stops time. Member 2
			// is dropped, leaving 2 active, so the restart label shows and only the first two of
			// four buttons are filled.
			Assert.True(config.gameObject.activeSelf);
			Assert.True(config.disconnectTitle.activeSelf);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(2, level.Team.ActiveMembersCount());
			Assert.True(config.restartLevelActionLabel.activeSelf);
			Assert.Equal(new[] { true, true, false, false }, config.controllerButtonsFourUp.Select(b => b.IsFilled));

			// The pad comes back with id 2. RwStart on Rewired player 2 rejoins member 2, filling
			// button 2, switching the label to resume and playing the join sound.
			ReInput.controllers.ConnectJoystick("Xbox Controller", 2);
			ReInput.players.GetPlayer(2).PressButton(RwStart);
			EngineLoop.Frame();
			Assert.Equal(3, level.Team.ActiveMembersCount());
			Assert.True(config.controllerButtonsFourUp[2].IsFilled);
			Assert.True(config.resumeLevelActionLabel.activeSelf);
			Assert.Contains("event:/UI/Join", FMODUnity.RuntimeManager.OneShots);

			// Continue with the full team hides the config, restores time and has all three alive.
			// Green takes member 2's input name as PlayerID, so player 2's Jump makes green jump.
			level.Input(2).PressButton(RwContinue);
			EngineLoop.Frames(3);
			Assert.False(config.gameObject.activeSelf);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(3, level.Manager.CurrentSpawnedAndAliveCount);
			JoggernautsPlayableCharacter green = level.Player(CharacterColor.Green);
			Assert.Equal(level.Team.MemberAtIndex(2).rewiredPlayerInputName, green.PlayerID);
			level.Input(2).PressButton("Jump");
			EngineLoop.Frame();
			Assert.Equal(CharacterStates.MovementStates.Jumping, green.MovementState.CurrentState);
			Assert.Empty(EngineLoop.Errors);
		}

		// Fewer pads than the level started with asks to restart (cancel, then confirm reloads it with the
		// smaller team); quit asks too and confirmed leaves for the overmap.
		[Fact]
		public void TeamConfigRestartAndQuitAreConfirmed()
		{
			using var level = LostPadLevel(out MenuTeamConfigInLevel config);

			// With the third pad still missing, Continue on pad 0 asks to restart the level rather
			// than resuming.
			level.Input(0).PressButton(RwContinue);
			EngineLoop.Frame();
			Assert.True(config.confirmRestartPanel.activeSelf);
			Assert.True(config.confirmRestartLabelLevel.activeSelf);
			// After cancel, a second Continue must show the restart prompt again.
			config.ButtonPressedRestartCancel();
			EngineLoop.Frame();
			level.Input(0).PressButton(RwContinue);
			EngineLoop.Frame();
			Assert.True(config.confirmRestartPanel.activeSelf);
			// Confirming shows the waiting panel, then the reload leaves only the two remaining
			// players and closes the config.
			config.ButtonPressedRestartConfirm();
			Assert.True(config.waitingPanel.activeSelf);
			level.Load(maxFrames: 400);
			Assert.Equal(2, level.Builds);
			Assert.False(config.gameObject.activeSelf);
			Assert.Equal(2, level.Manager.Players.Count);
			Assert.Equal(1f, Time.timeScale);

			// Show opens the config on demand, titled for a team change rather than a disconnect.
			MenuTeamConfigInLevel.Show();
			Assert.True(config.changeTeamTitle.activeSelf);
			level.Input(0).SetButton(20, true); // Pause held on PC: asks to quit
			EngineLoop.Frame();
			level.Input(0).SetButton(20, false);
			Assert.True(config.confirmQuitPanel.activeSelf);
			// Confirming quit closes the config and leaves for the overmap with the game no longer
			// paused.
			config.ButtonPressedQuitConfirm();
			Assert.False(config.gameObject.activeSelf);
			Assert.True(EngineLoop.RunUntil(() => ActiveScene == SceneName.Story230_overmap.ToString(), 300));
			Assert.False(level.GameManager.Paused);
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
