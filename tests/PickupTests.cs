/*
 * Drives pickups, key bubbles, backpacks, the jetpack and checkpoint droids in a loaded two-player
 * level by hitting them with a player's collider, and uses LevelFixture's static helpers to place
 * the scene objects. Each test edits save or modifier data before Load, because the level reads
 * that data while it is built. It then advances the engine frame by frame with EngineLoop and
 * checks session counters, animator flags, HUD text and the FMOD one-shots that the runtime
 * manager records. Every test ends by asserting that the run logged no engine errors.
 */
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;
using static DalviBex.Joggernauts.Tests.LevelFixture;

namespace DalviBex.Joggernauts.Tests
{
	/// Pickups and checkpoints in a level, hit by a player's collider.
	public class PickupTests : EngineTest
	{
		// Right-colour orbs fill the wallet and the HUD counts up to 250 (max); a full wallet or a wrong colour refuses;
		// a heart gives back a lost heart.
		[Fact]
		public void OrbsFillTheWalletUpTo250AndAHeartGivesBackALife()
		{
			// Two players give one red and one blue character; the save is edited before Load
			// because the HUD is expected to show the loaded orb count.
			using var level = new LevelFixture(players: 2);
			level.Save.SaveSlotData.storyProgress.orbs = 248;
			level.Load();
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red), blue = level.Player(CharacterColor.Blue);
			// Three orbs one unit apart at x 5, 6 and 7, each with colour number 1, which the blue
			// player is refused and the red player takes; the callback sets their pickup sounds
			// and the wallet-full sound.
			Orb[] orbs = Enumerable.Range(0, 3).Select(i => Make<Orb>(new Vector3(5 + i, 1, 0), 1, (g, o) =>
				(o.OrbPickupEvents, o.OrbWalletFullEvent) = (new[] { "event:/Orb/Red", "", "", "" }, "event:/Orb/Full"))).ToArray();
			// One frame lets the HUD show the loaded count before anything is taken.
			EngineLoop.Frame();
			Assert.Equal("248", level.Gui.orbsHUD.countText.text);

			// Wrong colour: the count stays at 248.
			Hit(orbs[0], blue);
			Assert.Equal(248, level.Session.orbsCount);
			// Worked count: 248 + 1 = 249, then 250 reaches the cap, so the third orb is refused,
			// plays the full sound and stays in the level, while only two pickup sounds are heard.
			Hit(orbs[0], red);
			Hit(orbs[1], red);
			Hit(orbs[2], red);
			Assert.Equal(250, level.Session.orbsCount);
			Assert.Contains("event:/Orb/Full", FMODUnity.RuntimeManager.OneShots);
			// Taken orbs disappear over several frames rather than at once, hence the wait of up
			// to 120 frames.
			Assert.True(EngineLoop.RunUntil(() => !orbs[0].gameObject.activeSelf && !orbs[1].gameObject.activeSelf, 120));
			Assert.True(orbs[2].gameObject.activeSelf);
			Assert.Equal(2, FMODUnity.RuntimeManager.OneShots.Count(e => e == "event:/Orb/Red"));
			// The HUD counts up over frames, so the "(max)" suffix appears only once the count has
			// caught up.
			EngineLoop.Frames(30);
			Assert.Equal("250 (max)", level.Gui.orbsHUD.countText.text);

			// One death takes a shared life and leaves 4; a heart taken by the other player gives
			// it back and then disappears.
			red.Kill();
			Assert.Equal(4, level.Manager.Lives);
			Heart heart = Make<Heart>(new Vector3(8, 1, 0), 0);
			Hit(heart, blue);
			Assert.Equal(5, level.Manager.Lives);
			Assert.False(heart.gameObject.activeSelf);
			Assert.Empty(EngineLoop.Errors);
		}

		/// <summary>
		/// Builds a key bubble for the given colour number at (3, 2) with the child parts it needs:
		/// a sprite with an Animator whose Popped flag is read by Popped, and an inactive pop
		/// effect that popping turns on.
		/// </summary>
		static KeyBubble Bubble(uint pnum) => Make<KeyBubble>(new Vector3(3, 2, 0), pnum, (go, b) =>
		{
			Obj("Bubble", go.transform, typeof(SpriteRenderer), typeof(Animator));
			b.popEffect = Obj("Pop", go.transform);
			b.popEffect.SetActive(false);
		});

		/// A pickup drone holding a heart, locked by the given bubbles.
		static PickupDrone Drone(params KeyBubble[] bubbles)
		{
			// The heart is created first so it can be handed to the drone as its only pickup; the
			// test expects the drone to keep it hidden while locked.
			GameObject heart = Make<Heart>(new Vector3(40, 2, 0), 0).gameObject;
			PickupDrone drone = Make<PickupDrone>(new Vector3(40, 2, 0), 0, (go, d) =>
			{
				(d.bodyOn, d.bodyOff, d.pickups) = (Obj("On", go.transform), Obj("Off", go.transform), new() { heart });
				// Bubbleable ties the drone to its bubbles; the frame that follows lets the drone
				// set its on and off bodies from them.
				go.AddComponent<Bubbleable>().bubbles = bubbles.ToList();
			});
			EngineLoop.Frame();
			return drone;
		}

		/// <summary>
		/// A bubble counts as popped only if both the animator flag and the pop effect show it.
		/// </summary>
		static bool Popped(KeyBubble b) => b.GetComponentInChildren<Animator>().GetBool("Popped") && b.popEffect.activeSelf;

		// A trophy in bubbles is locked until each bubble is taken by its colour; trophies reach the session and the HUD
		// (the glowtonium one only once the save has unlocked secret trophies); a wrong colour pops a drone's bubbles for good.
		[Fact]
		public void BubblesUnlockOrPopAndTrophiesAreRecorded()
		{
			using var level = new LevelFixture(players: 2);
			// With the second gold trophy already won in this level's save, trophy b is expected
			// to use its B look at reduced alpha.
			level.Save.GetCurrentLevelSaveData().didCompleteWithGoldTrophy2 = true;
			level.Load();
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red), blue = level.Player(CharacterColor.Blue);
			// Colour numbers 1 and 2 belong to red and blue, so each bubble can be taken only by
			// its own player.
			KeyBubble redBubble = Bubble(1), blueBubble = Bubble(2);
			// Trophy a at x 10 is locked by both bubbles, b at x 20 is free, and the glowtonium
			// trophy at x 30 depends on the save's secret-trophy flag.
			Trophy a = Trophy<Trophy>(10, redBubble, blueBubble), b = Trophy<Trophy>(20);
			TrophyGlowtonium glow = Trophy<TrophyGlowtonium>(30);
			EngineLoop.Frame();
			Assert.True(a.GetComponent<Animator>().GetBool("Locked"));
			Assert.Equal((false, true), (a.GetComponent<Animator>().GetBool("UseTrophyB"), b.GetComponent<Animator>().GetBool("UseTrophyB")));
			// Worked values: a is drawn opaque (alpha 1) and b at 0.4.
			Assert.Equal((1f, 0.4f), (a.transform.Find("Sprite").GetComponent<SpriteRenderer>().color.a, b.transform.Find("Sprite").GetComponent<SpriteRenderer>().color.a));

			// Touching a locked trophy does nothing; after only the red bubble is taken, a is
			// still locked and present.
			Hit(a, red);
			Hit(redBubble, red);
			Assert.True(a.gameObject.activeSelf);
			Hit(blueBubble, blue);
			Assert.False(a.GetComponent<Animator>().GetBool("Locked"));
			Hit(a, red);
			Hit(b, blue);
			Assert.Equal((true, true), (level.Session.goldTrophyA, level.Session.goldTrophyB));
			// The first two HUD slots hold the gold trophies; the third holds the secret one,
			// checked below.
			Assert.All(level.Gui.trophiesHUD.trophySlots.Take(2), s => Assert.Equal("trophy-full", s.sprite.name));

			// Without the unlock flag in the save, the glowtonium trophy is not recorded; a flag
			// set mid-level is read on the next touch.
			Hit(glow, red);
			Assert.False(level.Session.secretTrophyA);
			level.Save.SaveSlotData.storyProgress.hasUnlockedSecretTrophies = true;
			Hit(glow, red);
			Assert.True(level.Session.secretTrophyA);
			Assert.Equal("trophy-full", level.Gui.trophiesHUD.trophySlots[2].sprite.name);

			KeyBubble[] droneBubbles = { Bubble(1), Bubble(2) };
			PickupDrone drone = Drone(droneBubbles);
			GameObject heart = drone.pickups[0];
			Assert.Equal((false, true, false), (drone.bodyOn.activeSelf, drone.bodyOff.activeSelf, heart.activeSelf));
			// Red takes blue's bubble, so every bubble of the drone pops, and after that red's own
			// bubble no longer opens it.
			Hit(droneBubbles[1], red);
			Assert.True(droneBubbles.All(Popped));
			Hit(droneBubbles[0], red);
			Assert.Equal((false, true, false), (drone.bodyOn.activeSelf, drone.bodyOff.activeSelf, heart.activeSelf));
			Assert.Empty(EngineLoop.Errors);
		}

		/// Backpack abilities on every character prefab, unequipped as the prefabs keep them, with their backpack effects.
		static void AddBackpacks(LevelFixture level)
		{
			// Shared effect objects in the prefab holder: the jetpack effect has a Ready child
			// with particles and a Sprite below it, plus a Burnout child that the jetpack test
			// looks up by name; the magnet effect has a circular trigger Field.
			GameObject jet = Obj("JetpackEffect", level.PrefabHolder), magnet = Obj("MagnetEffect", level.PrefabHolder);
			Obj("Sprite", Obj("Ready", jet.transform, typeof(ParticleSystem)).transform);
			Obj("Burnout", jet.transform);
			Obj("Field", magnet.transform, typeof(CircleCollider2D));
			foreach (JoggernautsPlayableCharacter p in PersistentPlayablePrefabs.Instance.allPlayablePrefabs)
			{
				p.gameObject.AddComponent<JankyJetpack>().backpackEffect = jet;
				var m = p.gameObject.AddComponent<MagnetAbility>();
				(m.backpackEffect, m.attractEvent) = (magnet, "event:/Magnet/Attract");
				p.gameObject.AddComponent<RainbowShield>();
				// Every slot ability starts not permitted; a pickup permits the matching one.
				p.GetComponents<SlotAbility>().ToList().ForEach(a => a.AbilityPermitted = false);
			}
		}

		/// <summary>
		/// One slot per player in player order, so index 0 is red and index 1 is blue.
		/// </summary>
		static SlotAbilityType[] Equipped(LevelFixture level) => level.GameManager.EquippedBackpacks.Take(2).ToArray();

		// Backpacks are equipped from their pickups (one at a time), kept into the next level, and lost on a team death;
		// a magnet's field pulls orbs in; a rainbow shield lets a wrong colour take a bubble once.
		[Fact]
		public void BackpacksAreEquippedUsedAndKeptForTheNextLevel()
		{
			using var level = new LevelFixture(players: 2);
			AddBackpacks(level);
			level.Load();
			EngineLoop.Frame();
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red), blue = level.Player(CharacterColor.Blue);
			JetpackPickup jetpack = Make<JetpackPickup>(new Vector3(5, 1, 0), 0, (g, p) => p.pickedUpEvent = "event:/Backpack/Pickup");
			// Both pickups sit at the same spot, and each player takes one.
			Hit(jetpack, red);
			Hit(Make<MagnetPickup>(new Vector3(5, 1, 0), 0), blue);
			Assert.Equal(new[] { SlotAbilityType.Jetpack, SlotAbilityType.Magnet }, Equipped(level));
			Assert.True(red.GetComponent<JankyJetpack>().AbilityPermitted && red.GetComponent<JankyJetpack>().backpackEffect.activeSelf);
			Assert.Contains("event:/Backpack/Pickup", FMODUnity.RuntimeManager.OneShots);

			// An orb with colour number 2, four units to blue's right; the magnet's field triggers
			// it, not blue's own collider.
			Orb orb = Make<Orb>(blue.transform.position + new Vector3(4, 0, 0), 2);
			EngineLoop.Frame();
			orb.SendMessage("OnTriggerEnter2D", blue.GetComponent<MagnetAbility>().backpackEffect.GetComponentInChildren<CircleCollider2D>());
			// The orb counts at once, before it has flown in; its object goes inactive only later.
			Assert.Equal(1, level.Session.orbsCount);
			Assert.Contains("event:/Magnet/Attract", FMODUnity.RuntimeManager.OneShots);
			Assert.True(EngineLoop.RunUntil(() => !orb.gameObject.activeSelf, 300));

			// A new pickup replaces red's slot: the shield takes over and the jetpack is no longer
			// permitted.
			Hit(Make<ShieldPickup>(new Vector3(5, 1, 0), 0), red);
			Assert.Equal(SlotAbilityType.Shield, Equipped(level)[0]);
			Assert.False(red.GetComponent<JankyJetpack>().AbilityPermitted);
			// Red, shielded, takes blue's bubble: the shield is spent instead of the bubble
			// popping, so the drone opens and shows its heart, and red's slot is empty again.
			KeyBubble bubble = Bubble(2);
			PickupDrone drone = Drone(bubble);
			Hit(bubble, red);
			Assert.Equal((false, true, true), (Popped(bubble), drone.bodyOn.activeSelf, drone.pickups[0].activeSelf));
			Assert.Equal(SlotAbilityType.None, Equipped(level)[0]);
			Assert.False(red.GetComponent<RainbowShield>().AbilityPermitted);

			// Red re-equips the jetpack from the same pickup and then enters the same level again
			// through the game manager and a scene reload; both slots should survive.
			Hit(jetpack, red);
			level.GameManager.BeforeEnterLevel();
			UnityEngine.SceneManagement.SceneManager.LoadScene(level.SceneName);
			level.Load();
			EngineLoop.Frame();
			Assert.Equal(new[] { SlotAbilityType.Jetpack, SlotAbilityType.Magnet }, Equipped(level));
			Assert.True(level.Player(CharacterColor.Red).GetComponent<JankyJetpack>().AbilityPermitted);
			Assert.True(level.Player(CharacterColor.Blue).GetComponent<MagnetAbility>().backpackEffect.activeSelf);

			// Killing both players is a team death: the level reloads within 400 frames and both
			// slots are cleared.
			level.Player(CharacterColor.Red).Kill();
			level.Player(CharacterColor.Blue).Kill();
			level.Load(maxFrames: 400);
			EngineLoop.Frame();
			Assert.Equal(new[] { SlotAbilityType.None, SlotAbilityType.None }, Equipped(level));
			Assert.False(level.Player(CharacterColor.Red).GetComponent<JankyJetpack>().AbilityPermitted);
			Assert.Empty(EngineLoop.Errors);
		}

		// The jetpack pushes only once both jumps are spent and jump is pressed again and held, for its fuel (10 frames);
		// then its burnout shows; landing refills it.
		[Fact]
		public void JetpackThrustsAfterTheJumpsAreSpentUntilItsFuelRunsOut()
		{
			using var level = new LevelFixture(players: 2);
			AddBackpacks(level);
			level.Load();
			EngineLoop.Frame();
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red);
			JankyJetpack jet = red.GetComponent<JankyJetpack>();
			// Set on the level's instance after Load so the out-of-fuel one-shot can be matched.
			jet.outOfFuelEvent = "event:/Jetpack/Out";
			Hit(Make<JetpackPickup>(new Vector3(5, 1, 0), 0), red);
			// The Burnout child of the shared jetpack effect built by AddBackpacks.
			GameObject burnout = jet.backpackEffect.transform.Find("Burnout").gameObject;
			Rewired.Player pad = level.Input(0);
			// Advances the given number of frames and counts the frames in which red is jetpacking
			// with a vertical speed exactly equal to the jetpack force; for example, Thrusts(20)
			// runs 20 frames.
			int Thrusts(int frames) => Enumerable.Range(0, frames).Count(_ =>
			{
				EngineLoop.Frame();
				return red.MovementState.CurrentState == CharacterStates.MovementStates.Jetpacking && red.Controller.Speed.y == jet.jetpackForce;
			});

			// Sequence: a tap is the first jump; holding jump again is the second jump and gives
			// no thrust; releasing and holding once more starts the jetpack.
			pad.PressButton("Jump");
			EngineLoop.Frames(5);
			pad.SetButton("Jump", true);
			Assert.Equal(0, Thrusts(5));
			pad.SetButton("Jump", false);
			EngineLoop.Frame();
			// Released for one frame, then two frames counted: no thrust while the button is up.
			Assert.Equal(0, Thrusts(2));
			pad.SetButton("Jump", true);
			// Held for 20 frames, only 10 of them thrust: the fuel is gone after 10, and the
			// burnout effect turns on with a single out-of-fuel sound.
			Assert.Equal(10, Thrusts(20));
			Assert.True(burnout.activeSelf);
			Assert.Single(FMODUnity.RuntimeManager.OneShots, "event:/Jetpack/Out");
			pad.SetButton("Jump", false);
			// Falling back to the ground refills the fuel, which the burnout effect turning off
			// within 200 frames shows.
			Assert.True(EngineLoop.RunUntil(() => !burnout.activeSelf, 200));
			Assert.True(red.Controller.State.IsGrounded);
			Assert.Empty(EngineLoop.Errors);
		}

		/// A checkpoint droid as the prefab holds it: its parts, a "Price" text and the spawn point in front of it.
		static CheckPointDroid Droid(float x) => Make<CheckPointDroid>(new Vector3(x, 1, 0), 0, (go, d) =>
		{
			// Each part is an empty child named after the droid's field.
			Transform Part(string name) => Obj(name, go.transform).transform;
			(d.spinner, d.topPole, d.stake, d.spawnPoint) = (Part("Spinner"), Part("TopPole"), Part("Stake"), Part("SpawnPoint"));
			// The spawn point is two units in front of the droid, at x + 2.
			d.spawnPoint.position = new Vector3(x + 2, 1, 0);
			(d.poleLight, d.dish, d.dishOpen, d.propSpinning, d.insufficientOrbs) =
				(Part("PoleLight").gameObject, Part("Dish").gameObject, Part("DishOpen").gameObject, Part("Prop").gameObject, Part("NoOrbs").gameObject);
			// The light, dish, open dish and no-orbs sign start hidden; activation and refusal
			// turn them on.
			new[] { d.poleLight, d.dish, d.dishOpen, d.insufficientOrbs }.ToList().ForEach(o => o.SetActive(false));
			(d.activationEvent, d.insufficientOrbsEvent) = ("event:/Checkpoint/On", "event:/Checkpoint/NoOrbs");
			// The droid's price comes from this text; "25" is the full price.
			Obj("Price", go.transform, typeof(TextMesh)).GetComponent<TextMesh>().text = "25";
		});

		// With half-price checkpoints a droid costs 12; too few orbs blink its sign; enough buys it once and a restart
		// spawns the team there with the droid already on.
		[Fact]
		public void CheckpointIsBoughtWithOrbsOrRefusedAndTheRestartSpawnsThere()
		{
			using var level = new LevelFixture(players: 2);
			// Half-price checkpoints: 25 / 2 rounded down gives 12, which the test expects both as
			// the cost and in the price text.
			level.Save.CurrentModifiersData().GetCurrentValues().checkpoints = JoggernautsModifierCheckpoints.Half;
			// 11 orbs, one short of 12.
			level.Save.SaveSlotData.storyProgress.orbs = 11;
			CheckPointDroid droid = null;
			// Assigned before the level manager wakes so that the manager holds the droid; droid
			// stays null until Load runs this callback.
			level.BeforeAwake = l => l.Manager.checkPointDroids = new[] { (droid = Droid(50)).gameObject };
			level.Load();
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red);
			Assert.Equal((12, "12"), (droid.cost, droid.GetComponentInChildren<TextMesh>().text));

			// Refused: the droid is not activated, orbs stay at 11, and the no-orbs sign blinks on
			// and is off again after 13 frames.
			Hit(droid, red);
			Assert.Equal((false, true, 11), (droid.activated, droid.insufficientOrbs.activeSelf, level.Session.orbsCount));
			Assert.Contains("event:/Checkpoint/NoOrbs", FMODUnity.RuntimeManager.OneShots);
			EngineLoop.Frames(13);
			Assert.False(droid.insufficientOrbs.activeSelf);

			// With 12 orbs the first touch buys the droid, 12 - 12 = 0; the second touch finds it
			// already activated and charges nothing, so the activation sound plays once.
			level.Manager.GotOrb(1);
			Hit(droid, red);
			Hit(droid, red);
			Assert.Equal((true, true, 0), (droid.activated, droid.poleLight.activeSelf, level.Session.orbsCount));
			// The restart point is the droid's x, 50.
			Assert.Equal(50f, level.Session.spawnCheckPointX);
			Assert.Single(FMODUnity.RuntimeManager.OneShots, "event:/Checkpoint/On");

			red.Kill();
			level.Player(CharacterColor.Blue).Kill();
			// A team death reloads the level (second build); the droid comes back already on, and
			// every player spawns between x 45 and 60, around the spawn point at 52.
			level.Load(maxFrames: 400);
			Assert.Equal(2, level.Builds);
			Assert.True(droid.activated && droid.poleLight.activeSelf);
			Assert.All(level.Manager.Players, p => Assert.InRange(p.transform.position.x, 45f, 60f));
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
