/*
 * Checks what the screen shows: Force_16_9_Aspect fitting a camera's viewport rect to 16:9 inside
 * whatever resolution is set, the graphics settings snapping an unsupported width to one the
 * screen offers, and players' colours, indicators and pad rumble in a loaded level. Rects are
 * compared with a small tolerance. Rumble is read from the joysticks' vibration levels, which each
 * test clears before acting.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace DalviBex.Joggernauts.Tests
{
	public class PresentationTests : EngineTest
	{
		/// <summary>
		/// A fresh camera with the aspect forcer, which is expected to set the rect as soon as it
		/// is added.
		/// </summary>
		static Force_16_9_Aspect Forcer(string name)
		{
			var go = new GameObject(name);
			go.AddComponent<Camera>();
			return go.AddComponent<Force_16_9_Aspect>();
		}

		static void AssertRect(Camera camera, float x, float y, float width, float height)
		{
			Rect r = camera.rect;
			// Element-wise comparison within 1e-4, since the rect is computed in float.
			Assert.Equal(new[] { x, y, width, height }, new[] { r.x, r.y, r.width, r.height }, (a, b) => System.Math.Abs(a - b) < 1e-4f);
		}

		[Fact]
		public void CamerasAreBoxedTo16By9AndReforcedWhenTheClosestResolutionIsApplied()
		{
			Screen.SetResolution(1280, 1024, true);
			Camera letterboxed = Forcer("Camera5x4").GetComponent<Camera>();
			// Worked letterbox at 1280x1024: a 16:9 height at width 1280 is 720, and 720 / 1024 =
			// 0.703125 of the screen height, centred with (1 - 0.703125) / 2 = 0.1484375 above and
			// below.
			AssertRect(letterboxed, 0f, 0.1484375f, 1f, 0.703125f);
			Screen.SetResolution(2560, 1080, true);
			Camera pillarboxed = Forcer("Camera21x9").GetComponent<Camera>();
			// Worked pillarbox at 2560x1080: a 16:9 width at height 1080 is 1920, and 1920 / 2560
			// = 0.75, centred with 0.125 on each side.
			AssertRect(pillarboxed, 0.125f, 0f, 0.75f, 1f);

			// a width the screen doesn't offer: the closest one is applied and saved, every camera boxed again
			PlayerPrefs.SetInt("ResolutionWidth", 2000);
			// 2000 is not offered, so 1920x1080 is applied and written back to the stored
			// preference.
			JoggernautsGraphics.ApplyAll();
			Assert.Equal((1920, 1080), (Screen.width, Screen.height));
			Assert.Equal(1920, PlayerPrefs.GetInt("ResolutionWidth"));
			EngineLoop.Frame();
			// The cameras are not re-forced in the same frame; two frames later both fill the now
			// 16:9 screen.
			AssertRect(letterboxed, 0f, 0.1484375f, 1f, 0.703125f);
			EngineLoop.Frames(2);
			AssertRect(letterboxed, 0f, 0f, 1f, 1f);
			AssertRect(pillarboxed, 0f, 0f, 1f, 1f);
			Assert.Empty(EngineLoop.Errors);
		}

		/// <summary>
		/// Creates one named sprite for each kind and each number from 1 to 4, 20 in all, and sets
		/// each into the Pindicator field named kind + "Sprite" + number by reflection; GetField
		/// without binding flags finds only public fields.
		/// </summary>
		static Sprite[] IndicatorSprites(Pindicator p) => new[] { "join", "back", "swap", "dead", "cannotSwap" }
			.SelectMany(kind => Enumerable.Range(1, 4).Select(n => (kind, n))).Select(k =>
			{
				var sprite = new Sprite { name = k.kind + k.n };
				typeof(Pindicator).GetField(k.kind + "Sprite" + k.n).SetValue(p, sprite);
				return sprite;
			}).ToArray();

		[Fact]
		public void PlayersWearTheirColourGetIndicatorsAboveThemAndRumbleOnTheirOwnPad()
		{
			using var level = new LevelFixture(players: 2);
			GameObject indicator = LevelFixture.Obj("Pindicator", level.PrefabHolder, typeof(SpriteRenderer), typeof(Pindicator));
			IndicatorSprites(indicator.GetComponent<Pindicator>());
			// Every character prefab shares the one indicator object, and the level is expected to
			// make one per player.
			foreach (CharacterID id in JoggernautsCharacterInfo.Characters()) { level.Prefab(id).Pindicator = indicator; }
			level.Load();
			EngineLoop.Frames(2);

			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red), blue = level.Player(CharacterColor.Blue);
			// The animator controller name is the character ID plus the colour number: 1 for red,
			// 2 for blue.
			Assert.Equal(red.joggernautsCharacterID + "-color1", red.GetComponent<Animator>().runtimeAnimatorController.name);
			Assert.Equal(blue.joggernautsCharacterID + "-color2", blue.GetComponent<Animator>().runtimeAnimatorController.name);

			Pindicator[] shown = level.Manager.GetComponentsInChildren<Pindicator>(true);
			Assert.Equal(2, shown.Length);
			Pindicator blueIndicator = shown.Single(p => p.GetComponent<SpriteRenderer>().sprite.name == "join2");
			Assert.True(blueIndicator.gameObject.activeSelf);
			// The indicator sits 1.5 units above the player.
			Assert.Equal(blue.transform.position + new Vector3(0f, 1.5f, 0f), blueIndicator.transform.position);

			// the front player can't switch: "no swap" over its head, its own pad rumbles
			Rewired.Joystick redPad = level.Input(0).controllers.Joysticks[0], bluePad = level.Input(1).controllers.Joysticks[0];
			// Motors are zeroed so that only the Switch press below shows up.
			System.Array.Clear(redPad.vibrationLevels);
			System.Array.Clear(bluePad.vibrationLevels);
			level.Input(0).PressButton("Switch");
			EngineLoop.Frame();
			Pindicator redIndicator = shown.Single(p => p != blueIndicator);
			Assert.Equal("cannotSwap1", redIndicator.GetComponent<SpriteRenderer>().sprite.name);
			// The front player pressing Switch rumbles its own pad at 0.2 on both motors, and the
			// other pad stays still.
			Assert.Equal(new[] { 0.2f, 0.2f }, redPad.vibrationLevels);
			Assert.Equal(new[] { 0f, 0f }, bluePad.vibrationLevels);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void OnASharedPadTheFrontRunnerRumblesTheRightMotorAndRumbleOffSendsNothing()
		{
			// One player on one pad runs two characters.
			using var level = new LevelFixture(players: 1).Load();
			Rewired.Joystick pad = level.Input(0).controllers.Joysticks[0];
			JoggernautsPlayableCharacter front = level.Manager.pq[0], back = level.Manager.pq[1];
			System.Array.Clear(pad.vibrationLevels);

			front.PlayerRumble.Play("died");
			// The front character uses the right motor and the back character the left.
			Assert.Equal(new[] { 0f, 0.2f }, pad.vibrationLevels);
			System.Array.Clear(pad.vibrationLevels);
			back.PlayerRumble.Play("died");
			Assert.Equal(new[] { 0.2f, 0f }, pad.vibrationLevels);

			System.Array.Clear(pad.vibrationLevels);
			// With rumble turned off in the save options, neither Play nor Shake reaches the pad.
			level.Save.SaveSlotData.options.wantsRumble = false;
			front.PlayerRumble.Play("died");
			front.PlayerRumble.Shake(1f, 1f);
			Assert.Equal(new[] { 0f, 0f }, pad.vibrationLevels);
		}
	}
}
