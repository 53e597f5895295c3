using System;
using System.Linq;
using Rewired;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DalviBex.Joggernauts.Tests
{
	/// <summary>The engine's part for menu scenes: the boot's persistent objects, an event system,
	/// and builders for the menus' objects with their inspector fields set.</summary>
	public abstract class MenuFixture : EngineTest
	{
		protected MenuFixture()
		{
			JoggernautsSceneManager.CurrentMenu = null;
			JoggernautsSceneManager.CurrentOverlaidMenu = null;
			new GameObject("JoggernautsStoryInfo").AddComponent<JoggernautsStoryInfo>();
			new GameObject("GameManager").AddComponent<JoggernautsGameManager>();
			new GameObject("PlayablePrefabs").AddComponent<PersistentPlayablePrefabs>().allPlayablePrefabs = new JoggernautsPlayableCharacter[0];
			GameObject es = new GameObject("EventSystem");
			es.AddComponent<EventSystem>();
			es.AddComponent<RewiredStandaloneInputModule>();
			UnityEngine.Object.DontDestroyOnLoad(es);
		}

		static readonly Color[] Colors = { Color.red, Color.blue, new Color(0, 1, 0), new Color(1, 0, 1), Color.white, Color.black };

		protected static string ActiveScene => SceneManager.GetActiveScene().name;
		protected static MenuPersistentData Data => MenuPersistentData.Instance;
		protected static JoggernautsTeam Team => JoggernautsGameManager.JogInstance.GetTeamAtIndex(0);

		/// Goes to the scene as the game does, then runs a frame so it is the active one.
		protected static void Open(SceneName scene)
		{
			JoggernautsSceneManager.ImmediatelyGoToNonShipMenuScene(scene);
			EngineLoop.Frame();
		}

		protected static bool Reaches(SceneName scene, int maxFrames) => EngineLoop.RunUntil(() => ActiveScene == scene.ToString(), maxFrames);

		protected static void Press(int playerId, int action)
		{
			ReInput.players.GetPlayer(playerId).PressButton(action);
			EngineLoop.Frame();
		}

		/// A scene object whose fields are set before Awake/OnEnable, as Unity loads it.
		protected static T Menu<T>(Action<T> fields = null) where T : Component
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			T m = go.AddComponent<T>();
			fields?.Invoke(m);
			go.SetActive(true);
			return m;
		}

		protected static GameObject Obj(string name, bool active = false)
		{
			GameObject go = new GameObject(name);
			go.SetActive(active);
			return go;
		}

		protected static T UI<T>(string name = null) where T : Component => new GameObject(name ?? typeof(T).Name).AddComponent<T>();
		protected static Sprite[] Sprites(int n) => Enumerable.Range(0, n).Select(i => new Sprite { name = "sprite" + i }).ToArray();

		/// The save file as it lies on disk before MenuPersistentData reads it.
		protected static void WriteSave(Action<JoggernautsSaveData> edit)
		{
			JoggernautsSaveData data = new JoggernautsSaveData();
			edit(data);
			LocalFile.SaveJSON("JoggernautsSaveData", data);
		}

		protected static JoggernautsSaveData ReadSave() => LocalFile.LoadAsJSON<JoggernautsSaveData>("JoggernautsSaveData");

		/// The ship outlives the menu scenes (its moves span scene loads).
		protected static MenuShipManager Ship()
		{
			MenuShipManager ship = Menu<MenuShipManager>(s =>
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
				MenuSaveSlotButtonBehavior t = UI<MenuSaveSlotButtonBehavior>("Slot" + i);
				t.hasSaveParent = Obj("HasSave");
				t.noSaveParent = Obj("NoSave");
				t.percentLabel = UI<Text>();
				t.platinumTrophyObj = Obj("Platinum");
				t.goldTrophyCountLabel = UI<Text>();
				t.platinumTrophyCountLabel = UI<Text>();
				t.levelThumb = UI<Image>();
				t.selectScale = 1.2f;
				return t;
			}).ToArray();
			return Menu<MenuSaveSlotManager>(m =>
			{
				m.saveButtons = tiles;
				m.confirmSaveSlotDeleteCanvas = Obj("ConfirmDelete");
				m.worldThumbs = Sprites(3);
			});
		}

		protected static MenuControllerButton ControllerButton()
		{
			MenuControllerButton b = UI<MenuControllerButton>();
			b.onParent = Obj("On");
			b.offParent = Obj("Off");
			b.gamepadProControllerParent = Obj("Pro");
			b.gamepadJoyConPairParent = Obj("JoyConPair");
			b.gamepadJoyConSingleParent = Obj("JoyConSingle");
			b.keysParent = Obj("Keys");
			b.playerIndicator = UI<Image>();
			b.offPCKeys = Obj("OffKeys");
			b.offPCStart = Obj("OffStart");
			b.offLeftKey = UI<Text>();
			b.offRightKey = UI<Text>();
			b.onLeftKey = UI<Text>();
			b.onRightKey = UI<Text>();
			return b;
		}

		protected static MenuControllersManager ControllersMenu() => Menu<MenuControllersManager>(m =>
		{
			m.modeStoryParent = Obj("Story");
			m.modePartyParent = Obj("Party");
			m.indicatorSprites = Sprites(13);
			m.singlePlayerWarningPanel = Obj("SinglePlayerWarning");
			m.controllerButtonsFourUp = Enumerable.Range(0, 4).Select(i => ControllerButton()).ToArray();
			m.controllerButtonsEightUp = Enumerable.Range(0, 8).Select(i => ControllerButton()).ToArray();
		});

		/// A playable character as its prefab holds it (character, controller, autorunner, reskin, collider).
		protected static JoggernautsPlayableCharacter CharacterPrefab(CharacterID id)
		{
			GameObject go = new GameObject(id.ToString());
			go.SetActive(false);
			go.AddComponent<JoggernautsController>();
			JoggernautsPlayableCharacter c = go.AddComponent<JoggernautsPlayableCharacter>();
			c.joggernautsCharacterID = id;
			c.CharacterType = MoreMountains.CorgiEngine.Character.CharacterTypes.Player;
			go.AddComponent<CharacterAutorunner>();
			go.AddComponent<ReskinPlayableCharacter>().colorCodedAnimators = new RuntimeAnimatorController[0];
			go.AddComponent<BoxCollider2D>();
			go.SetActive(true);
			return c;
		}

		/// The character-select scene: a button per character of the grid, four selectors, the menu.
		protected static MenuCharactersManager CharactersMenu()
		{
			foreach (CharacterID id in JoggernautsCharacterInfo.Characters().Where(c => c != CharacterID.C_WoLGirl))
			{
				MenuCharacterButton b = UI<MenuCharacterButton>(id + "Button");
				b.character = id;
				b.lockedParent = Obj("Locked");
				b.unselectedParent = Obj("Unselected");
				b.redParent = Obj("Red");
				b.blueParent = Obj("Blue");
				b.greenParent = Obj("Green");
				b.purpleParent = Obj("Purple");
				b.okParent = Obj("Ok");
				b.okParent.AddComponent<Image>();
				b.playableCharacterPrefab = CharacterPrefab(id);
				b.isWoL = id == CharacterID.C_WoLBoy;
				b.wolColorParents = new[] { Obj("White"), Obj("Black") };
				b.wolPlayableCharacterPrefabs = new[] { b.playableCharacterPrefab, CharacterPrefab(CharacterID.C_WoLGirl) };
			}
			for (int i = 0; i < 4; i++)
			{
				MenuCharacterSelecter s = UI<MenuCharacterSelecter>("Selecter" + i);
				s.frame = UI<Image>();
				s.dots = UI<Image>();
				s.selectorColors = Colors;
				s.colorNames = Enumerable.Range(0, 6).Select(n => Obj("ColorName" + n)).ToArray();
			}
			Transform[] Spots(int n) => Enumerable.Range(0, n).Select(i => new GameObject("Spot").transform).ToArray();
			return Menu<MenuCharactersManager>(m =>
			{
				m.twoPlayerConveyor = Obj("TwoConveyor");
				m.fourPlayerConveyor = Obj("FourConveyor");
				m.readyConfirmOverlay = Obj("ReadyOverlay");
				m.okButtonSelect = Obj("OkSelect", true);
				m.okButtonAnimated = Obj("OkAnimated");
				m.okButtonAnimated.AddComponent<Animator>();
				m.colorToggleSinglePlayer = Obj("ToggleSP");
				m.colorToggleSinglePlayerKeyboard = Obj("ToggleSPKeys");
				m.colorToggleMultiplayer = Obj("ToggleMP");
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
