/*
 * Drives the tutorial coach in the tutorial level: a trigger that shows a coloured speech line and
 * freezes time until read, an overlay line that pauses the level, the coach turning mad on a
 * death, and a key chain shown once any save slot has unlocked secret trophies. TutorialCoach
 * builds the coach, speech bubble and handler objects that the triggers need. Each level test sets
 * isTutorial before the manager wakes, which keeps input off until the intro ends.
 */
using System.Linq;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using Xunit;
using static DalviBex.Joggernauts.Tests.LevelFixture;

namespace DalviBex.Joggernauts.Tests
{
	public class TutorialTests : EngineTest
	{
		/// <summary>
		/// Text colours for the players; the blue player's line is expected in Color.blue from this
		/// table.
		/// </summary>
		static readonly Color[] Colors = { Color.white, Color.red, Color.blue, Color.yellow, Color.clear, Color.white, Color.black };

		/// <summary>The tutorial scene's coach (emotion unit), its speech bubble and the tutorial handler.</summary>
		static (TutorialCoachSpeech, TutorialWithCoachHandler) TutorialCoach()
		{
			// Two emotions, default and mad; the mad one has a sound that plays on entering it.
			CoachEmotionUnit ceu = Scene<CoachEmotionUnit>(c =>
			{
				c.emotionAnimator = c.gameObject.AddComponent<Animator>();
				c.emotions = new[]
				{
					new CoachEmotions { emoticon = ":)", emotion = CoachEmotion.Default },
					new CoachEmotions { emoticon = ">:[", emotion = CoachEmotion.Mad, emotionEvent = "event:/Coach/Mad" },
				};
			});

			var speech = Obj("CoachSpeech", null, typeof(TutorialCoachSpeech)).GetComponent<TutorialCoachSpeech>();
			speech.coachEmotionUnit = ceu;
			speech.bubble = Obj("Bubble", speech.transform);
			speech.bubble.SetActive(false);
			speech.speechText = Obj("Text", speech.bubble.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			speech.playerColors = Colors;
			speech.keysParent = Obj("Keys", speech.transform);
			speech.keysText = Obj("KeysText", speech.keysParent.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			speech.jumpHintSinglePlayer = Obj("JumpHint1P", speech.transform);
			speech.jumpHintMultiplayer = Obj("JumpHintMP", speech.transform);

			var handler = Obj("TutorialHandler", null, typeof(TutorialWithCoachHandler)).GetComponent<TutorialWithCoachHandler>();
			// Stays inactive until a freezing line turns it on.
			handler.freezeSnapshotHack = Obj("FreezeSnapshot");
			handler.freezeSnapshotHack.SetActive(false);
			return (speech, handler);
		}

		[Fact]
		public void CoachSaysTheLineInThePlayersColourFreezesAndInputIsOnAfterTheIntro()
		{
			using var level = new LevelFixture(players: 2, level: LevelID.W1_0100);
			// isTutorial must be set before Awake, and players are expected to start without
			// input.
			level.BeforeAwake = l => l.Manager.isTutorial = true;
			level.Load();
			Assert.All(level.Manager.Players.Cast<JoggernautsPlayableCharacter>(), p => Assert.False(p.PlayerInput.AcceptInput));

			(TutorialCoachSpeech speech, TutorialWithCoachHandler handler) = TutorialCoach();
			// All four flags are set on the trigger, and the test expects coloured text, a
			// timeScale of 0 and a camera pan after the line ends.
			TriggerTutorialCoach trigger = Make<TriggerTutorialCoach>(Vector3.zero, (uint)CharacterColor.Blue, (_, t) =>
			{
				(t.coach, t.tutorialSpeech, t.lznKeyMultiplayer, t.duration) = (speech.coachEmotionUnit.gameObject, speech, "coach_world1_info", 5f);
				t.inUnscaledTime = t.useColor = t.freeze = t.panToGoalAfter = true;
			});
			EngineLoop.Frame();

			JoggernautsPlayableCharacter blue = level.Player(CharacterColor.Blue);
			Hit(trigger, blue);
			Assert.True(speech.bubble.activeSelf);
			Assert.Equal(PersistentSingleton<LocalizationAndPlatform>.Instance.LocalizedString("coach_world1_info"), speech.speechText.text);
			Assert.Equal(Color.blue, speech.speechText.color);
			Assert.True(speech.coachEmotionUnit.emotionAnimator.GetBool("Talking"));
			Assert.True(handler.freezeSnapshotHack.activeSelf);
			Assert.Equal(0f, Time.timeScale);

			// a press within the first second is ignored; later it ends the line and the camera pans to the goal
			level.Input(0).PressButton(RwAction.UISubmit);
			EngineLoop.Frames(2);
			Assert.True(speech.bubble.activeSelf);
			// After 60 frames, past the first second, the same press closes the line.
			EngineLoop.Frames(60);
			level.Input(0).PressButton(RwAction.UISubmit);
			EngineLoop.Frames(2);
			Assert.False(speech.bubble.activeSelf);
			Assert.False(level.Camera.Track);
			// Camera tracking is off while the camera pans right past x 399; the post-intro state
			// then restores tracking, time and input.
			Assert.True(EngineLoop.RunUntil(() => level.Camera.transform.position.x > 399f, 200));
			Assert.True(EngineLoop.RunUntil(() => level.GameManager.InTutorialPostIntro, 300));

			Assert.True(level.Camera.Track);
			Assert.False(handler.freezeSnapshotHack.activeSelf);
			Assert.Equal(1f, Time.timeScale);
			Assert.All(level.Manager.Players.Cast<JoggernautsPlayableCharacter>(), p => Assert.True(p.PlayerInput.AcceptInput));
			level.Input(1).PressButton("Jump");
			EngineLoop.Frame();
			// Blue's pad is input 1, and its jump lifts blue.
			Assert.True(blue.Controller.Speed.y > 5f);

			// the trigger speaks once only
			Hit(trigger, blue);
			Assert.False(speech.bubble.activeSelf);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void OverlayLinePausesTheLevelOnceUntilReadAndADeathMakesTheCoachMad()
		{
			using var level = new LevelFixture(players: 2, level: LevelID.W1_0100);
			level.BeforeAwake = l => l.Manager.isTutorial = true;
			level.Load();
			(TutorialCoachSpeech speech, _) = TutorialCoach();
			CoachManager cm = Coach();
			var say = Make<TriggerCoachOverlaySay>(Vector3.zero, 0, (_, t) => t.message = "Switch now!");
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red);

			Hit(say, red);
			Assert.True(cm.coachCanvas.gameObject.activeSelf);
			Assert.Equal("Switch now!", cm.coachText.text);
			// Red's x is kept to show that the level stays paused while the overlay is up.
			float x = red.transform.position.x;
			EngineLoop.Frames(30);
			level.Input(1).PressButton(RwAction.UISubmit); // too soon: ignored
			EngineLoop.Frames(90);
			Assert.True(level.GameManager.Paused);
			Assert.True(cm.coachCanvas.gameObject.activeSelf);
			Assert.Equal(x, red.transform.position.x);
			// After the wait, Cancel closes the overlay and unpauses.
			level.Input(1).PressButton(RwAction.UICancel);
			EngineLoop.Frame();
			Assert.False(cm.coachCanvas.gameObject.activeSelf);
			Assert.False(level.GameManager.Paused);
			Assert.Equal(1f, Time.timeScale);
			// A second touch shows nothing, because the line is said only once.
			Hit(say, red);
			Assert.False(cm.coachCanvas.gameObject.activeSelf);

			// A death sets the mad emotion number and plays its sound.
			level.Manager.KillPlayer(red);
			Assert.Equal((int)CoachEmotion.Mad, speech.coachEmotionUnit.emotionAnimator.GetInteger("Emotion"));
			Assert.Contains("event:/Coach/Mad", FMODUnity.RuntimeManager.OneShots);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void CoachKeyChainShowsTheKeyOnceAnySlotHasSecretTrophiesExceptInTheIntro()
		{
			// Builds a fresh key chain on each call, so each one reads the save flags as they are
			// at that moment.
			GameObject Chain() => Scene<CoachKeyChain>(chain =>
			{
				chain.heGotKeyYouDont = Obj("NoKey", chain.transform);
				chain.okFineYouHaveKey = Obj("Key", chain.transform);
				chain.okFineYouHaveKey.SetActive(false);
			}).gameObject;
			Assert.False(Chain().transform.Find("Key").gameObject.activeSelf);
			// Only slot 2 has the flag, yet the key shows: any slot counts.
			MenuPersistentData.Instance.FullSaveFile.slots[2].storyProgress.hasUnlockedSecretTrophies = true;
			GameObject shown = Chain();
			Assert.True(shown.transform.Find("Key").gameObject.activeSelf);
			Assert.False(shown.transform.Find("NoKey").gameObject.activeSelf);

			// In the intro scene the key stays hidden whatever the save says.
			UnityEngine.SceneManagement.SceneManager.LoadScene(SceneName.Story210_intro.ToString());
			EngineLoop.Frame();
			Assert.False(Chain().transform.Find("Key").gameObject.activeSelf);
		}
	}
}
