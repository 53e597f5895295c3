/*
 * Runs the level-select overmap for one world. Awake looks up the saved current level in the level
 * table to find its world. It then activates only that world's scene and UI groups and collects
 * their level buttons. Start fills the orb and trophy counters, starts that world's music, enters
 * Normal and fades out the blackout image. The State value decides which UI groups are visible,
 * whether level buttons are interactable, whether MenuOvermapScrollManager may scroll and which
 * controller owns menu input; SetupForState applies these for each state. Player input, GoBack and
 * overlay pops move between states, while selecting a level button moves the player marker,
 * refreshes the labels and trophy HUD and may show a coach message.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using MoreMountains.Tools;
using Rewired;

namespace DalviBex.Joggernauts
{
    /// <summary>
    /// Other scripts reach this menu through its static Instance, as the pause menu does when it
    /// enters PausedSubmenu.
    /// </summary>
    public class MenuOvermapManager : ManagedMenu<MenuOvermapManager>, IHandlesJoystickAssertFailure
    {   // MARK: - Nested Types
        /// <summary>
        /// Normal is level selection with interactable buttons. MapScrolling hands the stick to the
        /// map camera. Paused shows the pause panel. PausedSubmenu hides the pause panel's children
        /// while an overlaid scene such as trophies, modifiers or options sits on top.
        /// </summary>
        public enum State {
            Normal,
            MapScrolling,
            Paused,				// Pause Menu
            PausedSubmenu,		// Pause menu -> Submenu
        };
        /// <summary>
        /// Within these files it is written only by SetupForState and _SetupForNormalState. Input
        /// handling, GoBack and the toggle helpers branch on it.
        /// </summary>
        public State currentState;
        
        // MARK: - Inspector Data
        [Space(10)]
        public TextMeshProUGUI levelNameLabel;
        public Text orbCountLabel;
        public Text trophyCountLabel;
        /// <summary>
        /// Holds the levelIdentifier of the last selected button, including a gate's own
        /// identifier, and is used to restore the selection each time Normal is entered.
        /// </summary>
        public LevelID selectedLevelID = LevelID.None;
        /// <summary>
        /// Set to gateIsFor when a gate is selected and reset to None when a level is selected. It
        /// is consulted to reselect a gate only while selectedLevelID is None.
        /// </summary>
        public LevelID selectGateLevelID = LevelID.None;
        public TrophiesHUD trophiesHUD;

        public GameObject scrollUIParent;
        public Button scrollUIFakeSelectedButton;
        public GameObject defaultUIParent;
        public GameObject menuUIParent;
        public GameObject menuUIChildren;
        public Image blackout;
        public GameObject playerRepresentation;
        public MapCamera mapCamera;
        public Bounds mapBounds;

        [Space(20)]
        public GameObject world1Parent;
        public GameObject world1UIParent;

        [Space(10)]
        public GameObject world2Parent;
        public GameObject world2UIParent;

        [Space(10)]
        public GameObject world3Parent;
        public GameObject world3UIParent;
        
        [Space(10)]
        public Animator modifiersAlert;

        /// <summary>
        /// FMOD event references for each world's overmap music, chosen by
        /// SetupOvermapMusicForCurrentWorld from the world resolved in Awake.
        /// </summary>
        [Space(10)]
        [Header("FMOD")]
        [FMODUnity.EventRef]
        public string mapMusicWorld1;
        [FMODUnity.EventRef]
        public string mapMusicWorld2;
        [FMODUnity.EventRef]
        public string mapMusicWorld3;

        /// <summary>
        /// Every MenuLevelButton under the active world's UI parent, inactive ones included. It is
        /// filled in Awake and walked on each state change to switch interactability.
        /// </summary>
        private MenuLevelButton[] _worldLevelButtons;
        /// <summary>
        /// Updated by ButtonSelectedWithLevelData and by the reselection done when Normal is
        /// entered.
        /// </summary>
        private MenuLevelButton _currentLevelButton;
        private WorldID _selectedWorld = WorldID.None;

        /// <summary>
        /// Taken from this same GameObject in Awake, so it exists before Start calls SetupForState.
        /// </summary>
        private MenuOvermapScrollManager _scrollManager;
        /// <summary>
        /// Team at index 0, cached in Awake. Member 0's Rewired id is used as the requester when
        /// the pause menu is opened from a UI button.
        /// </summary>
        private JoggernautsTeam _team;
       
        // MARK: - UnityEngine Lifecycle functions
        protected override void Awake() {
			base.Awake();
            // A save with no current level falls back to W1_0100, so the world lookup below gets a
            // key.
            if(MenuPersistentData.Instance.currentLevelID == LevelID.None) {
                Debug.LogWarning("No currentLevelID found when setting up the overmap. Defaulting to 1-1");
                MenuPersistentData.Instance.currentLevelID = LevelID.W1_0100; // Special level 0-0 is not accessible in this scene right now.
            }
            selectedLevelID = MenuPersistentData.Instance.currentLevelID;
            // The level table decides the world, and the world decides which scene and UI groups
            // are active.
            _selectedWorld = JoggernautsStoryInfo.LevelLookup[selectedLevelID].worldIdentifier;
            // Must run before Start, because _SetupForNormalState iterates the button array this
            // call fills.
            SetupSelectedWorld(_selectedWorld); // Enables the chosen world prefab set.

            _scrollManager = GetComponent<MenuOvermapScrollManager>();
            // The blackout stays opaque until Start fades it after the overmap has been
            // configured.
            blackout.gameObject.SetActive(true);
            _team = JoggernautsGameManager.JogInstance.GetTeamAtIndex(0);
            // Update repeats this check whenever refreshModifiersAlert is set.
            ToggleModifiersAlert(MenuPersistentData.Instance.CurrentSaveNeedsToShowModifiersAlert());
        }
        
        protected void Start() {
            orbCountLabel.text = MenuPersistentData.Instance.CurrentSaveOrbCount().ToString();
            // Gold and glowtonium trophies are added together. For example, 7 gold and 2
            // glowtonium show 9.
            trophyCountLabel.text = (MenuPersistentData.Instance.CurrentSaveGoldTrophyCount() + MenuPersistentData.Instance.CurrentSaveGlowtoniumTrophyCount()).ToString();
            // Start music -- It's per-world music.
            SetupOvermapMusicForCurrentWorld(_selectedWorld);
            // Setup base state
            SetupForState(State.Normal);
            MenuPersistentData.Instance.FinishedShowingLevelUnlocks();

            // The fade runs as a coroutine, so Start returns while the blackout clears.
            StartCoroutine(MMFade.FadeImage(blackout, 0.1f, Color.clear));
        }
        
        protected override void OnDisable() {
			base.OnDisable ();
            // Hides any manual coach overlay so a message left by a level selection is not left
            // showing once this menu is disabled.
            CoachManager.Instance.OverlaySayManualHide();
        }
        
        // MARK: - JogNavigableMenu

        public override void GoBack() {
			// Prevent "exit" in the completion screen. The player needs to select the correct exit action.
			if(CoachManager.Instance.BlockingCoaching) {
				return;
			}
            // Only MapScrolling and Paused fall back to Normal, with _isExiting cleared after the
            // base call. From Normal or PausedSubmenu the menu leaves for the world-select scene.
            base.GoBack();
            // Go back to normal if we're in a submenu, else, exit MainMenu
            if(currentState == State.MapScrolling || currentState == State.Paused) {
                _isExiting = false;
                SetupForState(State.Normal);
            }
            else {
                JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Story220_worldSelect);
            }
        }

        public override void OnPopOverlaid(IManagedOverlaidMenu overlaidMenu) {
            // Popping an overlaid scene returns the overmap to Normal, not to the pause panel it
            // was opened from.
            base.OnPopOverlaid(overlaidMenu);
            // Handle return from pause menu here.
            SetupForState(State.Normal);
        }
        
        // MARK: - IPlayerInputHandler
        protected override bool HandlePlayerInput(Player rwPlayer) {
			// Checks run in priority order and the first match returns. Blocking coach dialogue
			// takes all input and advances only on Submit or Cancel. While Paused, players other
			// than the menu owner are ignored. Next comes the base menu handling, then Start
			// toggles the pause panel, UIAction2 toggles map scrolling, and UIAction3 opens
			// modifiers only from Normal. The method returns false after acting on a button and
			// true when it did nothing.
			if(CoachManager.Instance.BlockingCoaching) {
				if(rwPlayer.GetButtonDown(RwAction.UISubmit) || rwPlayer.GetButtonDown(RwAction.UICancel)) {
					CoachManager.Instance.AdvanceBlockingOverlay();
					return false;
				}
				return true;
			}
			// While in the pause menu, ignore inputs from other players
			if(currentState == State.Paused && JoggernautsJoystickManager.HasMenuRewired && rwPlayer.id != JoggernautsJoystickManager.MenuRewiredPlayerId) {
				return true;
			}
			if(!base.HandlePlayerInput(rwPlayer)) {
				// Don't let base menu buttons trigger in submenus.
				return false;
			}
			// Passes this player's id so that only this player gets menu control while paused.
			if(rwPlayer.GetButtonDown(RwAction.Start)) { // Input: Y / Triangle
				NavigateToOvermapMenu(rwPlayer.id);
				return false;
			}
			// Toggles map scrolling and likewise gives menu control to the pressing player.
			if(rwPlayer.GetButtonDown(RwAction.UIAction2)) { // Input: L / L / Select
				SetupForMapScrolling(rwPlayer.id);
				return false;
			}
			// Button: Modifiers
			if(rwPlayer.GetButtonDown(RwAction.UIAction3) && currentState == State.Normal) { // Input: R / R / Options
				ButtonPressedModifiersButton();
				return false;
			}
            return true;
        }

        public override void HandleJoystickAssertFailure() {
			JoggernautsSceneManager.ReturnToControllersMenu();
        }
        
        protected override void Update()
        {
            base.Update();
            // The flag is public and static, so any code can request a refresh. It is cleared
            // before the check, so one request causes one re-evaluation.
            if (refreshModifiersAlert)
            {
                refreshModifiersAlert = false;
                ToggleModifiersAlert(MenuPersistentData.Instance.CurrentSaveNeedsToShowModifiersAlert());
            }
        }

        public void ToggleModifiersAlert(bool state)
        {
            // The Animator's Alert state is played only when the alert is shown; hiding just
            // deactivates the object.
            modifiersAlert.gameObject.SetActive(state);
            if (state)
            {
                modifiersAlert.Play("Alert");
            }
        }
        
        // MARK: - Overworld
        private void SetupSelectedWorld(WorldID world) {
            // Start by turning off all worlds for faster resets
            world1Parent.SetActive(false);
            world1UIParent.SetActive(false);
            world2Parent.SetActive(false);
            world2UIParent.SetActive(false);
            world3Parent.SetActive(false);
            world3UIParent.SetActive(false);
            // Choose the detail world prefab to show
            GameObject detailWorldPrefab = null;
            GameObject detailWorldUI = null;
            // The world must be World1, World2 or World3, because only those cases assign the
            // objects that are activated below.
            switch(world) {
                case WorldID.World1:    detailWorldPrefab = world1Parent; detailWorldUI = world1UIParent;   break;
                case WorldID.World2:    detailWorldPrefab = world2Parent; detailWorldUI = world2UIParent;   break;
                case WorldID.World3:    detailWorldPrefab = world3Parent; detailWorldUI = world3UIParent;   break;
            }
            // Activate the world prefab & collect the corresponding level buttons
            detailWorldPrefab.SetActive(true);
            detailWorldUI.SetActive(true);
            // Passing true includes inactive buttons, so buttons hidden at this moment still take
            // part in later state changes.
            _worldLevelButtons = detailWorldUI.transform.GetComponentsInChildren<MenuLevelButton>(true);
        }

        private void SetupOvermapMusicForCurrentWorld(WorldID world) {
            // Any other world value starts no music.
            switch (world) {
                case WorldID.World1: MusicManAger.Instance.StartBackgroundMusicEvent(mapMusicWorld1); break;
                case WorldID.World2: MusicManAger.Instance.StartBackgroundMusicEvent(mapMusicWorld2); break;
                case WorldID.World3: MusicManAger.Instance.StartBackgroundMusicEvent(mapMusicWorld3); break;
            }
        }
        
        // MARK: - Menu transitions
        protected void _SetupForNormalState() {
            // Entering Normal returns menu control to every joystick, stops map scrolling, hides
            // the scroll and pause UI and shows the default level-select UI.
            JoggernautsJoystickManager.Instance.GiveMenuControlToAllJoysticks();
            _scrollManager.AllowScrolling = false;
            scrollUIParent.SetActive(false);
            menuUIParent.SetActive(false);
            defaultUIParent.SetActive(true);
            // Enable level-select buttons for this world.
            foreach(MenuLevelButton lvlButton in _worldLevelButtons) {
                lvlButton.SetInteractable(true);
                // A gate is matched by gateIsFor against selectGateLevelID only while
                // selectedLevelID is None; otherwise the non-gate button with that levelIdentifier
                // is matched. If several buttons match, the last one wins. If none match, the
                // current EventSystem selection is left as it was.
                if((selectedLevelID == LevelID.None && lvlButton.isGate && lvlButton.gateIsFor == selectGateLevelID) ||
                   (selectedLevelID != LevelID.None && !lvlButton.isGate && lvlButton.levelIdentifier == selectedLevelID)) {
                    EventSystem.current.SetSelectedGameObject(lvlButton.gameObject);
                    _currentLevelButton = lvlButton;
                }
                if(MenuPersistentData.Instance.DidJustUnlockLevel(lvlButton.levelIdentifier)) {
                }
            }
            currentState = State.Normal;
        }

        public void ButtonPressedViewMapButton() {
            SetupForMapScrolling();
        }

        /// <summary>
        /// Moving to PausedSubmenu before the push means that popping the modifiers scene brings
        /// the overmap back to Normal through OnPopOverlaid.
        /// </summary>
        public void ButtonPressedModifiersButton() {
            ButtonPressedToOpenPauseSubmenu();
            JoggernautsSceneManager.PushOverlaidScene(SceneName.Shared130_modifiers);
        }

        public void ButtonPressedOvermapMenu() {
            // UI presses carry no Rewired player, so the first team member is treated as the
            // requester.
            NavigateToOvermapMenu(_team.MemberAtIndex(0).rewiredPlayerId);
        }

        // Called by MenuLevelButton.OnSelect
        public void ButtonSelectedWithLevelData(JoggernautsLevelSaveData levelData, MenuLevelButton levelButton) {
            // A null button changes nothing, not even the coach overlay.
            if(levelButton != null) {
                _currentLevelButton = levelButton;
				// Move the player representation to the selected level button -- maintain prior Z position.
                float desiredZ = playerRepresentation.transform.position.z;
                Vector3 newPos = _currentLevelButton.mapMarker.transform.position;
                newPos.z = desiredZ;
				playerRepresentation.transform.position = newPos;
				
                // Set other labels
                selectedLevelID = _currentLevelButton.levelIdentifier;
                if(levelButton.isGate) {
                    // This is a level gate
                    selectGateLevelID = _currentLevelButton.gateIsFor;
                    trophiesHUD.SetActive(false);
                    // A completed gate shows no label and falls through to hiding the coach
                    // overlay.
                    if(levelButton.IsCompleted()) {
                        // Connection "complete", no checks to perform, not selectable
                        levelNameLabel.text = string.Empty;
                    }
                    else {// This is a locked gate, check for coach messages
                        levelNameLabel.text = "C.O.A.C.H.";
                        // For an uncompleted gate, CheckCoachTips always shows the trophy
                        // requirement and returns true, so this path always returns here.
                        if(CheckCoachTips(levelData, levelButton)) {
                            return;	// If a message was shown, don't hide overlay
                        }
                    }
                }
                else {
                    selectGateLevelID = LevelID.None;
                    // The lookup is indexed directly, so a non-gate button's levelIdentifier must
                    // exist in LevelLookup.
                    Level level = JoggernautsStoryInfo.LevelLookup[selectedLevelID];
                    levelNameLabel.text = level.displayAbbr + " " + level.DisplayName();
                    
                    // display trophies, check for coach messages
                    JoggernautsSaveCharacterUnlockData charUnlocks = MenuPersistentData.Instance.CurrentCharacterUnlockData();
                    trophiesHUD.SetActive(true);
                    // The last two flags say whether the level hides a character and whether that
                    // character is unlocked. The second flag is false whenever there is no hidden
                    // character.
                    trophiesHUD.UpdateList(levelData.didCompleteWithGoldTrophy1, levelData.didCompleteWithGoldTrophy2, levelData.didCompleteWithSecretTrophy1, levelData.didCompleteWithSecretTrophy2, level.trophyStoryLevel, level.hiddenCharacter != CharacterID.C_None, (level.hiddenCharacter != CharacterID.C_None && charUnlocks.HasUnlockedCharacter(level.hiddenCharacter)));
                    if(CheckCoachTips(levelData, levelButton)) {
                        return; // If a message was shown, don't hide overlay
                    }
                }
                // Reached only for a completed gate or when no coach message was shown, so a
                // message left from the previous selection is cleared.
                CoachManager.Instance.OverlaySayManualHide();
            }
        }

        /// <summary>
        /// Shows at most one coach message for the selected button and returns true if it did. For
        /// gates, only an uncompleted gate yields a message. For levels the checks run in a fixed
        /// priority: the one-time modifiers tip, then messages for specific uncompleted levels,
        /// then the one-time half-trophies joke. The first that applies wins.
        /// </summary>
        protected bool CheckCoachTips(JoggernautsLevelSaveData levelData, MenuLevelButton levelButton) {
			if(levelButton.isGate) {
                if(!levelButton.IsCompleted()) {
                    // World1 and any other world use the first key; World2 and World3 have their
                    // own keys.
                    string localizeKey = "need_trophies_001";
                    if(levelButton.Level.worldIdentifier == WorldID.World2) localizeKey = "need_trophies_002";
                    else if(levelButton.Level.worldIdentifier == WorldID.World3) localizeKey = "need_trophies_003";
                    string localized = LocalizationAndPlatform.Instance.LocalizedString(localizeKey);
                    // The placeholder is replaced with the required count. For example,
                    // requiredTrophies 12 turns {{num_trophies}} into 12.
                    localized = localized.Replace("{{num_trophies}}", levelButton.Level.requiredTrophies.ToString());
                    CoachManager.Instance.OverlaySayManualShow(localized);
                    return true;// If a message was shown, don't hide overlay
                }
            }
            else {
                // Trophy modifiers -- If this is the player's first time viewing their trophy list, add extra coaching!
                if(MenuPersistentData.Instance.CurrentSaveNeedsModifiersCoachTip()) {
                    // Marked as seen before showing, so later selections skip it, and the
                    // modifiers alert is flagged as needed. While BlockingCoaching is set,
                    // HandlePlayerInput sends Submit and Cancel to AdvanceBlockingOverlay to step
                    // through the three lines.
                    MenuPersistentData.Instance.SetHasSeenModifiersCoachTip();
                    MenuPersistentData.Instance.SetWhetherNeedsModifiersAlert(true);
                    string[] coachStrings = new string[] {
                        LocalizationAndPlatform.Instance.LocalizedString("coach_flavor_003"),
                        LocalizationAndPlatform.Instance.LocalizedString("coach_modifiers_tip01"),
                        LocalizationAndPlatform.Instance.LocalizedString("coach_modifiers_tip02")
                    };
                    CoachManager.Instance.OverlaySayBlocking(coachStrings);
                    return true;// If a message was shown, don't hide overlay
                }
                // New pod -- Easter egg has to come before regular new pod messages.
                if(levelButton.levelIdentifier == LevelID.W1_01P1 && !levelButton.IsCompleted()) {
                    // This message and the level-specific ones below are not one-time: each
                    // reappears on every selection until its level is completed.
                    string coachAltEaterEgg = LocalizationAndPlatform.Instance.LocalizedString("coach_new_pod_001");
                    CoachManager.Instance.OverlaySayManualShow(coachAltEaterEgg);
                    return true;// If a message was shown, don't hide overlay
                }
                if(levelButton.levelIdentifier == LevelID.W1_01P2 && !levelButton.IsCompleted()) {
                    string coachPodText = LocalizationAndPlatform.Instance.LocalizedString("coach_new_pod_002");
                    CoachManager.Instance.OverlaySayManualShow(coachPodText);
                    return true;// If a message was shown, don't hide overlay
                }
                if(levelButton.levelIdentifier == LevelID.W2_02P3  && !levelButton.IsCompleted()) {
                    string coachFlavorText = LocalizationAndPlatform.Instance.LocalizedString("coach_flavor_008");
                    CoachManager.Instance.OverlaySayManualShow(coachFlavorText);
                    return true;// If a message was shown, don't hide overlay
                }
                // World Info
                if(levelButton.levelIdentifier == LevelID.W1_0100  && !levelButton.IsCompleted()) {
                    string coachWorldInfo = LocalizationAndPlatform.Instance.LocalizedString("coach_world1_info");
                    CoachManager.Instance.OverlaySayManualShow(coachWorldInfo);
                    return true;// If a message was shown, don't hide overlay
                }
                if(levelButton.levelIdentifier == LevelID.W2_0201  && !levelButton.IsCompleted()) {
                    string coachWorldInfo = LocalizationAndPlatform.Instance.LocalizedString("coach_world2_info");
                    CoachManager.Instance.OverlaySayManualShow(coachWorldInfo);
                    return true;// If a message was shown, don't hide overlay
                }
                if(levelButton.levelIdentifier == LevelID.W3_0301  && !levelButton.IsCompleted()) {
                    string coachWorldInfo = LocalizationAndPlatform.Instance.LocalizedString("coach_world3_info");
                    CoachManager.Instance.OverlaySayManualShow(coachWorldInfo);
                    return true;// If a message was shown, don't hide overlay
                }
                if(levelButton.levelIdentifier == LevelID.W3_0306  && !levelButton.IsCompleted()) {
                    string coachTrophyList = LocalizationAndPlatform.Instance.LocalizedString("coach_trophymenu_start01");
                    CoachManager.Instance.OverlaySayManualShow(coachTrophyList);
                    return true;// If a message was shown, don't hide overlay
                }
                // All Trophies Joke
                if(MenuPersistentData.Instance.CurrentSaveNeedsHalfTrophiesJoke()) {
                    // Like the modifiers tip, the joke is marked seen before it is shown, so it
                    // appears once for the current save.
                    MenuPersistentData.Instance.SetHasSeenHalfTrophiesJoke();
                    string coachJokeText = LocalizationAndPlatform.Instance.LocalizedString("coach_trophymenu_allgold");
                    CoachManager.Instance.OverlaySayManualShow(coachJokeText);
                    return true;// If a message was shown, don't hide overlay
                }
            }
            return false;
        }

        public void ButtonPressedWithLevelID(LevelID levelID) {
            Debug.Log("ButtonPressedWithLevelID " + levelID);
            // LevelID.None does nothing. Otherwise the level's save data is prepared and all
            // controller input is restored before the scene change.
            if(levelID != LevelID.None) {
                MenuPersistentData.Instance.SetupLevelSaveDataForLevel(levelID);
                JoggernautsJoystickManager.Instance.RestoreAllControllerInput();
                JoggernautsSceneManager.NavigateToLevelWithIdentifier(levelID);
            }
        }
        
        public void ButtonPressedToOpenPauseSubmenu() {
            // Called by this menu and by the pause menu before pushing an overlaid scene, so the
            // return through OnPopOverlaid lands in Normal.
            SetupForState(State.PausedSubmenu);
        }

        /// <summary>
        /// Toggles between Normal and Paused; from MapScrolling or PausedSubmenu it does nothing.
        /// When no player is given, the default -1 is passed on unchanged.
        /// </summary>
        private void NavigateToOvermapMenu(int requestingRwPlayerId = -1) {
            if(currentState == State.Normal) {
				SetupForState(State.Paused, requestingRwPlayerId);
            }
            else if(currentState == State.Paused) {
                SetupForState(State.Normal); // Back to level-select
            }
        }

        /// <summary>
        /// The same toggle for Normal and MapScrolling; Paused and PausedSubmenu ignore it.
        /// </summary>
        private void SetupForMapScrolling(int requestingRwPlayerId = -1) {
            if(currentState == State.Normal) {
                SetupForState(State.MapScrolling, requestingRwPlayerId);
            }
            else if(currentState == State.MapScrolling) {
                SetupForState(State.Normal); // Back to level-select
            }
        }
        
        /// <summary>
        /// Hides any manual coach overlay before every transition, then applies the new state's UI,
        /// interactability and input ownership, and records the state last.
        /// </summary>
        private void SetupForState(State newState, int requestingRwPlayerId = -1) {
            CoachManager.Instance.OverlaySayManualHide();
            switch(newState) {
                case State.Normal: _SetupForNormalState(); break;
                case State.MapScrolling:
                    _scrollManager.AllowScrolling = true;
                    scrollUIParent.SetActive(true);
                    defaultUIParent.SetActive(false);
                    // Focus moves to the fake button outside the level list, so the now
                    // non-interactable level buttons do not hold UI focus while the stick scrolls
                    // the map.
                    EventSystem.current.SetSelectedGameObject(scrollUIFakeSelectedButton.gameObject);
                    foreach(MenuLevelButton lvlButton in _worldLevelButtons) {
                        lvlButton.SetInteractable(false);
                    }
                    JoggernautsJoystickManager.Instance.GiveMenuControlToRewiredPlayerId(requestingRwPlayerId);
                    break;
                case State.Paused:
                    // Only the requesting player drives the pause panel, and HandlePlayerInput
                    // drops other players' input while Paused.
                    JoggernautsJoystickManager.Instance.GiveMenuControlToRewiredPlayerId(requestingRwPlayerId);
                    foreach(MenuLevelButton lvlButton in _worldLevelButtons) {
                        lvlButton.SetInteractable(false);
                    }
                    _scrollManager.AllowScrolling = false;
                    scrollUIParent.SetActive(false);
                    defaultUIParent.SetActive(false);
                    menuUIParent.SetActive(true);
                    // Both the parent and its children are enabled here, because PausedSubmenu
                    // hides only the children.
                    menuUIChildren.SetActive(true);
                    break;
                // Menu control and menuUIParent are left as they were. Only the pause children are
                // hidden, and focus moves to the fake button while the overlaid scene is on top.
                case State.PausedSubmenu:
                    foreach(MenuLevelButton lvlButton in _worldLevelButtons) {
                        lvlButton.SetInteractable(false);
                    }
                    _scrollManager.AllowScrolling = false;
                    scrollUIParent.SetActive(false);
                    defaultUIParent.SetActive(false);
                    menuUIChildren.SetActive(false);
                    EventSystem.current.SetSelectedGameObject(scrollUIFakeSelectedButton.gameObject);
                    break;
            }
            currentState = newState;
        }

        /// <summary>
        /// Static, so it can be set without a reference to the menu; it is consumed by Update.
        /// </summary>
        public static bool refreshModifiersAlert;
    }
}
