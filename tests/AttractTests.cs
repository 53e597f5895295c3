using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace DalviBex.Joggernauts.Tests
{
	/// The attract demo. Recording 0 (built into AttractModeManager) is level W3_0302 for two
	/// players; its first entry is member 0 pressing jump at t 21844 (2.1844 s after playback starts).
	public class AttractTests : EngineTest
	{
		static LevelFixture EnterDemo(int offset = 0)
		{
			var level = new LevelFixture(players: 2, level: LevelID.W3_0302, load: false);
			// With load: false the game runs its own load through the loading scene, which needs
			// its JoggernautsLoadingScreen built; EngineTest.Dispose unsubscribes this.
			SceneManager.sceneLoaded += BuildLoadingScreen;
			// The private static index survives between tests, and Enter moves it on (the second
			// test sees W2_0271 next), so it is reset to 0 for each demo.
			typeof(AttractModeManager).GetField("_sessionIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
			// Set before Enter; the end-of-data test passes -1000000 and expects the demo to stop
			// within two frames of attracting.
			AttractModeManager.Instance.timeOffset = offset;
			AttractModeManager.Instance.Enter();
			Assert.Equal(GameMode.Attract, level.Save.currentMode);
			return level;
		}

		[Fact]
		public void RecordedJumpDrivesTheReplayPlayerAndCancelExitsToTitleWithTheModeBack()
		{
			using LevelFixture level = EnterDemo();
			Assert.True(EngineLoop.RunUntil(() => AttractModeManager.IsAttracting, 300));
			// Recording times count from when attracting starts, so the jump is due 2.1844 s after
			// this frame; the check after the jump accepts it up to one frame late.
			float due = Time.time + 2.1844f;
			JoggernautsPlayableCharacter runner = level.Manager.Players.Cast<JoggernautsPlayableCharacter>().Single(p => p.PlayerInput.Rewired.id == 0);
			Rewired.Player replay = runner.PlayerInput.Replay;
			// While replaying, the runner's own input is off and only Replay drives it.
			Assert.False(runner.PlayerInput.AcceptInput);

			Assert.True(EngineLoop.RunUntil(() => replay.GetButton(RwAction.ReplayJump), 200));
			Assert.InRange(Time.time, due, due + Time.deltaTime);
			Assert.True(runner.PlayerInput.GetJumpDown());
			Assert.Equal(MoreMountains.CorgiEngine.CharacterStates.MovementStates.Jumping, runner.MovementState.CurrentState);

			// Cancel from member 1, who is not the replayed runner, still ends the demo within one
			// frame and restores story mode.
			level.Input(1).PressButton(RwAction.UICancel);
			EngineLoop.Frame();
			Assert.False(AttractModeManager.IsAttracting);
			Assert.Equal(GameMode.Story, level.Save.currentMode);
			Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == nameof(SceneName.Menu015_title), 5));
			// The test supplies the title's event system and title manager; after one frame with
			// them, the attract manager is gone.
			NewEventSystem();
			new GameObject("Title").AddComponent<MenuTitleScreenManager>();
			EngineLoop.Frame();
			Assert.False(AttractModeManager.HasInstance);
			Assert.Null(Object.FindObjectOfType<AttractModeManager>());
			Assert.Empty(EngineLoop.Errors);
		}

		// Exit input while the level still loads is ignored; the end of the data exits; the next Enter takes the next recording.
		[Fact]
		public void EndOfDataExitsAndTheNextDemoTakesTheNextRecording()
		{
			using LevelFixture level = EnterDemo(offset: -1000000);
			// Cancel pressed three frames in, while the level still loads, does not stop
			// attracting from starting afterwards.
			EngineLoop.Frames(3);
			level.Input(0).PressButton(RwAction.UICancel);
			Assert.True(EngineLoop.RunUntil(() => AttractModeManager.IsAttracting, 300));
			EngineLoop.Frames(2);
			Assert.False(AttractModeManager.IsAttracting);
			Assert.Equal(GameMode.Story, level.Save.currentMode);

			AttractModeManager.Instance.Enter();
			Assert.Equal(LevelID.W2_0271, level.Save.currentLevelID);
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
