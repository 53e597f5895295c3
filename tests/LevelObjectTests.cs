/*
 * Places single level objects in a loaded two-player level and checks each one's effect. Covered
 * are coach messages, enable, animation and move triggers, camera shake, offset and zoom, levers
 * with mechanized platforms, switch-driven movers, propeller hover, springboards, secret areas,
 * bonus-area unlocks and tutorial input triggers. Objects are made with Make from a position, an
 * integer the tests give as 0, 1 or 2, and a setup callback. They are reached through Hit or by
 * sending trigger messages directly. ColorChildren gives levers and springboards the colour-coded
 * children they need, and each test ends with no logged errors.
 */
using System;
using System.Linq;
using System.Reflection;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;
using static DalviBex.Joggernauts.Tests.LevelFixture;

namespace DalviBex.Joggernauts.Tests
{
	/// Level objects in the level scene, each doing its effect when a player's collider enters it.
	public class LevelObjectTests : EngineTest
	{
		/// Three colour children for the object's ColorCoded, each with an Animator and "On" and "Off" children.
		static void ColorChildren(GameObject go) => go.GetComponent<ColorCoded>().colorCodedChildren = Enumerable.Range(0, 3).Select(i =>
		{
			// The lever test reads each colour child's Animator for its Lever state, and the On
			// and Off children's activeSelf show that colour's state.
			GameObject c = Obj("Color" + i, go.transform, typeof(Animator));
			Obj("On", c.transform);
			Obj("Off", c.transform);
			return c;
		}).ToArray();

		// The coach speaks and pauses until a player reads on; triggers enable and disable objects (a time dialator among them),
		// play an animation once, move an object to its target, shake camera and pads, and reframe the camera.
		[Fact]
		public void TriggersSpeakEnableAnimateMoveShakeAndReframeTheCamera()
		{
			using var level = new LevelFixture(players: 2).Load();
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red);
			CoachManager cm = Coach();

			TriggerCoachOverlaySay say = Make<TriggerCoachOverlaySay>(new Vector3(5, 1), 0, (_, t) => t.message = "Switch!");
			// The coach message shows with time stopped and is still up 120 frames later. Only pad
			// 0's UISubmit closes it and restores timeScale 1.
			Hit(say, red);
			Assert.Equal((true, "Switch!", 0f), (cm.coachCanvas.gameObject.activeSelf, cm.coachText.text, Time.timeScale));
			EngineLoop.Frames(120);
			Assert.Equal((true, 0f), (cm.coachCanvas.gameObject.activeSelf, Time.timeScale));
			level.Input(0).PressButton(RwAction.UISubmit);
			EngineLoop.Frame();
			Assert.Equal((false, 1f), (cm.coachCanvas.gameObject.activeSelf, Time.timeScale));
			// Hitting the same trigger again shows nothing, so each coach message is said once.
			Hit(say, red);
			Assert.False(cm.coachCanvas.gameObject.activeSelf);

			GameObject door = Obj("Door"), slowMo = Obj("SlowMo"), gate = Obj("Gate");
			// SlowMo starts inactive, so its 0.5 time scale takes hold only once the enable
			// trigger turns it on.
			slowMo.SetActive(false);
			slowMo.AddComponent<TimeDialator>().timeScale = 0.5f;
			Obj("Sprite", gate.transform, typeof(Animator));
			Hit(Make<TriggerEnable>(new Vector3(6, 1), 0, (_, t) => (t.ObjectToChange, t.SetToState) = (door, EnableState.Disable)), red);
			// The null entry in objectsToChange must be skipped without logging an error, which
			// the final Errors check confirms.
			Hit(Make<TriggerEnableMany>(new Vector3(7, 1), 0, (_, t) => (t.objectsToChange, t.SetToState) = (new[] { slowMo, null }, EnableState.Enable)), red);
			TriggerAnim anim = Make<TriggerAnim>(new Vector3(8, 1), 0, (_, t) => (t.ObjectToAnimate, t.ObjectsToAnimate, t.AnimationName) = (gate, new GameObject[0], "Open"));
			Hit(anim, red);
			// Retriggering with a new animation name doesn't replay it: after a frame the gate's
			// Animator is still in Open.
			anim.AnimationName = "Close";
			Hit(anim, red);
			EngineLoop.Frame();
			Assert.Equal((false, true, 0.5f), (door.activeSelf, slowMo.activeSelf, Time.timeScale));
			Assert.Equal(Animator.StringToHash("Open"), gate.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);

			Transform a = Obj("A").transform, b = Obj("B").transform;
			b.position = new Vector3(20, 5, 0);
			TriggerMoveAtoB move = Make<TriggerMoveAtoB>(new Vector3(9, 1), 0, (_, t) => (t.objectA, t.objectB, t.duration) = (a, b, 0.1f));
			// Five frames before the hit show that the move trigger does nothing until entered,
			// since A stays at the origin.
			EngineLoop.Frames(5);
			Assert.Equal(Vector3.zero, a.position);
			Hit(move, red);
			// With a duration of 0.1, 120 frames is ample for A to reach B at (20, 5, 0) within
			// 0.1.
			EngineLoop.Frames(120);
			Assert.True(Vector3.Distance(a.position, b.position) < 0.1f);

			JoggernautsCameraController cam = level.Camera;
			float y = cam.transform.position.y, min = cam.OrthoMinSize;
			// Shake sets every joystick's first vibration level to 0.5 and moves the camera's y
			// off its start within ten frames, while z stays -10.
			Hit(Make<TriggerShake>(new Vector3(10, 1), 0, (_, t) => t.duration = 0.5f), red);
			Assert.All(Rewired.ReInput.controllers.Joysticks, j => Assert.Equal(0.5f, j.vibrationLevels[0]));
			Assert.Contains(Enumerable.Range(0, 10).Select(_ => { EngineLoop.Frame(); return cam.transform.position.y; }), v => Math.Abs(v - y) > 0.01f);
			Assert.Equal(-10f, cam.transform.position.z, 3);

			// 120 frames let the shake settle before y is sampled again.
			EngineLoop.Frames(120);
			y = cam.transform.position.y;
			// An offset of (9, 4, 0) raises the camera by about 4 after 240 frames of easing,
			// checked within 3.5 to 4.5.
			Hit(Make<ChangeCameraCenterOffset>(new Vector3(13, 1), 0, (_, c) => (c.cameraController, c.offset) = (cam, new Vector3(9, 4, 0))), red);
			EngineLoop.Frames(240);
			Assert.InRange(cam.transform.position.y - y, 3.5f, 4.5f);

			// addToSize 3 raises the minimum orthographic size by 3, and multiplyOutDamp 2 is
			// expected to give a zoom-out damp time of 0.4.
			Hit(Make<ChangeCameraZoom>(new Vector3(11, 1), 0, (_, z) => (z.addToSize, z.multiplyOutDamp) = (3f, 2f)), red);
			Assert.Equal((min + 3f, 0.4f), (cam.OrthoMinSize, cam.zoomOutDampTime));
			// An addToSize of 100 is clamped: the minimum size stops at the level bounds'
			// half-height less 0.25.
			Hit(Make<ChangeCameraZoom>(new Vector3(12, 1), 0, (_, z) => z.addToSize = 100f), red);
			Assert.Equal(level.Manager.LevelBounds.extents.y - 0.25f, cam.OrthoMinSize);
			Assert.Empty(EngineLoop.Errors);
		}

		// A red lever (refused by blue) moves the director's platforms once; a switch nudges its effect; a propeller hovers.
		[Fact]
		public void LeverDrivesPlatformsASwitchMovesItsEffectAndPropellersHover()
		{
			using var level = new LevelFixture(players: 2).Load();
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red), blue = level.Player(CharacterColor.Blue);
			// The platform starts at y 1 and the director moves it by 3 on y, so one pull should
			// bring it to 1 + 3 = 4.
			MechanizedPlatform platform = Make<MechanizedPlatform>(new Vector3(20, 1), 0, (_, p) => p.moveTime = 0.1f);
			var director = Make<MechanizedPlatformDirector>(new Vector3(20, 1), 0, (_, d) => (d.moveBy, d.connectedTo) = (new Vector3(0, 3, 0), new() { platform }));
			// The lever gets 1 as its integer argument, and colour child 1 is read as the red
			// lever below.
			Lever lever = Make<Lever>(new Vector3(15, 1), 1, (go, l) => { ColorChildren(go); (l.connectedTo, l.leverEvent) = (new() { director }, "event:/Lever"); });
			Transform fx = Make<MoveWhenSomebodySwitched>(new Vector3(0, 1), 0, (_, m) => m.velocity = new Vector3(60, 0, 0)).transform;
			PropellerHover hover = Make<PropellerHover>(new Vector3(30, 1), 0, (_, h) => (h.amount, h.speed) = (0.5f, 3f));
			EngineLoop.Frame();
			GameObject redLever = lever.GetComponent<ColorCoded>().colorCodedChildren[1], on = redLever.transform.Find("On").gameObject;
			Assert.True(on.activeSelf);

			// Blue's touch is refused: 30 frames later the platform is still at y 1 and the red On
			// child is still active.
			Hit(lever, blue);
			EngineLoop.Frames(30);
			Assert.Equal((1f, true), (platform.transform.position.y, on.activeSelf));
			// Two red hits switch the lever only once: On goes off, Off comes on, the Animator
			// enters Lever and the lever event plays exactly once.
			Hit(lever, red);
			Hit(lever, red);
			Assert.Equal((false, true), (on.activeSelf, redLever.transform.Find("Off").gameObject.activeSelf));
			Assert.Equal(Animator.StringToHash("Lever"), redLever.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
			Assert.Single(FMODUnity.RuntimeManager.OneShots, "event:/Lever");
			EngineLoop.Frames(60);
			// With moveTime 0.1, 60 frames let the platform settle at 4, within 0.05.
			Assert.InRange(platform.transform.position.y, 3.95f, 4.05f);

			Assert.Equal(0f, fx.position.x);
			// Player 1's Switch moves the effect from x 0 to x 1 within three frames.
			level.Input(1).PressButton("Switch");
			EngineLoop.Frames(3);
			Assert.Equal(1f, fx.position.x, 3);

			// Over 150 sampled frames, the hover with amount 0.5 around y 1 is expected to span
			// 0.5 to 1.5 after rounding to one decimal.
			float[] ys = Enumerable.Range(0, 150).Select(_ => { EngineLoop.Frame(); return hover.transform.position.y; }).ToArray();
			Assert.Equal((0.5f, 1.5f), ((float)Math.Round(ys.Min(), 1), (float)Math.Round(ys.Max(), 1)));
			Assert.Empty(EngineLoop.Errors);
		}

		// Colour and contact objects: a red springboard launches red only; a secret area fades while a live player stays in it;
		// the bonus area opens only for a team holding both gold trophies; a tutorial input trigger jumps its colour's
		// runner, and a switch trigger puts its colour in front whoever enters.
		[Fact]
		public void SpringboardsSecretsBonusAreaAndInputTriggersAnswerTheRightPlayers()
		{
			using var level = new LevelFixture(players: 2).Load();
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red), blue = level.Player(CharacterColor.Blue);
			ParticleSystem burst = Obj("Burst", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			Springboard spring = Make<Springboard>(new Vector3(10, 1), 1, (go, s) => { ColorChildren(go); (s.activationParticle, s.springEvent) = (burst, "event:/Spring"); });
			// Blue is not launched and the burst stays idle. Red then gets an upward speed of
			// exactly 8.5, the burst plays and the spring event sounds.
			Hit(spring, blue);
			Assert.True(blue.Controller.Speed.y < 1f && !burst.isPlaying);
			Hit(spring, red);
			Assert.Equal((8.5f, true), (red.Controller.Speed.y, burst.isPlaying));
			Assert.Contains("event:/Spring", FMODUnity.RuntimeManager.OneShots);

			SecretReveal secret = Make<SecretReveal>(new Vector3(40, 1), 0, null, typeof(SpriteRenderer));
			EngineLoop.Frame();
			// After one frame the secret's collider is 0.9 wide.
			Assert.Equal(0.9f, secret.GetComponent<BoxCollider2D>().size.x, 3);
			// Sends OnTriggerStay2D from the given character once per frame for the given number
			// of frames, then returns the sprite alpha rounded to two places. With 0 frames it
			// only reads the current alpha.
			float Alpha(Character stays, int frames)
			{
				for (int i = 0; i < frames; i++) { secret.SendMessage("OnTriggerStay2D", stays.GetComponent<Collider2D>()); EngineLoop.Frame(); }
				return (float)Math.Round(secret.GetComponent<SpriteRenderer>().color.a, 2);
			}
			// Blue staying 60 frames fades the secret to 0.15, and after 60 frames with no stay it
			// is back to 1.
			Assert.Equal(0.15f, Alpha(blue, 60));
			EngineLoop.Frames(60);
			Assert.Equal(1f, Alpha(blue, 0));

			// Each unlock gets its own level-completed, bonus-setup and sign objects, plus a
			// bonus-completed collider at x 600.
			BonusAreaUnlock Bonus()
			{
				GameObject end = Obj("BonusCompleted", null, typeof(BoxCollider2D));
				end.transform.position = new Vector3(600, 0, 0);
				return Make<BonusAreaUnlock>(new Vector3(380, 1), 0, (_, u) => (u.levelCompletedColliderObj, u.bonusSetupColliderObj, u.bonusCompletedCollider, u.bonusSign) =
					(Obj("LevelCompleted"), Obj("BonusSetup"), end.GetComponent<BoxCollider2D>(), Obj("BonusSign")));
			}
			// Closed is first touched before the trophies are held, and open only after.
			BonusAreaUnlock closed = Bonus(), open = Bonus();
			EngineLoop.Frame();
			// Closed stays shut even when touched again after both GotTrophy calls, so the outcome
			// is fixed on first contact.
			Hit(closed, red);
			level.Manager.GotTrophy(true, false);
			level.Manager.GotTrophy(false, false);
			Hit(closed, red);
			Assert.Equal((false, false, true), (closed.bonusSign.activeSelf, closed.bonusSetupColliderObj.activeSelf, closed.levelCompletedColliderObj.activeSelf));
			// Open, first touched with both trophies held, shows the sign and bonus setup, turns
			// off level completion and extends the level bounds to 591.5.
			Hit(open, red);
			Assert.Equal((true, true, false), (open.bonusSign.activeSelf, open.bonusSetupColliderObj.activeSelf, open.levelCompletedColliderObj.activeSelf));
			Assert.Equal(591.5f, level.Manager.LevelBounds.max.x);

			TriggerInput jump = Make<TriggerInput>(new Vector3(60, 1), 2, (_, t) => t.action = "Jump"), swap = Make<TriggerInput>(new Vector3(61, 1), 2, (_, t) => t.action = "Switch");
			EngineLoop.Frame();
			// Both runners enter the jump trigger but only blue jumps, so the trigger answers just
			// its colour's runner.
			Hit(jump, red);
			Hit(jump, blue);
			EngineLoop.Frame();
			Assert.Equal(CharacterStates.MovementStates.Jumping, blue.MovementState.CurrentState);
			Assert.NotEqual(CharacterStates.MovementStates.Jumping, red.MovementState.CurrentState);
			// Red entering the switch trigger still puts blue in front, so the trigger acts for
			// its colour, not for the runner that entered.
			Hit(swap, red);
			EngineLoop.Frames(3);
			Assert.Same(blue, level.Manager.pq[0]);

			// destroyed input triggers leave Rewired's input update
			var inputUpdate = typeof(Rewired.ReInput).GetField("InputSourceUpdateEvent", BindingFlags.NonPublic | BindingFlags.Static);
			// Counts the handlers on Rewired's private static InputSourceUpdateEvent through
			// reflection, taking a null delegate as 0.
			int Subscribers() => ((Delegate)inputUpdate.GetValue(null))?.GetInvocationList().Length ?? 0;
			int subscribers = Subscribers();
			// Destroy takes effect at the end of the frame, so a frame passes before the count
			// must drop by exactly 2, one per trigger.
			UnityEngine.Object.Destroy(jump.gameObject);
			UnityEngine.Object.Destroy(swap.gameObject);
			EngineLoop.Frame();
			Assert.Equal(subscribers - 2, Subscribers());
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
