/*
 * Checks core running play in a loaded level: spawn order with the heart, speed and orb settings,
 * running, jumping and ducking, and the switch that puts a runner in front. It also covers
 * colour-coded enemies, losing and regaining hearts, a team wipe that restarts the level, one pad
 * driving two runners, and a respawn held back by a no-spawn zone. Each test builds a
 * LevelFixture, reads runners by colour or from the manager's pq list, feeds Rewired input, steps
 * EngineLoop frames and checks states, positions and HUD sprites, ending with no logged errors.
 */
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;
using static DalviBex.Joggernauts.Tests.LevelFixture;

namespace DalviBex.Joggernauts.Tests
{
	public class LevelTests : EngineTest
	{
		[Fact]
		public void TeamSpawnsInColourOrderWithModifiersAndRunsJumpsAndDucks()
		{
			// The checks below see hearts 3 as 3 lives and speed 1.5 as Time.timeScale 1.5.
			using var level = new LevelFixture(players: 3, hearts: 3, speed: 1.5f);
			// Member 0 is moved to green and member 2 to red before load, yet spawn order still
			// runs Red, Blue, Green by colour.
			level.Team.MoveMemberToColor(0, CharacterColor.Green);
			level.Team.MoveMemberToColor(2, CharacterColor.Red);
			level.Save.SaveSlotData.storyProgress.orbs = 12;
			level.Load();
			JoggernautsLevelManager lm = level.Manager;

			Assert.Equal(new[] { CharacterColor.Red, CharacterColor.Blue, CharacterColor.Green }, lm.pq.Take(3).Select(p => (CharacterColor)p.pnum));
			Assert.Equal(CharacterID.C_Blob, lm.pq[0].joggernautsCharacterID);
			Assert.Equal(3, lm.Lives);
			Assert.Equal(1.5f, Time.timeScale);
			// Of five heart slots, three are active for three hearts.
			Assert.Equal(new[] { true, true, true, false, false }, level.Gui.heartsHUD.heartSlots.Select(h => h.gameObject.activeSelf));
			Assert.All(level.Gui.heartsHUD.heartSlots.Take(3), h => Assert.Equal("heart-full", h.sprite.name));
			Assert.Equal("12", level.Gui.orbsHUD.countText.text);
			Assert.Equal("trophy-empty", level.Gui.trophiesHUD.trophySlots[0].sprite.name);

			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red), blue = level.Player(CharacterColor.Blue);
			float x = red.transform.position.x;
			EngineLoop.Frames(10);
			// Runners move on their own: over 10 frames red gains more than 0.5 on x and walks
			// faster than 5.
			Assert.True(red.transform.position.x > x + 0.5f);
			Assert.True(red.Controller.Speed.x > 5f);
			Assert.Equal(CharacterStates.MovementStates.Walking, red.MovementState.CurrentState);

			// Input 2 is member 2's, now red, so its Jump makes red jump. Input 1 ducks blue,
			// shrinking blue's collider height from 1.5 to 1 until the axis returns to 0.
			level.Input(2).PressButton("Jump");
			level.Input(1).SetAxis("Duck", -1f);
			EngineLoop.Frame();
			Assert.True(red.Controller.Speed.y > 5f);
			Assert.Equal(CharacterStates.MovementStates.Jumping, red.MovementState.CurrentState);
			Assert.Contains("event:/Player/Jump", FMODUnity.RuntimeManager.OneShots);
			Assert.Equal(CharacterStates.MovementStates.Crouching, blue.MovementState.CurrentState);
			Assert.Equal(1f, blue.Controller.ColliderSize.y);

			level.Input(1).SetAxis("Duck", 0f);
			EngineLoop.Frame();
			Assert.Equal(1.5f, blue.Controller.ColliderSize.y);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void SwitchPutsThePressingPlayerInFrontAndTheFrontOneGetsNoSwap()
		{
			using var level = new LevelFixture(players: 2).Load();
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red), blue = level.Player(CharacterColor.Blue);
			float frontX = red.transform.position.x;

			// Blue's Switch puts blue first in pq with order 0, at or past red's old front x, with
			// red behind.
			level.Input(1).PressButton("Switch");
			EngineLoop.Frames(2);
			Assert.Same(blue, level.Manager.pq[0]);
			Assert.Same(red, level.Manager.pq[1]);
			Assert.Equal(0u, blue.order);
			Assert.True(blue.transform.position.x >= frontX && red.transform.position.x < blue.transform.position.x);

			// Switching while already in front changes nothing and plays the cannot-switch sound.
			level.Input(1).PressButton("Switch");
			EngineLoop.Frames(2);
			Assert.Same(blue, level.Manager.pq[0]);
			Assert.Contains("event:/Player/CannotSwitch", FMODUnity.RuntimeManager.OneShots);

			// a runner switching in mid-jump keeps its lift; the grounded front one is not launched
			level.Input(0).PressButton("Jump");
			EngineLoop.Frames(3);
			level.Input(0).PressButton("Switch");
			EngineLoop.Frames(2);
			Assert.Same(red, level.Manager.pq[0]);
			// Red keeps its upward speed after switching in, while blue, now second and grounded,
			// gets no launch.
			Assert.True(red.Controller.Speed.y > 0f);
			Assert.True(blue.Controller.Speed.y <= 0f);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void WrongColourWormKillsThePlayerAndTheRightColourPasses()
		{
			using var level = new LevelFixture(players: 2, hearts: 3).Load();
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red), blue = level.Player(CharacterColor.Blue);
			KillWrongColor Worm()
			{
				// Each worm is a blue creature 3 units ahead of red, with its deathMask set before
				// the object is activated.
				GameObject go = Creature("Worm", (uint)CharacterColor.Blue, red.transform.position + new Vector3(3, 0, 0));
				var worm = go.AddComponent<KillWrongColor>();
				worm.deathMask = go.transform.Find("DeathMask").gameObject;
				go.SetActive(true);
				EngineLoop.Frame();
				return worm;
			}

			KillWrongColor first = Worm();
			// The trigger message is sent directly. Red, the wrong colour, dies and costs a heart
			// (3 to 2), and the worm dies too with its death mask shown.
			first.SendMessage("OnTriggerEnter2D", red.GetComponent<BoxCollider2D>());
			Assert.Equal(CharacterStates.CharacterConditions.Dead, Condition(red));
			Assert.Equal(2, level.Manager.Lives);
			Assert.Equal(CharacterStates.CharacterConditions.Dead, Condition(first.GetComponent<Character>()));
			Assert.True(first.deathMask.activeSelf);

			KillWrongColor second = Worm();
			// Blue passes a blue worm unharmed: the worm still dies and lives stay at 2.
			second.SendMessage("OnTriggerEnter2D", blue.GetComponent<BoxCollider2D>());
			Assert.Equal(CharacterStates.CharacterConditions.Normal, Condition(blue));
			Assert.Equal(CharacterStates.CharacterConditions.Dead, Condition(second.GetComponent<Character>()));
			Assert.Equal(2, level.Manager.Lives);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void DeathsCostHeartsRespawnBehindAndRestartWhenHeartsRunOut()
		{
			using var level = new LevelFixture(players: 3, hearts: 2).Load();
			JoggernautsLevelManager first = level.Manager;
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red), blue = level.Player(CharacterColor.Blue), green = level.Player(CharacterColor.Green);

			// With two hearts, red's death leaves 1 life. pq closes up to blue, green and an empty
			// third place, and the heart HUD reads full then empty.
			red.Kill();
			Assert.Equal(1, first.Lives);
			Assert.Equal(new[] { blue, green, null }, first.pq.Take(3));
			Assert.Equal(new[] { "heart-full", "heart-empty" }, level.Gui.heartsHUD.heartSlots.Take(2).Select(h => h.sprite.name));
			// Two heart pickups sent straight to blue's collider take lives from 1 to 2, and the
			// second pickup keeps it at 2, the starting count.
			for (int i = 0; i < 2; i++)
			{
				Obj("Heart", null, typeof(BoxCollider2D), typeof(Heart)).SendMessage("OnTriggerEnter2D", blue.GetComponent<BoxCollider2D>());
				Assert.Equal(2, first.Lives);
			}
			// Red respawns at the back, in pq[2] behind green.
			Assert.True(EngineLoop.RunUntil(() => Condition(red) == CharacterStates.CharacterConditions.Normal, 300));
			Assert.Same(red, first.pq[2]);
			Assert.True(red.transform.position.x < green.transform.position.x);

			// With 2 lives, red and blue dying spends both. Green is frozen and the level rebuilds
			// within 400 frames with lives back at 2 and the save recording team deaths.
			red.Kill();
			blue.Kill();
			Assert.Equal(0, first.Lives);
			Assert.Equal(CharacterStates.CharacterConditions.Frozen, Condition(green));
			level.Load(maxFrames: 400);
			Assert.Equal(2, level.Builds);
			Assert.Equal(2, level.Manager.Lives);
			Assert.False(level.Save.CurrentLevelSaveCompletedWithoutTeamDeaths());
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void SinglePadDrivesFrontWithRightAndBackWithLeftButtons()
		{
			// One pad drives both runners: Left buttons act on the back runner, Right buttons on
			// the front.
			using var level = new LevelFixture(players: 1).Load();
			JoggernautsPlayableCharacter front = level.Manager.pq[0], back = level.Manager.pq[1];
			Rewired.Player pad = level.Input(0);
			Assert.True(level.Team.IsSinglePlayer);

			pad.PressButton("LeftJump");
			EngineLoop.Frame();
			Assert.Equal(CharacterStates.MovementStates.Jumping, back.MovementState.CurrentState);
			Assert.NotEqual(CharacterStates.MovementStates.Jumping, front.MovementState.CurrentState);

			// RightSwitch brings the back runner to the front, and RightJump then jumps it. Two
			// jumps used counts the earlier LeftJump and this one.
			pad.PressButton("RightSwitch");
			EngineLoop.Frames(2);
			Assert.Same(back, level.Manager.pq[0]);
			pad.PressButton("RightJump");
			EngineLoop.Frame();
			Assert.Equal(CharacterStates.MovementStates.Jumping, back.MovementState.CurrentState);
			Assert.Equal(2, back.GetComponent<JoggernautsCharacterJump>().NumberOfJumps - back.GetComponent<JoggernautsCharacterJump>().NumberOfJumpsLeft);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void RespawnWaitsUntilTheSpawnSpotLeavesANoSpawnZone()
		{
			using var level = new LevelFixture(players: 2).Load();
			// On the Enemies layer, centred at (30, 1.5) and 60 by 3, the zone covers x 0 to 60
			// and y 0 to 3.
			GameObject zone = Obj("NoSpawn", null, typeof(BoxCollider2D), typeof(DoNotSpawnHere));
			zone.layer = LayerMask.NameToLayer("Enemies");
			zone.transform.position = new Vector3(30, 1.5f, 0);
			zone.GetComponent<BoxCollider2D>().size = new Vector2(60, 3);
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red);

			// Red's respawn waits while its spawn spot is inside the zone. It returns only past x
			// 59 and after more than 9 seconds of game time, within 900 frames.
			red.Kill();
			Assert.True(EngineLoop.RunUntil(() => Condition(red) == CharacterStates.CharacterConditions.Normal, 900));
			Assert.True(red.transform.position.x > 59f);
			Assert.True(Time.time > 9f);
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
