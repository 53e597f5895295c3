using System.Linq;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DalviBex.Joggernauts.Tests
{
	public class TutorialTests : EngineTest
	{
		static readonly Color[] Colors = { Color.white, Color.red, Color.blue, Color.yellow, Color.clear, Color.white, Color.black };

		/// <summary>The tutorial scene's coach (emotion unit), its speech bubble and the tutorial handler.</summary>
		static (TutorialCoachSpeech, TutorialWithCoachHandler) Coach()
		{
			GameObject coach = LevelFixture.Obj("Coach", null, typeof(Animator));
			coach.SetActive(false);
			CoachEmotionUnit ceu = coach.AddComponent<CoachEmotionUnit>();
			ceu.emotionAnimator = coach.GetComponent<Animator>();
			ceu.emotions = new[]
			{
				new CoachEmotions { emoticon = ":)", emotion = CoachEmotion.Default },
				new CoachEmotions { emoticon = ">:[", emotion = CoachEmotion.Mad, emotionEvent = "event:/Coach/Mad" },
			};
			coach.SetActive(true);

			var speech = LevelFixture.Obj("CoachSpeech", null, typeof(TutorialCoachSpeech)).GetComponent<TutorialCoachSpeech>();
			speech.coachEmotionUnit = ceu;
			speech.bubble = LevelFixture.Obj("Bubble", speech.transform);
			speech.bubble.SetActive(false);
			speech.speechText = LevelFixture.Obj("Text", speech.bubble.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			speech.playerColors = Colors;
			speech.keysParent = LevelFixture.Obj("Keys", speech.transform);
			speech.keysText = LevelFixture.Obj("KeysText", speech.keysParent.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			speech.jumpHintSinglePlayer = LevelFixture.Obj("JumpHint1P", speech.transform);
			speech.jumpHintMultiplayer = LevelFixture.Obj("JumpHintMP", speech.transform);

			var handler = LevelFixture.Obj("TutorialHandler", null, typeof(TutorialWithCoachHandler)).GetComponent<TutorialWithCoachHandler>();
			handler.freezeSnapshotHack = LevelFixture.Obj("FreezeSnapshot");
			handler.freezeSnapshotHack.SetActive(false);
			return (speech, handler);
		}

		[Fact]
		public void CoachSaysTheLineInThePlayersColourFreezesAndInputIsOnAfterTheIntro()
		{
			using var level = new LevelFixture(players: 2, level: LevelID.W1_0100);
			level.BeforeAwake = l => l.Manager.isTutorial = true;
			level.Load();
			Assert.All(level.Manager.Players.Cast<JoggernautsPlayableCharacter>(), p => Assert.False(p.PlayerInput.AcceptInput));

			(TutorialCoachSpeech speech, TutorialWithCoachHandler handler) = Coach();
			GameObject go = LevelFixture.Obj("CoachTrigger", null, typeof(BoxCollider2D));
			go.SetActive(false);
			ColorCoded cc = go.AddComponent<ColorCoded>();
			(cc.pnum, cc.colorCodedAnimators, cc.colorCodedSprites, cc.colorCodedChildren) = ((uint)CharacterColor.Blue, new RuntimeAnimatorController[0], new Sprite[0], new GameObject[0]);
			var trigger = go.AddComponent<TriggerTutorialCoach>();
			trigger.coach = speech.coachEmotionUnit.gameObject;
			trigger.tutorialSpeech = speech;
			trigger.lznKeyMultiplayer = "coach_world1_info";
			trigger.duration = 5f;
			trigger.inUnscaledTime = trigger.useColor = trigger.freeze = trigger.panToGoalAfter = true;
			go.SetActive(true);
			EngineLoop.Frame();

			JoggernautsPlayableCharacter blue = level.Player(CharacterColor.Blue);
			go.SendMessage("OnTriggerEnter2D", blue.GetComponent<Collider2D>());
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
			EngineLoop.Frames(60);
			level.Input(0).PressButton(RwAction.UISubmit);
			EngineLoop.Frames(2);
			Assert.False(speech.bubble.activeSelf);
			Assert.False(level.Camera.Track);
			Assert.True(EngineLoop.RunUntil(() => level.Camera.transform.position.x > 399f, 200));
			Assert.True(EngineLoop.RunUntil(() => level.GameManager.InTutorialPostIntro, 300));

			Assert.True(level.Camera.Track);
			Assert.False(handler.freezeSnapshotHack.activeSelf);
			Assert.Equal(1f, Time.timeScale);
			Assert.All(level.Manager.Players.Cast<JoggernautsPlayableCharacter>(), p => Assert.True(p.PlayerInput.AcceptInput));
			level.Input(1).PressButton("Jump");
			EngineLoop.Frame();
			Assert.True(blue.Controller.Speed.y > 5f);

			// the trigger speaks once only
			go.SendMessage("OnTriggerEnter2D", blue.GetComponent<Collider2D>());
			Assert.False(speech.bubble.activeSelf);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void OverlayLinePausesTheLevelOnceUntilReadAndADeathMakesTheCoachMad()
		{
			using var level = new LevelFixture(players: 2, level: LevelID.W1_0100);
			level.BeforeAwake = l => l.Manager.isTutorial = true;
			level.Load();
			(TutorialCoachSpeech speech, _) = Coach();
			var cm = LevelFixture.Obj("CoachManager", null, typeof(CoachManager)).GetComponent<CoachManager>();
			cm.coachCanvas = LevelFixture.Obj("CoachCanvas", cm.transform, typeof(Canvas)).GetComponent<Canvas>();
			cm.coachCanvas.gameObject.SetActive(false);
			cm.coachText = LevelFixture.Obj("Text", cm.coachCanvas.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			var say = LevelFixture.Obj("Say", null, typeof(BoxCollider2D), typeof(TriggerCoachOverlaySay)).GetComponent<TriggerCoachOverlaySay>();
			say.message = "Switch now!";
			JoggernautsPlayableCharacter red = level.Player(CharacterColor.Red);

			say.SendMessage("OnTriggerEnter2D", red.GetComponent<Collider2D>());
			Assert.True(cm.coachCanvas.gameObject.activeSelf);
			Assert.Equal("Switch now!", cm.coachText.text);
			float x = red.transform.position.x;
			EngineLoop.Frames(30);
			Assert.True(level.GameManager.Paused);
			Assert.Equal(x, red.transform.position.x);
			EngineLoop.Frames(20);
			Assert.False(cm.coachCanvas.gameObject.activeSelf);
			Assert.False(level.GameManager.Paused);
			Assert.Equal(1f, Time.timeScale);
			say.SendMessage("OnTriggerEnter2D", red.GetComponent<Collider2D>());
			Assert.False(cm.coachCanvas.gameObject.activeSelf);

			level.Manager.KillPlayer(red);
			Assert.Equal((int)CoachEmotion.Mad, speech.coachEmotionUnit.emotionAnimator.GetInteger("Emotion"));
			Assert.Contains("event:/Coach/Mad", FMODUnity.RuntimeManager.OneShots);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void CoachKeyChainShowsTheKeyOnceAnySlotHasSecretTrophiesExceptInTheIntro()
		{
			GameObject Chain()
			{
				GameObject go = LevelFixture.Obj("KeyChain");
				go.SetActive(false);
				CoachKeyChain chain = go.AddComponent<CoachKeyChain>();
				chain.heGotKeyYouDont = LevelFixture.Obj("NoKey", go.transform);
				chain.okFineYouHaveKey = LevelFixture.Obj("Key", go.transform);
				chain.okFineYouHaveKey.SetActive(false);
				go.SetActive(true);
				return go;
			}
			Assert.False(Chain().transform.Find("Key").gameObject.activeSelf);
			MenuPersistentData.Instance.FullSaveFile.slots[2].storyProgress.hasUnlockedSecretTrophies = true;
			GameObject shown = Chain();
			Assert.True(shown.transform.Find("Key").gameObject.activeSelf);
			Assert.False(shown.transform.Find("NoKey").gameObject.activeSelf);

			UnityEngine.SceneManagement.SceneManager.LoadScene(SceneName.Story210_intro.ToString());
			EngineLoop.Frame();
			Assert.False(Chain().transform.Find("Key").gameObject.activeSelf);
		}
	}
}
