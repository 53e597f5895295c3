using System;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DalviBex.Joggernauts.Tests
{
	/// <summary>The engine's part for menu scenes: the first scene's JoggernautsStoryInfo, an event system, the save, and
	/// builders for the menus' objects, made inactive so their inspector fields are set before Awake, as a loaded scene has them.</summary>
	public abstract class MenuFixture : EngineTest
	{
		/// <param name="boot">With the boot's persistent objects (game manager, playable prefabs, an event system kept across
		/// scene loads); without, only the scene's own event system, the menus taking every pad.</param>
		protected MenuFixture(bool boot = true)
		{
			MenuWorldSelectManager.worldMapToAnimate = WorldID.None;
			new GameObject("JoggernautsStoryInfo").AddComponent<JoggernautsStoryInfo>();
			if (!boot)
			{
				NewEventSystem();
				JoggernautsJoystickManager.Instance.GiveMenuControlToAllJoysticks(); // static menu player: all of them
				return;
			}
			new GameObject("GameManager").AddComponent<JoggernautsGameManager>();
			new GameObject("PlayablePrefabs").AddComponent<PersistentPlayablePrefabs>().allPlayablePrefabs = new JoggernautsPlayableCharacter[0];
			UnityEngine.Object.DontDestroyOnLoad(NewEventSystem());
		}

		public override void Dispose()
		{
			Debug.isDebugBuild = false;
			base.Dispose();
		}

		static readonly Color[] Colors = { Color.red, Color.blue, new Color(0, 1, 0), new Color(1, 0, 1), Color.white, Color.black };

		protected static MenuPersistentData Data => MenuPersistentData.Instance;
		protected static JoggernautsTeam Team => JoggernautsGameManager.JogInstance.GetTeamAtIndex(0);

		protected static bool Reaches(SceneName scene, int maxFrames) => EngineLoop.RunUntil(() => ActiveScene == scene.ToString(), maxFrames);

		protected static void Press(int playerId, int action)
		{
			ReInput.players.GetPlayer(playerId).PressButton(action);
			EngineLoop.Frame();
		}

		/// Once the overlay scene pushed over the current menu has loaded, builds its objects inside it, as the scene holds them.
		public static T Overlay<T>(SceneName scene, Func<T> build)
		{
			Scene menuScene = SceneManager.GetActiveScene();
			EngineLoop.Frame();
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene.ToString()));
			T built = build();
			SceneManager.SetActiveScene(menuScene);
			return built;
		}

		protected static GameObject[] Gos(int n) => Enumerable.Range(0, n).Select(i => Go("Option" + i)).ToArray();
		protected static T[] Uis<T>(int n) where T : Component => Enumerable.Range(0, n).Select(i => Ui<T>()).ToArray();
		protected static Sprite[] Sprites(int n) => Enumerable.Range(0, n).Select(i => new Sprite { name = "sprite" + i }).ToArray();

		/// Writes the save file (all 4 slots) as the game would have left it, edited by the test, before MenuPersistentData reads it.
		protected static void WriteSave(Action<JoggernautsSaveData> edit)
		{
			JoggernautsSaveData save = new JoggernautsSaveData();
			edit(save);
			save.SaveToFs(true);
		}

		protected static void Complete(JoggernautsSaveSlotData slot, LevelID id, bool gold1 = false, bool gold2 = false)
		{
			slot.hasCreatedSave = true;
			JoggernautsLevelSaveData level = slot.storyProgress.GetSaveDataForLevel(id);
			level.didUnlockLevel = level.didCompleteLevel = true;
			level.didCompleteWithGoldTrophy1 = gold1;
			level.didCompleteWithGoldTrophy2 = gold2;
			slot.UpdateStoryWithLevelSaveData(level);
		}

		/// The save loaded by MenuPersistentData and a slot chosen, as the save-select menu does.
		protected static MenuPersistentData LoadSlot(int slot, GameMode mode = GameMode.Story)
		{
			MenuPersistentData data = MenuPersistentData.Instance;
			data.SetupForSaveSlotAtIndex(slot);
			data.currentMode = mode;
			return data;
		}

		/// The ship outlives the menu scenes (its moves span scene loads).
		protected static MenuShipManager Ship()
		{
			MenuShipManager ship = Scene<MenuShipManager>(s =>
			{
				s.bridgePivot = new GameObject("BridgePivot").transform;
				s.bridgePivot.SetParent(s.transform);
				s.coachToggleAnimator = s.gameObject.AddComponent<Animator>();
			});
			UnityEngine.Object.DontDestroyOnLoad(ship.gameObject);
			return ship;
		}

		protected static MenuSaveSlotManager SaveSlotMenu()
		{
			MenuSaveSlotButtonBehavior[] tiles = Enumerable.Range(0, 4).Select(i =>
			{
				MenuSaveSlotButtonBehavior t = Ui<MenuSaveSlotButtonBehavior>("Slot" + i);
				t.hasSaveParent = Go("HasSave", false);
				t.noSaveParent = Go("NoSave", false);
				t.percentLabel = Ui<Text>();
				t.platinumTrophyObj = Go("Platinum", false);
				t.goldTrophyCountLabel = Ui<Text>();
				t.platinumTrophyCountLabel = Ui<Text>();
				t.levelThumb = Ui<Image>();
				t.selectScale = 1.2f;
				return t;
			}).ToArray();
			return Scene<MenuSaveSlotManager>(m =>
			{
				m.saveButtons = tiles;
				m.confirmSaveSlotDeleteCanvas = Go("ConfirmDelete", false);
				m.worldThumbs = Sprites(3);
			});
		}

		/// A controller tile with its parts as children; an in-level one also with its canvas group, colour labels and an image when off.
		public static T ControllerButton<T>(Transform parent = null) where T : MenuControllerButton
		{
			T b = Ui<T>(null, parent);
			Transform t = b.transform;
			(b.onParent, b.offParent, b.keysParent, b.offPCKeys, b.offPCStart) = (Go("On", false, t), Go("Off", false, t), Go("Keys", false, t), Go("OffKeys", false, t), Go("OffStart", false, t));
			(b.gamepadProControllerParent, b.gamepadJoyConPairParent, b.gamepadJoyConSingleParent) = (Go("Pro", false, t), Go("JoyConPair", false, t), Go("JoyConSingle", false, t));
			b.playerIndicator = Ui<Image>(null, t);
			(b.offLeftKey, b.offRightKey, b.onLeftKey, b.onRightKey) = (Ui<Text>(null, t), Ui<Text>(null, t), Ui<Text>(null, t), Ui<Text>(null, t));
			if (b is MenuControllerButtonInLevel inLevel)
			{
				Ui<Image>(null, b.offParent.transform);
				inLevel.canvasGroup = b.gameObject.AddComponent<CanvasGroup>();
				inLevel.colorLabels = Enumerable.Range(0, 7).Select(n => Go("Color" + n, true, t)).ToArray();
			}
			return b;
		}

		public static MenuModifiersManager Modifiers() => Scene<MenuModifiersManager>(m =>
		{
			m.typeEasy = Go("Easy"); m.typeNormal = Go("Normal"); m.typeHard = Go("Hard"); m.typeZachmode = Go("Zach");
			m.typeModifiedLabel = Go("Modified");
			m.heartCoverImages = Uis<Image>(10); m.heartBackgrounds = Uis<Image>(10);
			m.checkpointOptionSelections = Gos(3); m.checkpointOptionBackgrounds = Uis<Text>(3);
			m.speedOptionSelections = Gos(5); m.speedOptionBackgrounds = Uis<Text>(5);
			m.confirmDefaultsCanvas = Go("ConfirmDefaults", false); m.confirmRestart = Go("ConfirmRestart", false);
			m.confirmRestartLabelLevel = Go("RestartLevel"); m.confirmRestartLabelCheckpoint = Go("RestartCheckpoint");
		});

		protected static MenuControllersManager ControllersMenu() => Scene<MenuControllersManager>(m =>
		{
			m.modeStoryParent = Go("Story", false);
			m.modePartyParent = Go("Party", false);
			m.indicatorSprites = Sprites(13);
			m.singlePlayerWarningPanel = Go("SinglePlayerWarning", false);
			m.controllerButtonsFourUp = Enumerable.Range(0, 4).Select(i => ControllerButton<MenuControllerButton>()).ToArray();
			m.controllerButtonsEightUp = Enumerable.Range(0, 8).Select(i => ControllerButton<MenuControllerButton>()).ToArray();
		});

		protected static MenuControllerModeManager ControllerModeMenu() => Scene<MenuControllerModeManager>(m =>
		{
			m.buttonModeA = Ui<Button>();
			m.joystickDual = Go("Dual", false);
			m.joystickProOrPC = Go("Pro", false);
			m.keyboard = Go("Keyboard", false);
		});

		/// A playable character as its prefab holds it (controller, character, autorunner, reskin, collider).
		protected static JoggernautsPlayableCharacter CharacterPrefab(CharacterID id)
		{
			GameObject go = Go(id.ToString(), false);
			go.AddComponent<JoggernautsController>();
			return Scene<JoggernautsPlayableCharacter>(c =>
			{
				c.joggernautsCharacterID = id;
				c.CharacterType = MoreMountains.CorgiEngine.Character.CharacterTypes.Player;
				go.AddComponent<CharacterAutorunner>();
				go.AddComponent<ReskinPlayableCharacter>().colorCodedAnimators = new RuntimeAnimatorController[0];
				go.AddComponent<BoxCollider2D>();
			}, go);
		}

		/// The character-select scene: a button per character of the grid, four selectors, the menu.
		protected static MenuCharactersManager CharactersMenu()
		{
			foreach (CharacterID id in JoggernautsCharacterInfo.Characters().Where(c => c != CharacterID.C_WoLGirl))
			{
				MenuCharacterButton b = Ui<MenuCharacterButton>(id + "Button");
				b.character = id;
				b.lockedParent = Go("Locked", false);
				b.unselectedParent = Go("Unselected", false);
				b.redParent = Go("Red", false);
				b.blueParent = Go("Blue", false);
				b.greenParent = Go("Green", false);
				b.purpleParent = Go("Purple", false);
				b.okParent = Go("Ok", false);
				b.okParent.AddComponent<Image>();
				b.playableCharacterPrefab = CharacterPrefab(id);
				b.isWoL = id == CharacterID.C_WoLBoy;
				b.wolColorParents = new[] { Go("White", false), Go("Black", false) };
				b.wolPlayableCharacterPrefabs = new[] { b.playableCharacterPrefab, CharacterPrefab(CharacterID.C_WoLGirl) };
			}
			for (int i = 0; i < 4; i++)
			{
				MenuCharacterSelecter s = Ui<MenuCharacterSelecter>("Selecter" + i);
				s.frame = Ui<Image>();
				s.dots = Ui<Image>();
				s.selectorColors = Colors;
				s.colorNames = Enumerable.Range(0, 6).Select(n => Go("ColorName" + n, false)).ToArray();
			}
			Transform[] Spots(int n) => Enumerable.Range(0, n).Select(i => new GameObject("Spot").transform).ToArray();
			return Scene<MenuCharactersManager>(m =>
			{
				m.twoPlayerConveyor = Go("TwoConveyor", false);
				m.fourPlayerConveyor = Go("FourConveyor", false);
				m.readyConfirmOverlay = Go("ReadyOverlay", false);
				m.okButtonSelect = Go("OkSelect");
				m.okButtonAnimated = Go("OkAnimated", false);
				m.okButtonAnimated.AddComponent<Animator>();
				m.colorToggleSinglePlayer = Go("ToggleSP", false);
				m.colorToggleSinglePlayerKeyboard = Go("ToggleSPKeys", false);
				m.colorToggleMultiplayer = Go("ToggleMP", false);
				m.colorToggleMultiplayer.AddComponent<Button>();
				m.selectorCountSprites = Sprites(13);
				m.twoCharacterTransforms = Spots(2);
				m.threeCharacterTransforms = Spots(3);
				m.fourCharacterTransforms = Spots(4);
				m.okColors = Colors;
			});
		}
	}
}
