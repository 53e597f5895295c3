using System;
using System.Linq;
using MoreMountains.CorgiEngine;
using TMPro;
using UnityEngine;
using Xunit;

namespace DalviBex.Joggernauts.Tests
{
	/// Job 25: level objects in the level scene, each doing its effect when a player's collider enters it.
	public class LevelObjectTests : EngineTest
	{
		/// A trigger object (box collider, more components) at x, built inactive with its fields set, then woken as the scene
		/// wakes it. Of colour pnum > 0: ColorCoded with one child a colour, each with "On" and "Off" children and an Animator.
		static T Add<T>(float x, Action<T> fields = null, uint pnum = 0, params Type[] more) where T : Component
		{
			GameObject go = LevelFixture.Obj(typeof(T).Name, null, more.Prepend(typeof(BoxCollider2D)).ToArray());
			go.SetActive(false);
			go.transform.position = new Vector3(x, 1, 0);
			if (pnum > 0)
			{
				var cc = go.AddComponent<ColorCoded>();
				(cc.pnum, cc.colorCodedAnimators, cc.colorCodedSprites) = (pnum, new RuntimeAnimatorController[0], new Sprite[0]);
				cc.colorCodedChildren = Enumerable.Range(0, 3).Select(i => LevelFixture.Obj("Color" + i, go.transform, typeof(Animator))).ToArray();
				cc.colorCodedChildren.ToList().ForEach(c => { LevelFixture.Obj("On", c.transform); LevelFixture.Obj("Off", c.transform); });
			}
			T c = go.AddComponent<T>();
			fields?.Invoke(c);
			go.SetActive(true);
			return c;
		}

		static void Hit(Component obj, Component player) => obj.SendMessage("OnTriggerEnter2D", player.GetComponent<BoxCollider2D>());

		// The coach speaks and pauses for a moment; triggers enable and disable objects (a time dialator among them),
		// play an animation once, move an object to its target, shake camera and pads, and reframe the camera.
		[Fact]
		public void TriggersSpeakEnableAnimateMoveShakeAndReframeTheCamera()
		{
			using var level = new LevelFixture(players: 2).Load();
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red);
			GameObject coach = LevelFixture.Obj("CoachManager");
			coach.SetActive(false);
			CoachManager cm = coach.AddComponent<CoachManager>();
			cm.coachCanvas = LevelFixture.Obj("Canvas", coach.transform, typeof(Canvas)).GetComponent<Canvas>();
			cm.coachCanvas.gameObject.SetActive(false);
			cm.coachText = LevelFixture.Obj("Text", cm.coachCanvas.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			coach.SetActive(true);

			TriggerCoachOverlaySay say = Add<TriggerCoachOverlaySay>(5, t => t.message = "Switch!");
			Hit(say, red);
			Assert.Equal((true, "Switch!", 0f), (cm.coachCanvas.gameObject.activeSelf, cm.coachText.text, Time.timeScale));
			Assert.True(EngineLoop.RunUntil(() => Time.timeScale == 1f, 120));
			Assert.False(cm.coachCanvas.gameObject.activeSelf);
			Hit(say, red);
			Assert.False(cm.coachCanvas.gameObject.activeSelf);

			GameObject door = LevelFixture.Obj("Door"), slowMo = LevelFixture.Obj("SlowMo"), gate = LevelFixture.Obj("Gate");
			slowMo.SetActive(false);
			slowMo.AddComponent<TimeDialator>().timeScale = 0.5f;
			LevelFixture.Obj("Sprite", gate.transform, typeof(Animator));
			Hit(Add<TriggerEnable>(6, t => (t.ObjectToChange, t.SetToState) = (door, EnableState.Disable)), red);
			Hit(Add<TriggerEnableMany>(7, t => (t.objectsToChange, t.SetToState) = (new[] { slowMo, null }, EnableState.Enable)), red);
			TriggerAnim anim = Add<TriggerAnim>(8, t => (t.ObjectToAnimate, t.ObjectsToAnimate, t.AnimationName) = (gate, new GameObject[0], "Open"));
			Hit(anim, red);
			anim.AnimationName = "Close";
			Hit(anim, red);
			EngineLoop.Frame();
			Assert.Equal((false, true, 0.5f), (door.activeSelf, slowMo.activeSelf, Time.timeScale));
			Assert.Equal(Animator.StringToHash("Open"), gate.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);

			Transform a = LevelFixture.Obj("A").transform, b = LevelFixture.Obj("B").transform;
			b.position = new Vector3(20, 5, 0);
			TriggerMoveAtoB move = Add<TriggerMoveAtoB>(9, t => (t.objectA, t.objectB, t.duration) = (a, b, 0.1f));
			EngineLoop.Frames(5);
			Assert.Equal(Vector3.zero, a.position);
			Hit(move, red);
			EngineLoop.Frames(120);
			Assert.True(Vector3.Distance(a.position, b.position) < 0.1f);

			JoggernautsCameraController cam = level.Camera;
			float y = cam.transform.position.y, min = cam.OrthoMinSize;
			Hit(Add<TriggerShake>(10, t => t.duration = 0.5f), red);
			Assert.All(Rewired.ReInput.controllers.Joysticks, j => Assert.Equal(0.5f, j.vibrationLevels[0]));
			Assert.Contains(Enumerable.Range(0, 10).Select(_ => { EngineLoop.Frame(); return cam.transform.position.y; }), v => Math.Abs(v - y) > 0.01f);

			EngineLoop.Frames(120);
			y = cam.transform.position.y;
			Hit(Add<ChangeCameraCenterOffset>(13, c => (c.cameraController, c.offset) = (cam, new Vector3(9, 4, 0))), red);
			EngineLoop.Frames(240);
			Assert.InRange(cam.transform.position.y - y, 3.5f, 4.5f);

			Hit(Add<ChangeCameraZoom>(11, z => (z.addToSize, z.multiplyOutDamp) = (3f, 2f)), red);
			Assert.Equal((min + 3f, 0.4f), (cam.OrthoMinSize, cam.zoomOutDampTime));
			Hit(Add<ChangeCameraZoom>(12, z => z.addToSize = 100f), red);
			Assert.Equal(level.Manager.LevelBounds.extents.y - 0.25f, cam.OrthoMinSize);
			Assert.Empty(EngineLoop.Errors);
		}

		// A red lever (refused by blue) moves the director's platforms once; a switch nudges its effect; a propeller hovers.
		[Fact]
		public void LeverDrivesPlatformsASwitchMovesItsEffectAndPropellersHover()
		{
			using var level = new LevelFixture(players: 2).Load();
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red), blue = level.Player(CharacterColor.Blue);
			MechanizedPlatform platform = Add<MechanizedPlatform>(20, p => p.moveTime = 0.1f);
			var director = Add<MechanizedPlatformDirector>(20, d => (d.moveBy, d.connectedTo) = (new Vector3(0, 3, 0), new() { platform }));
			Lever lever = Add<Lever>(15, l => (l.connectedTo, l.leverEvent) = (new() { director }, "event:/Lever"), pnum: 1);
			Transform fx = Add<MoveWhenSomebodySwitched>(0, m => m.velocity = new Vector3(60, 0, 0)).transform;
			PropellerHover hover = Add<PropellerHover>(30, h => (h.amount, h.speed) = (0.5f, 3f));
			EngineLoop.Frame();
			GameObject redLever = lever.GetComponent<ColorCoded>().colorCodedChildren[1], on = redLever.transform.Find("On").gameObject;
			Assert.True(on.activeSelf);

			Hit(lever, blue);
			EngineLoop.Frames(30);
			Assert.Equal((1f, true), (platform.transform.position.y, on.activeSelf));
			Hit(lever, red);
			Hit(lever, red);
			Assert.Equal((false, true), (on.activeSelf, redLever.transform.Find("Off").gameObject.activeSelf));
			Assert.Equal(Animator.StringToHash("Lever"), redLever.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
			Assert.Single(FMODUnity.RuntimeManager.OneShots, "event:/Lever");
			EngineLoop.Frames(60);
			Assert.InRange(platform.transform.position.y, 3.95f, 4.05f);

			Assert.Equal(0f, fx.position.x);
			level.Input(1).PressButton("Switch");
			EngineLoop.Frames(3);
			Assert.Equal(1f, fx.position.x, 3);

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
			ParticleSystem burst = LevelFixture.Obj("Burst", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			Springboard spring = Add<Springboard>(10, s => (s.activationParticle, s.springEvent) = (burst, "event:/Spring"), 1);
			Hit(spring, blue);
			Assert.True(blue.Controller.Speed.y < 1f && !burst.isPlaying);
			Hit(spring, red);
			Assert.Equal((8.5f, true), (red.Controller.Speed.y, burst.isPlaying));
			Assert.Contains("event:/Spring", FMODUnity.RuntimeManager.OneShots);

			SecretReveal secret = Add<SecretReveal>(40, null, 0, typeof(SpriteRenderer));
			EngineLoop.Frame();
			Assert.Equal(0.9f, secret.GetComponent<BoxCollider2D>().size.x, 3);
			float Alpha(Character stays, int frames)
			{
				for (int i = 0; i < frames; i++) { secret.SendMessage("OnTriggerStay2D", stays.GetComponent<Collider2D>()); EngineLoop.Frame(); }
				return (float)Math.Round(secret.GetComponent<SpriteRenderer>().color.a, 2);
			}
			Assert.Equal(0.15f, Alpha(blue, 60));
			EngineLoop.Frames(60);
			Assert.Equal(1f, Alpha(blue, 0));

			BonusAreaUnlock Bonus()
			{
				GameObject end = LevelFixture.Obj("BonusCompleted", null, typeof(BoxCollider2D));
				end.transform.position = new Vector3(600, 0, 0);
				return Add<BonusAreaUnlock>(380, u => (u.levelCompletedColliderObj, u.bonusSetupColliderObj, u.bonusCompletedCollider, u.bonusSign) =
					(LevelFixture.Obj("LevelCompleted"), LevelFixture.Obj("BonusSetup"), end.GetComponent<BoxCollider2D>(), LevelFixture.Obj("BonusSign")));
			}
			BonusAreaUnlock closed = Bonus(), open = Bonus();
			EngineLoop.Frame();
			Hit(closed, red);
			level.Manager.GotTrophy(true, false);
			level.Manager.GotTrophy(false, false);
			Hit(closed, red);
			Assert.Equal((false, false, true), (closed.bonusSign.activeSelf, closed.bonusSetupColliderObj.activeSelf, closed.levelCompletedColliderObj.activeSelf));
			Hit(open, red);
			Assert.Equal((true, true, false), (open.bonusSign.activeSelf, open.bonusSetupColliderObj.activeSelf, open.levelCompletedColliderObj.activeSelf));
			Assert.Equal(591.5f, level.Manager.LevelBounds.max.x);

			TriggerInput jump = Add<TriggerInput>(60, t => t.action = "Jump", 2), swap = Add<TriggerInput>(61, t => t.action = "Switch", 2);
			EngineLoop.Frame();
			Hit(jump, red);
			Hit(jump, blue);
			EngineLoop.Frame();
			Assert.Equal(CharacterStates.MovementStates.Jumping, blue.MovementState.CurrentState);
			Assert.NotEqual(CharacterStates.MovementStates.Jumping, red.MovementState.CurrentState);
			Hit(swap, red);
			EngineLoop.Frames(3);
			Assert.Same(blue, level.Manager.pq[0]);
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
