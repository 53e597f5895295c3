using System;
using System.Linq;
using System.Reflection;
using Object = UnityEngine.Object;
using MoreMountains.CorgiEngine;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DalviBex.Joggernauts.Tests
{
	/// <summary>
	/// A level scene as the game holds it, run through the project's own classes.
	/// <code>
	/// using var level = new LevelFixture(players: 2, hearts: 3, speed: 1f);  // save slot, team, prefabs; level scene queued
	/// level.BeforeAwake = l => ...;   // optional: add level objects to the scene before the level manager wakes
	/// level.Load();                   // frames until the whole team has spawned (Start ran)
	/// level.Manager / Gui / Camera / GameManager / Team / Session; level.Player(CharacterColor.Blue);
	/// level.Input(0) = Rewired player of team member 0 (PressButton("Jump")); level.Prefab(CharacterID.C_Fish)
	/// </code>
	/// The team joins through JoggernautsTeam.AddMemberForJoystick (one pad each, Rewired "Player1".."Player4"),
	/// colours and characters in the game's default order; players: 1 makes a single-player (two-runner) team.
	/// Every load of the level's scene (a restart too) builds the scene again; Builds counts them.
	/// Prefabs are kept active under an inactive DontDestroyOnLoad holder, as assets outside the scene.
	/// Characters are on layer "Player" and run on Ground (a wide box on layer "Platforms", top at y 0) from
	/// LevelStart/SpawnPoint at (0, 1); level bounds x -50..450, y -20..40.
	/// </summary>
	public class LevelFixture : IDisposable
	{
		public readonly LevelID LevelId;
		public readonly string SceneName;
		public readonly Transform PrefabHolder;
		public readonly JoggernautsPlayableCharacter TesterPrefab;
		public static int PlatformsLayer => LayerMask.NameToLayer("Platforms");
		public Action<LevelFixture> BeforeAwake;
		public GameObject Ground;
		public int Builds;

		public JoggernautsLevelManager Manager;
		public JoggernautsGUIManager Gui;
		public JoggernautsCameraController Camera;
		public JoggernautsGameManager GameManager => JoggernautsGameManager.JogInstance;
		public JoggernautsTeam Team => GameManager.GetTeamAtIndex(0);
		public TeamPlaySession Session => TeamPlaySession.Teams[0];
		public MenuPersistentData Save => MenuPersistentData.Instance;

		public LevelFixture(int players = 2, LevelID level = LevelID.W1_0101, int hearts = 5, float speed = 1f, int slot = 0, bool load = true)
		{
			// statics that outlive a test
			TeamPlaySession.Teams = new[] { new TeamPlaySession(), new TeamPlaySession() };
			ClearStatic(typeof(JoggernautsLevelManager), "_tempInstances");
			ClearStatic(typeof(JoggernautsCameraController), "_tempInstances");
			ClearStatic(typeof(Trophy), "_tempInstances");
			ClearStatic(typeof(Trophy), "_saveDataThisFrame");

			// first scene and the persistent singletons
			new GameObject("JoggernautsStoryInfo").AddComponent<JoggernautsStoryInfo>();
			new GameObject("GameManager").AddComponent<JoggernautsGameManager>();
			var holder = new GameObject("Prefabs");
			holder.SetActive(false);
			Object.DontDestroyOnLoad(holder);
			PrefabHolder = holder.transform;
			new GameObject("PersistentPlayablePrefabs").AddComponent<PersistentPlayablePrefabs>().allPlayablePrefabs =
				JoggernautsCharacterInfo.Characters().Select(id => MakeCharacterPrefab(id, true)).ToArray();
			TesterPrefab = MakeCharacterPrefab(CharacterID.C_None, false);

			// save slot with its modifiers, story mode, the level chosen
			Save.SetupForSaveSlotAtIndex(slot);
			JoggernautsSaveModifiersData mods = Save.CurrentModifiersData();
			mods.GetCurrentValues().numberOfHearts = hearts;
			mods.GetCurrentValues().gameSpeed = speed;
			Save.SaveModifierData(mods);
			Save.currentMode = GameMode.Story;
			Save.currentLevelID = LevelId = level;
			Save.SetupLevelSaveDataForLevel(level);

			// the team: one pad a player, joined in turn, then finalized
			for (int i = 0; i < players; i++)
			{
				Rewired.ReInput.controllers.ConnectJoystick("Xbox Controller", i);
				Team.AddMemberForJoystick(i, JoystickType.ProOrPC, "Player" + (i + 1));
			}
			Team.FinalizeJoystickMemberAssignments();

			// as the loading screen does (load: false leaves the loading to the game, e.g. the attract demo)
			SceneName = JoggernautsStoryInfo.LevelLookup[level].sceneName;
			SceneManager.sceneLoaded += OnSceneLoaded;
			if (!load) { return; }
			GameManager.BeforeEnterLevel();
			SceneManager.LoadScene(SceneName);
		}

		/// <summary>Runs frames until the scene is built and every runner has spawned.</summary>
		public LevelFixture Load(int maxFrames = 120)
		{
			int expected = Team.ActiveMembersCount();
			int builds = Builds;
			if (!EngineLoop.RunUntil(() => Builds > builds && Manager.CurrentSpawnedAndAliveCount == expected, maxFrames))
			{
				throw new InvalidOperationException("level did not spawn its team; errors: " + string.Join("; ", EngineLoop.Errors));
			}
			return this;
		}

		public void Dispose() => SceneManager.sceneLoaded -= OnSceneLoaded;

		public JoggernautsPlayableCharacter Player(CharacterColor color) => Manager.playerChars[(int)color];
		public Rewired.Player Input(int memberIndex) => Rewired.ReInput.players.GetPlayer(Team.MemberAtIndex(memberIndex).rewiredPlayerInputName);
		public JoggernautsPlayableCharacter Prefab(CharacterID id) => PersistentPlayablePrefabs.Instance.PrefabForCharacterId(id);

		/// <summary>A GameObject under parent (or at the scene root), with the given components added.</summary>
		public static GameObject Obj(string name, Transform parent = null, params Type[] components)
		{
			var go = new GameObject(name);
			if (parent != null) { go.transform.SetParent(parent, false); }
			foreach (Type t in components) { go.AddComponent(t); }
			return go;
		}

		/// <summary>A level object at position as its prefab holds it: box collider, the more components, and of colour pnum > 0
		/// ColorCoded (no colour children); built inactive, fields set, then woken as the scene wakes it.</summary>
		public static T Make<T>(Vector3 position, uint pnum = 0, Action<GameObject, T> fields = null, params Type[] more) where T : Component
		{
			GameObject go = Obj(typeof(T).Name, null, more.Prepend(typeof(BoxCollider2D)).ToArray());
			go.SetActive(false);
			go.transform.position = position;
			if (pnum > 0)
			{
				var cc = go.AddComponent<ColorCoded>();
				(cc.pnum, cc.colorCodedAnimators, cc.colorCodedSprites, cc.colorCodedChildren) = (pnum, new RuntimeAnimatorController[0], new Sprite[0], new GameObject[0]);
			}
			return EngineTest.Scene<T>(c => fields?.Invoke(go, c), go);
		}

		/// A trophy (tagged, "Shine" and "Sprite" children, Animator), locked by the given bubbles if any.
		public static T Trophy<T>(float x, params KeyBubble[] bubbles) where T : Trophy => Make<T>(new Vector3(x, 2), 0, (go, t) =>
		{
			go.tag = "Trophy";
			Obj("Shine", go.transform, typeof(SpriteRenderer));
			Obj("Sprite", go.transform, typeof(SpriteRenderer));
			if (bubbles.Length > 0) { go.AddComponent<Bubbleable>().bubbles = bubbles.ToList(); }
		}, typeof(Animator));

		/// The level's coach manager: its canvas (hidden) with the text, head, mouse blocker and continue button.
		public static CoachManager Coach() => EngineTest.Scene<CoachManager>(c =>
		{
			c.coachCanvas = Obj("Canvas", c.transform, typeof(Canvas)).GetComponent<Canvas>();
			c.coachCanvas.gameObject.SetActive(false);
			Transform canvas = c.coachCanvas.transform;
			c.coachText = Obj("Text", canvas, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			c.coachHead = Obj("Head", canvas, typeof(Image)).GetComponent<Image>();
			(c.blockMouse, c.continueBtn) = (Obj("BlockMouse", canvas), Obj("Continue", canvas));
		});

		/// A player's body entering obj's trigger.
		public static void Hit(Component obj, Component player) => obj.SendMessage("OnTriggerEnter2D", player.GetComponent<BoxCollider2D>());

		public static CharacterStates.CharacterConditions Condition(Character c) => c.ConditionState.CurrentState;

		/// <summary>An inactive AI creature of colour pnum in the level scene: "Sprite" child (index 0), inactive
		/// "DeathMask" child (SpriteMask), box collider, Animator, JoggernautsController, JoggernautsCharacter.
		/// Add its ability (e.g. KillWrongColor, deathMask = transform.Find("DeathMask")), then SetActive(true).</summary>
		public static GameObject Creature(string name, uint pnum, Vector3 position)
		{
			var go = Obj(name);
			go.SetActive(false);
			go.layer = LayerMask.NameToLayer("Enemies");
			go.transform.position = position;
			Obj("Sprite", go.transform, typeof(SpriteRenderer));
			Obj("DeathMask", go.transform, typeof(SpriteMask)).SetActive(false);
			go.AddComponent<BoxCollider2D>();
			go.AddComponent<Animator>();
			go.AddComponent<JoggernautsController>();
			go.AddComponent<JoggernautsCharacter>().pnum = pnum;
			return go;
		}

		static void ClearStatic(Type type, string field) => type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

		void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (scene.name != SceneName) { return; }
			var cam = Obj("MainCamera");
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 0, -10);
			Obj("Camera", cam.transform, typeof(UnityEngine.Camera));
			Camera = cam.AddComponent<JoggernautsCameraController>();

			var lm = Obj("LevelManager");
			lm.tag = "LevelManager";
			lm.SetActive(false);
			Manager = lm.AddComponent<JoggernautsLevelManager>();
			Manager.spawnTester = TesterPrefab;
			Manager.levelStart = Obj("LevelStart");
			Obj("SpawnPoint", Manager.levelStart.transform).transform.position = new Vector3(0, 1, 0);
			Manager.levelEnd = Obj("LevelEnd");
			Manager.levelEnd.transform.position = new Vector3(400, 0, 0);
			Manager.checkPointDroids = new GameObject[0];
			Manager.backgroundMusicEvent = "event:/Music/" + SceneName;
			Manager.LevelBounds = new Bounds(new Vector3(200, 10, 0), new Vector3(500, 60, 0));

			Ground = Obj("Ground", null, typeof(BoxCollider2D));
			Ground.layer = PlatformsLayer;
			Ground.transform.position = new Vector3(200, -5, 0);
			Ground.GetComponent<BoxCollider2D>().size = new Vector2(500, 10);

			var gui = Obj("GUIManager");
			gui.SetActive(false);
			Gui = gui.AddComponent<JoggernautsGUIManager>();
			Gui.Fader = Obj("Fader", gui.transform, typeof(Image)).GetComponent<Image>();
			Gui.LevelText = Obj("LevelName", gui.transform, typeof(Text)).GetComponent<Text>();
			Gui.hudGroup = Obj("HUD", gui.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			Transform hud = Gui.hudGroup.transform;
			Gui.heartsHUD = Obj("Hearts", hud, typeof(HeartsHUD)).GetComponent<HeartsHUD>();
			Gui.heartsHUD.fullHeart = new Sprite { name = "heart-full" };
			Gui.heartsHUD.emptyHeart = new Sprite { name = "heart-empty" };
			Gui.heartsHUD.teamRiskHeart = new Sprite { name = "heart-risk" };
			Gui.heartsHUD.heartSlots = Images(Gui.heartsHUD.transform, "Heart", 5);
			Gui.orbsHUD = Obj("Orbs", hud, typeof(OrbsHUD)).GetComponent<OrbsHUD>();
			Gui.orbsHUD.countText = Obj("Count", Gui.orbsHUD.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			TrophiesHUD trophies = Gui.trophiesHUD = Obj("Trophies", hud, typeof(TrophiesHUD)).GetComponent<TrophiesHUD>();
			trophies.fullTrophy = new Sprite { name = "trophy-full" };
			trophies.emptyTrophy = new Sprite { name = "trophy-empty" };
			trophies.fullCharacter = new Sprite { name = "character-full" };
			trophies.emptyCharacter = new Sprite { name = "character-empty" };
			trophies.trophySlots = Images(trophies.transform, "Trophy", 4);
			trophies.glowDivider = Obj("GlowDivider", trophies.transform);
			trophies.characterDivider = Obj("CharacterDivider", trophies.transform);
			trophies.characterSlot = Images(trophies.transform, "Character", 1)[0];

			GUILevelEnding ending = Gui.GUILevelEnding = gui.AddComponent<GUILevelEnding>();
			ending.levelEndingGroup = Obj("LevelEnding", gui.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			ending.levelEndingGroup.gameObject.SetActive(false);
			Transform end = ending.levelEndingGroup.transform;
			ending.levelTitle = Obj("Title", end, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			// as the level-ending prefab holds them: the normal status shown, the others hidden until GUILevelEnding shows one
			ending.statusNormalEnd = Obj("StatusNormal", end);
			ending.statusBothGoldEnd = EngineTest.Go("StatusBothGold", false, end);
			ending.statusBothSecretEnd = EngineTest.Go("StatusBothSecret", false, end);
			ending.statusFirstTryEnd = EngineTest.Go("StatusFirstTry", false, end);
			ending.statusBothGoldAndFirstTryEnd = EngineTest.Go("StatusBothGoldFirstTry", false, end);
			ending.statusImpossibleEnd = EngineTest.Go("StatusImpossible", false, end);
			ending.goldTrophies = Obj("GoldTrophies", end);
			Images(ending.goldTrophies.transform, "", 0, "GoldA-Empty", "GoldB-Empty");
			ending.goldAndSecretTrophies = Obj("GoldAndSecretTrophies", end);
			Images(ending.goldAndSecretTrophies.transform, "", 0, "GoldA-Empty", "GoldB-Empty", "SecretA-Empty", "SecretB-Empty");
			ending.goldASprite = new Sprite { name = "goldA" };
			ending.goldBSprite = new Sprite { name = "goldB" };
			ending.secretASprite = new Sprite { name = "secretA" };
			ending.secretBSprite = new Sprite { name = "secretB" };

			Builds++;
			BeforeAwake?.Invoke(this);
			lm.SetActive(true);
			gui.SetActive(true);
		}

		static Image[] Images(Transform parent, string prefix, int count, params string[] names)
		{
			if (names.Length == 0) { names = Enumerable.Range(1, count).Select(i => prefix + i).ToArray(); }
			return names.Select(n => Obj(n, parent, typeof(Image)).GetComponent<Image>()).ToArray();
		}

		/// <summary>A playable character prefab with the components and children the code looks up
		/// (the spawn tester: character, controller and collider only).</summary>
		JoggernautsPlayableCharacter MakeCharacterPrefab(CharacterID id, bool withAbilities)
		{
			var go = Obj(withAbilities ? id.ToString() : "SpawnTester", PrefabHolder);
			go.tag = "Player";
			go.layer = LayerMask.NameToLayer("Player");
			Obj("Sprite", go.transform, typeof(SpriteRenderer));
			go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1.5f);
			go.AddComponent<Animator>();
			if (withAbilities) { go.AddComponent<Health>(); }
			go.AddComponent<JoggernautsController>().PlatformMask = 1 << PlatformsLayer;
			var character = go.AddComponent<JoggernautsPlayableCharacter>();
			character.CharacterType = Character.CharacterTypes.Player;
			character.joggernautsCharacterID = id;
			character.DeathEvent = "event:/Player/Death";
			if (!withAbilities) { return character; }
			go.AddComponent<ReskinPlayableCharacter>().colorCodedAnimators =
				Enumerable.Range(1, 6).Select(i => new RuntimeAnimatorController { name = id + "-color" + i }).ToArray();
			go.AddComponent<CharacterAutorunner>();
			go.AddComponent<JoggernautsCharacterJump>().PlayerJumpEvent = "event:/Player/Jump";
			go.AddComponent<JoggernautsCharacterDuck>();
			var sw = go.AddComponent<CharacterAbilitySwitch>();
			sw.switchTrailEffect = Obj("SwitchTrail", PrefabHolder, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			sw.switchStaticEffect = Obj("SwitchStatic", PrefabHolder, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			sw.switchStaticEffect.bursts.Add(new ParticleSystem.Burst(0f, 5, 10));
			sw.particleColors = new Color32[] { Color.red, Color.blue, Color.yellow, new Color(0.5f, 0f, 1f, 1f), Color.white, Color.black };
			sw.PlayerSwitchEvents = Enumerable.Range(1, 4).Select(i => "event:/Player/Switch" + i).ToArray();
			sw.PlayerSwitchVoiceEvents = new string[0];
			sw.PlayerCannotSwitchEvent = "event:/Player/CannotSwitch";
			go.AddComponent<JoggernautsCharacterLevelBounds>();
			go.AddComponent<JoggernautsCharacterPause>();
			return character;
		}
	}
}
