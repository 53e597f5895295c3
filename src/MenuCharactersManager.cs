/*
 * Runs a character-select menu in which each team member moves a selector across a two-row grid of
 * character buttons, cycles colors and confirms. Once everyone has confirmed, it assigns each
 * member a character and prefab and moves to the next scene. Start builds the grid rows from
 * unlock data, maps buttons by character, places the selectors and creates the preview characters.
 * Every frame, Update polls the Rewired system player and then each Rewired player, and routes
 * their input into navigation, color, confirm and cancel handlers. Those handlers share
 * teamMemberGridSelection, teamMembersConfirmed and _wolColorCycle, and they call MoveTeamMember
 * or TeamMemberIndexWantsColorCycle to keep the team, the buttons, the selectors and the previews
 * in step. Preview instances are destroyed through CleanUp on every exit path: continue, go back
 * and joystick assert failure.
 */
using System;
using System.Collections.Generic;

using Rewired;
using MoreMountains.Tools;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DalviBex.Joggernauts
{
    // MenuCharactersManager

    public class MenuCharactersManager : ManagedMenu<MenuCharactersManager>, IHandlesJoystickAssertFailure
    {
        /// <summary>
        /// SetupConveyors activates this one for fewer than three players and fourPlayerConveyor
        /// for three or more, so exactly one of the two is visible.
        /// </summary>
        public GameObject twoPlayerConveyor;
        public GameObject fourPlayerConveyor;

        /// <summary>
        /// Shown only while every member has confirmed, driven by SetAllConfirmedState.
        /// </summary>
        public GameObject readyConfirmOverlay;

        /// <summary>
        /// okButtonSelect is visible while someone is still choosing; okButtonAnimated replaces it
        /// once all are confirmed and plays "OkReady" or "OkIdle".
        /// </summary>
        public GameObject okButtonSelect;
        public GameObject okButtonAnimated;

        /// <summary>
        /// Hint objects, at most one of which SetupColorToggleExplainations leaves active, chosen
        /// by player count and by whether the single player uses a keyboard.
        /// </summary>
        public GameObject colorToggleSinglePlayer;
        public GameObject colorToggleSinglePlayerKeyboard;
        public GameObject colorToggleMultiplayer;

        /// <summary>
        /// Indexed by the member's PlayerIndicatorDotsIndex; an unassigned or out-of-range index
        /// leaves the selector's dot sprite unchanged.
        /// </summary>
        public Sprite[] selectorCountSprites;
        /// <summary>
        /// Anchor points for preview characters, indexed by preview slot in PositionForCharacter;
        /// the two-character set serves one or two players, since one player still gets two
        /// previews.
        /// </summary>
        public Transform[] twoCharacterTransforms;
        public Transform[] threeCharacterTransforms;
        public Transform[] fourCharacterTransforms;
        /// <summary>
        /// Indexed by the member color's numeric value minus one, so a color whose value is 1 uses
        /// element 0.
        /// </summary>
        public Color[] okColors;

        // The Characters we have to choose from.
        // The provided lengths are assumptions based on the layout of the menu.
        private CharacterID[] topRowCharacters;
        /// <summary>
        /// Built in Start with eight top and seven bottom entries; a locked character's slot holds
        /// C_None, which MoveTeamMember refuses, so every navigation handler skips it while the
        /// columns keep their positions.
        /// </summary>
        private CharacterID[] bottomRowCharacters;
        // The buttons on the UI that allow selecting each character.
        private Dictionary<CharacterID, MenuCharacterButton> buttonsByCharacter;

        // Visual representation for player to indicate their choice
        private MenuCharacterSelecter[] selectorByMemberIndex;

        // Show character instances
        private JoggernautsCharacter[] characterPrefabInstances;
        /// <summary>
        /// One cached preview per character, pre-filled with null in Start; an instance is created
        /// the first time its character is shown, then hidden and reused rather than destroyed when
        /// members move away.
        /// </summary>
        private Dictionary<CharacterID, JoggernautsCharacter> prefabsByCharacter;
        /// <summary>
        /// Extra preview used only for the second slot with one player; it is rebuilt on every
        /// refresh because slot 0 already owns the cached instance for the same character.
        /// </summary>
        private JoggernautsCharacter characterPrefabInstanceSinglePlayer;

        // The actual character team we're building
        private int numberOfPlayers;             // Convenience for the length of the other arrays
        /// <summary>
        /// x is the column and y the row (0 top, 1 bottom), indexed by team member index for all
        /// four members; members with no joystick or no character hold (-1, -1).
        /// </summary>
        private Vector2[] teamMemberGridSelection;  // We track the [x,y] indices into the character array, based on the topRowCharacters and bottomRowCharacters lengths, for the index JoystickIndex
        /// <summary>
        /// Team 0 from the game manager; all selections are written straight into it.
        /// </summary>
        private JoggernautsTeam _team;

        // OK confirmation
        private bool[] teamMembersConfirmed;

        // WoL special
        uint _wolColorCycle = 0;


        protected override void Awake()
        {
            base.Awake();
        }

        // Start is called before the first frame update
        void Start()
        {
            // Must be read first, because numberOfPlayers sizes teamMembersConfirmed and the
            // preview array and decides which layout objects are used.
            _team = JoggernautsGameManager.JogInstance.GetTeamAtIndex(0);
            numberOfPlayers = _team.CurrentNumberOfAssignedJoysticks();

            // Setup the UI based on the number of players and # of chars available
            selectorByMemberIndex = FindObjectsOfType<MenuCharacterSelecter>();

            // If two buttons carry the same character, the one enumerated later overwrites the
            // earlier entry.
            MenuCharacterButton[] allButtons = FindObjectsOfType<MenuCharacterButton>();
            buttonsByCharacter = new Dictionary<CharacterID, MenuCharacterButton>();
            foreach (MenuCharacterButton b in allButtons)
                buttonsByCharacter[b.character] = b;

            // Setup the character prefab instances
            prefabsByCharacter = new Dictionary<CharacterID, JoggernautsCharacter>();
            // Every character gets a null entry so SetupCharacterPrefabInstances and
            // DeleteCharacterPrefabInstances can use the indexer without a missing-key exception.
            foreach (CharacterID c in JoggernautsCharacterInfo.Characters())
                prefabsByCharacter[c] = null;

            // One flag per playing member; with one player the array has a single entry, even
            // though two preview slots exist.
            teamMembersConfirmed = new bool[numberOfPlayers];
            for (uint i = 0; i < numberOfPlayers; ++i)
                teamMembersConfirmed[i] = false;

            // Locked characters
            CharacterID char_2 = CharacterID.C_None;
            // Each unlockable slot starts as C_None and is replaced only if the unlock data
            // reports it; with null unlock data all six stay locked in the grid and their buttons
            // keep their scene setup.
            CharacterID char_3 = CharacterID.C_None;
            CharacterID char_4 = CharacterID.C_None;
            CharacterID char_5 = CharacterID.C_None;
            CharacterID char_6 = CharacterID.C_None;
            CharacterID char_7 = CharacterID.C_None;
            var unlockData = MenuPersistentData.Instance.CurrentCharacterUnlockData();
            if (unlockData != null)
            {
                // Second row unlockables should be first.
                if (unlockData.HasUnlockedCharacter(CharacterID.C_Gas))
                {
                    char_2 = CharacterID.C_Gas;
                    // Unlocked buttons start uncolored; SetupPerTeamMember then colors the ones
                    // members already hold.
                    buttonsByCharacter[CharacterID.C_Gas].SetupForColor(CharacterColor.None);
                }
                else
                    buttonsByCharacter[CharacterID.C_Gas].SetupForLocked();

                if (unlockData.HasUnlockedCharacter(CharacterID.C_Fish))
                {
                    char_3 = CharacterID.C_Fish;
                    buttonsByCharacter[CharacterID.C_Fish].SetupForColor(CharacterColor.None);
                }
                else
                    buttonsByCharacter[CharacterID.C_Fish].SetupForLocked();

                if (unlockData.HasUnlockedCharacter(CharacterID.C_Visor))
                {
                    char_4 = CharacterID.C_Visor;
                    buttonsByCharacter[CharacterID.C_Visor].SetupForColor(CharacterColor.None);
                }
                else
                    buttonsByCharacter[CharacterID.C_Visor].SetupForLocked();

                if (unlockData.HasUnlockedCharacter(CharacterID.C_EyeKart))
                {
                    char_5 = CharacterID.C_EyeKart;
                    buttonsByCharacter[CharacterID.C_EyeKart].SetupForColor(CharacterColor.None);
                }
                else
                    buttonsByCharacter[CharacterID.C_EyeKart].SetupForLocked();

                if (unlockData.HasUnlockedCharacter(CharacterID.C_Whale))
                {
                    char_6 = CharacterID.C_Whale;
                    buttonsByCharacter[CharacterID.C_Whale].SetupForColor(CharacterColor.None);
                }
                else
                    buttonsByCharacter[CharacterID.C_Whale].SetupForLocked();

                if (unlockData.HasUnlockedCharacter(CharacterID.C_CmdrVideo))
                {
                    char_7 = CharacterID.C_CmdrVideo;
                    buttonsByCharacter[CharacterID.C_CmdrVideo].SetupForColor(CharacterColor.None);
                }
                else
                    buttonsByCharacter[CharacterID.C_CmdrVideo].SetupForLocked();
            }

            // Unlockables sit at fixed columns, for example C_Fish in top column 4 and C_Gas in
            // bottom column 3, so locked or not, the grid shape matches the button layout.
            topRowCharacters = new CharacterID[] { CharacterID.C_3Eyes, CharacterID.C_Antlers, CharacterID.C_Blob, CharacterID.C_Chicken, char_3, char_5, char_7, CharacterID.C_WoLBoy };
            bottomRowCharacters = new CharacterID[] { CharacterID.C_Midnight, CharacterID.C_Star, char_4, char_2, char_6, CharacterID.C_Hue, CharacterID.C_Val, };



            // Order matters: SetupPerTeamMember needs the rows for GridPosForCharacter, and
            // SetupCharacterPrefabInstances needs characterPrefabInstances allocated and the
            // team's WoL character adjusted.
            SetupConveyors();
            SetupPerTeamMember();
            // A single player gets two preview slots; slot 1 follows member 0's character, kept in
            // sync by MoveTeamMember.
            int numPrefab = numberOfPlayers == 1 ? 2 : numberOfPlayers;
            characterPrefabInstances = new JoggernautsCharacter[numPrefab];
            SetupCharacterPrefabInstances();
            SetupColorToggleExplainations();
        }

        /// <summary>
        /// Besides the base behavior, destroys the previews and returns to the controllers menu
        /// through DoGoBack.
        /// </summary>
        public override void GoBack()
        {
            base.GoBack();

            DoGoBack();
        }

        protected override void Update()
        {
            // Nothing is polled while the menu is not accepting input.
            if (!ShouldAcceptInput())
                return;
            
            // Index -1 stands for the Rewired system player, polled first; its input is applied to
            // member 0 by borrowing that member's Rewired player id, while indices 0 and up are
            // Rewired player ids themselves.
            for (int i = -1; i < ReInput.players.playerCount; ++i)
            {
                Player p = null;
                int jIndex = i;
                if (i == -1)    // For single-player-keyboard
                {
                    p = ReInput.players.SystemPlayer;
                    jIndex = _team.MemberAtIndex(0).rewiredPlayerId;
                }
                else
                    p = ReInput.players.GetPlayer(jIndex);

                // Players without a joystick use bumpers to step through the grid, and both
                // bumpers together to confirm or unconfirm.
                if (p.controllers.joystickCount == 0)   // Individual keyboard controls
                {
                    // A chord means one bumper pressed this frame while the other is held; it
                    // passes false for canBack and canContinue, so the chord toggles confirmation
                    // but never leaves the menu.
                    if ((p.GetButtonDown(RwAction.LeftBumper) && p.GetButton(RwAction.RightBumper)) || 
                        (p.GetButtonDown(RwAction.RightBumper) && p.GetButton(RwAction.LeftBumper)))
                    {
                        // Players not on the team are ignored here, which also keeps the
                        // teamMembersConfirmed lookup in range.
                        int teamIndex = _team.RewiredPlayerIDToMemberIndex(jIndex);
                        if(teamIndex != JoggernautsJoystickManager.unassignedIndex)
                        {
                            if(teamMembersConfirmed[teamIndex])
                                JoystickIndexWantsCancel(jIndex, false);
                            else
                                JoystickIndexWantsConfirmOrContinue(jIndex, false);
                        }
                    }
                    else if (p.GetButtonDown(RwAction.LeftBumper))
                        JoystickIndexWantsPrev(jIndex);
                    else if (p.GetButtonDown(RwAction.RightBumper))
                        JoystickIndexWantsNext(jIndex);
                    else
                    {
                        // Keyboard cancel leaves the menu immediately, whatever the confirmation
                        // state; returning skips the remaining players because the menu is going
                        // away.
                        if (p.GetButtonDown(RwAction.UICancel))
                        {
                            DoGoBack();
                            return;
                        }
                        // Submit continues only when everyone is ready; otherwise the
                        // system-player branch below may use it to confirm member 0.
                        if (p.GetButtonDown(RwAction.UISubmit) && AllConfirmed())
                        {
                            DoContinue();
                            return;
                        }
                    }

                    // The system player also gets the global keyboard controls
                    if(p == ReInput.players.SystemPlayer)
                    {
                        // Each system-player action returns at once, so at most one such action is
                        // handled per frame, and later players are not polled that frame.
                        if (p.GetButtonDown(RwAction.UIHorizontal))
                        {
                            JoystickIndexWantsRight(jIndex);
                            return;
                        }
                        if (p.GetNegativeButtonDown(RwAction.UIHorizontal))
                        {
                            JoystickIndexWantsLeft(jIndex);
                            return;
                        }
                        if (p.GetButtonDown(RwAction.UIVertical))
                        {
                            JoystickIndexWantsUp(jIndex);
                            return;
                        }
                        if (p.GetNegativeButtonDown(RwAction.UIVertical))
                        {
                            JoystickIndexWantsDown(jIndex);
                            return;
                        }
                        // Reached only when the earlier submit check did not continue, so this
                        // confirms member 0, or continues if already confirmed and everyone is
                        // ready.
                        if (p.GetButtonDown(RwAction.UISubmit))
                        {
                            JoystickIndexWantsConfirmOrContinue(jIndex);
                            return;
                        }
                    }
                }
                else
                {
                    // Global gamepad controls relying on rewired's default mapping
                    if (p.GetButtonDown(RwAction.UIHorizontal))
                        JoystickIndexWantsRight(jIndex);
                    else if (p.GetNegativeButtonDown(RwAction.UIHorizontal))
                        JoystickIndexWantsLeft(jIndex);

                    // Vertical is checked independently of horizontal, so a diagonal press can
                    // move a gamepad player both ways in one frame.
                    if (p.GetButtonDown(RwAction.UIVertical))
                        JoystickIndexWantsUp(jIndex);
                    else if (p.GetNegativeButtonDown(RwAction.UIVertical))
                        JoystickIndexWantsDown(jIndex);

                    // single player wants to cycle back and forth in the start menu with a select and start key
                    if (_team.IsSinglePlayer)
                    {
                        // With one player, the right bumper cycles the color of the first slot,
                        // which is the pad's own member.
                        if (p.GetButtonDown(RwAction.RightBumper))
                        {
                            int teamMemberIndex = _team.RewiredPlayerIDToMemberIndex(jIndex);
                            TeamMemberIndexWantsColorCycle(teamMemberIndex);
                        }

                        if (p.GetButtonDown(RwAction.LeftBumper))
                        {
                            // The left bumper targets the next member index, the mirrored second
                            // preview, so a single player can recolor it separately.
                            int teamMemberIndex = _team.RewiredPlayerIDToMemberIndex(jIndex) + 1; // +1 alternate
                            TeamMemberIndexWantsColorCycle(teamMemberIndex);
                        }
                    }
                    // If multiple players, only cycle team member's own character's color
                    else
                    {
                        // With several players, each player can recolor only the member bound to
                        // their own pad.
                        if (p.GetButtonDown(RwAction.UIAction2))
                        {
                            int teamMemberIndex = _team.RewiredPlayerIDToMemberIndex(jIndex);
                            TeamMemberIndexWantsColorCycle(teamMemberIndex);
                        }
                    }

                    // Cancel first unconfirms; if the member was not confirmed it leaves the menu
                    // and returns false, and polling stops this frame.
                    if (p.GetButtonDown(RwAction.UICancel))
                    {
                        // Possible the joystick index just selected exitApp so somebody loses any ability to control the menu
                        if (!JoystickIndexWantsCancel(jIndex))
                            return;
                    }
                    else if (p.GetButtonDown(RwAction.UISubmit))
                    {
                        // User Ok can return false to stop control
                        if (!JoystickIndexWantsConfirmOrContinue(jIndex))
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Performs the same teardown as DoGoBack: destroys the previews, plays the back sound and
        /// returns to the controllers menu.
        /// </summary>
        public override void HandleJoystickAssertFailure()
        {
            CleanUp();
            MenuPersistentData.MenuSFXPlayBackButtonPressed();
            JoggernautsSceneManager.ReturnToControllersMenu();
        }

        // MARK: Grid Character Selection and Layout

        private void SetupConveyors()
        {
            // Fewer than three players (one or two) use the two-player conveyor.
            if (numberOfPlayers < 3)
            {
                twoPlayerConveyor.SetActive(true);
                fourPlayerConveyor.SetActive(false);
            }
            else
            {
                twoPlayerConveyor.SetActive(false);
                fourPlayerConveyor.SetActive(true);
            }
        }


        /// <summary>
        /// Every WoL member shares one display color taken from the parity of _wolColorCycle: even
        /// gives White, odd gives Black; for example, one cycle from 0 reaches 1 and shows Black.
        /// </summary>
        private CharacterColor GetColorWoL()
        {
            return _wolColorCycle % 2 == 0 ? CharacterColor.White : CharacterColor.Black;
        }

        /// <summary>
        /// Walks all four member slots whatever the player count, so selectorByMemberIndex and the
        /// team must provide four entries.
        /// </summary>
        private void SetupPerTeamMember()
        {
            teamMemberGridSelection = new Vector2[4];
            for (int i = 0; i < 4; ++i)
            {
                JoggernautsTeamMember member = _team.MemberAtIndex(i);

                CharacterColor memberColor = member.color;
                if(member.IsWoL())
                {
                    // The grid holds only C_WoLBoy, so a member on C_WoLGirl is moved there; with
                    // more than one player the cycle is set odd so it still shows Black.
                    if(member.character == CharacterID.C_WoLGirl)
                    {
                        _team.MoveMemberToCharacter(i, CharacterID.C_WoLBoy);
                        if(numberOfPlayers > 1)
                            _wolColorCycle = 1;
                    }
                     // Color for either single or multi-player
                    memberColor = GetColorWoL();
                }

                MenuCharacterSelecter selector = selectorByMemberIndex[i];
                // Only members with both a joystick and a character get a visible selector and a
                // colored button.
                if (member.rewiredPlayerId != JoggernautsJoystickManager.unassignedIndex && member.character != CharacterID.C_None)
                {
                    teamMemberGridSelection[i] = GridPosForCharacter(member.character);

                    int dotIndex = member.PlayerIndicatorDotsIndex();
                    // Both bounds are checked so that an unassigned or out-of-range dot index
                    // never indexes selectorCountSprites.
                    if (dotIndex != JoggernautsJoystickManager.unassignedIndex && dotIndex < selectorCountSprites.Length)
                        selector.dots.sprite = selectorCountSprites[dotIndex];

                    selector.gameObject.SetActive(true);
                    // The selector is placed over the chosen character's button in world space.
                    selector.gameObject.transform.position = buttonsByCharacter[member.character].gameObject.transform.position;
                    selector.SetupForColor(memberColor);

                    buttonsByCharacter[member.character].SetupForColor(memberColor);
                }
                else
                {
                    // (-1, -1) marks the member as off the grid.
                    teamMemberGridSelection[i] = new Vector2(-1, -1);
                    selector.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Refreshes each preview slot by reusing, creating or replacing an instance so it shows
        /// its member's current character and color; MoveTeamMember calls it after every move.
        /// </summary>
        private void SetupCharacterPrefabInstances()
        {
            // Show the right images for the player count to be able to show the right
            // characters as you try them out in the UI

            foreach (Transform t in twoCharacterTransforms)
                t.gameObject.SetActive(numberOfPlayers <= 2);

            // The three-character anchors are active only for exactly three players.
            foreach (Transform t in threeCharacterTransforms)
                t.gameObject.SetActive(numberOfPlayers == 3);

            for (int index = 0; index < characterPrefabInstances.Length; ++index) 
            {
                // Preview slot i shows team member i, including member 1 in single player.
                JoggernautsTeamMember member = _team.MemberAtIndex(index);
                Vector3 pos = PositionForCharacter(index);

                // Remember to clean up any previous instances
                if(characterPrefabInstances[index] != null)
                {
                    // A slot already showing the cached instance for its character is left
                    // untouched: it is not moved or recolored.
                    if (characterPrefabInstances[index] == prefabsByCharacter[member.character])
                        continue;

                    // An outdated instance is only hidden, since it stays cached in
                    // prefabsByCharacter for reuse.
                    characterPrefabInstances[index].gameObject.SetActive(false);
                }

                // Create the new instance for this character
                if(prefabsByCharacter[member.character] == null)
                {
                    // First appearance of this character: create it at the slot and cache it.
                    characterPrefabInstances[index] = PrefabInstanceForMemberAndPosition(member, pos);
                    prefabsByCharacter[member.character] = characterPrefabInstances[index];

                    // Handle WoL colors for display purposes
                    CharacterColor memberColor = member.color;
                    if (member.IsWoL())
                    {
                        memberColor = GetColorWoL();
                        prefabsByCharacter[member.character].pnum = (uint)memberColor;
                        prefabsByCharacter[member.character].GetComponent<ReskinPlayableCharacter>().Reskin();
                    }
                   
                }
                else if(numberOfPlayers == 1 && index == 1)
                {
                    // With one player, slot 1 always gets a fresh instance, because slot 0 holds
                    // the cached one; the previous extra instance is destroyed first.
                    if (characterPrefabInstanceSinglePlayer != null)
                        Destroy(characterPrefabInstanceSinglePlayer.gameObject);

                    characterPrefabInstances[index] = PrefabInstanceForMemberAndPosition(member, pos);
                    characterPrefabInstanceSinglePlayer = characterPrefabInstances[index];

                    CharacterColor memberColor = member.color;
                    // Handle WoL colors for display purposes
                    if (member.IsWoL())
                    {
                        memberColor = GetColorWoL();
                        // Flip color if we chose white
                        memberColor = memberColor == CharacterColor.White ? CharacterColor.Black : CharacterColor.White;
                        characterPrefabInstanceSinglePlayer.pnum = (uint)memberColor;
                        characterPrefabInstanceSinglePlayer.GetComponent<ReskinPlayableCharacter>().Reskin();
                    }
                }
                else
                {
                    // Grab the one already created for that character
                    characterPrefabInstances[index] = prefabsByCharacter[member.character];
                    // Cached instances are reactivated, moved to this slot and reskinned, because
                    // they may have been hidden or used elsewhere.
                    characterPrefabInstances[index].gameObject.SetActive(true);

                    characterPrefabInstances[index].transform.position = pos;

                    // Handle WoL colors for display purposes
                    CharacterColor memberColor = member.color;
                    if (member.IsWoL())
                        memberColor = GetColorWoL();
                    characterPrefabInstances[index].pnum = (uint)memberColor;
                    characterPrefabInstances[index].GetComponent<ReskinPlayableCharacter>().Reskin();
                }

                // Disabling the collider keeps the preview from interacting with the menu scene.
                characterPrefabInstances[index].GetComponent<BoxCollider2D>().enabled = false;     // Don't let them interact with menu yet or they could fall off stage!
            }
        }

        /// <summary>
        /// Spawns a preview from the button's playable prefab; its parent is MenuPersistentData
        /// rather than this menu, which is why CleanUp destroys previews explicitly.
        /// </summary>
        private JoggernautsCharacter PrefabInstanceForMemberAndPosition(JoggernautsTeamMember member, Vector3 position)
        {
            JoggernautsCharacter prefab = buttonsByCharacter[member.character].playableCharacterPrefab;
            JoggernautsCharacter instance = Instantiate(prefab, position, Quaternion.identity);
            instance.transform.SetParent(MenuPersistentData.Instance.transform);
            // Previews are drawn 1.4 times their normal size.
            instance.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);      // Make them a bit bigger for the menu
            instance.pnum = (uint)member.color;                     // Will be refreshed to the correct values immediately afterwards.

            // Abilities are off and gravity is zero, so the preview stays where it was placed.
            instance.GetComponent<CharacterAutorunner>().AbilityPermitted = false;
            instance.Controller.DefaultParameters.Gravity = 0;
            instance.GetComponent<ReskinPlayableCharacter>().Reskin();

            return instance;
        }

        /// <summary>
        /// Maps a preview slot to its anchor; for example, one player gives numPrefab 2, and slot 1
        /// uses twoCharacterTransforms[1]; out-of-range slots return (-1, -1, -1).
        /// </summary>
        private Vector3 PositionForCharacter(int index)
        {
            int numPrefab = numberOfPlayers == 1 ? 2 : numberOfPlayers;
            if (index >= numPrefab || index < 0)
                return new Vector3(-1, -1, -1);

            switch(numPrefab)
            {
                case 2: return twoCharacterTransforms[index].position;
                case 3: return threeCharacterTransforms[index].position;
                case 4: return fourCharacterTransforms[index].position;
                default: return new Vector3(-1, -1, -1);
            }
        }

        /// <summary>
        /// Chooses which color-cycling hint to show; every branch sets all three hint objects, so
        /// calling it again always replaces the previous state.
        /// </summary>
        private void SetupColorToggleExplainations()
        {
            // Conceal this goal if WoL is double so player
            // can tell double wide option from color goal
            if(AllConfirmed() || _team.ActiveMembersCount() == 4)
            {
                colorToggleSinglePlayer.SetActive(false);
                colorToggleSinglePlayerKeyboard.SetActive(false);
                colorToggleMultiplayer.SetActive(false);
                return;
            }

            // One player gets the gamepad hint, swapped for the keyboard hint when member 0 uses a
            // keyboard.
            if(numberOfPlayers == 1)
            {
                colorToggleSinglePlayer.SetActive(true);
                colorToggleSinglePlayerKeyboard.SetActive(false);
                colorToggleMultiplayer.SetActive(false);
                if(_team.MemberAtIndex(0).joystickType == JoystickType.Keyboard)
                {
                    colorToggleSinglePlayer.SetActive(false);
                    colorToggleSinglePlayerKeyboard.SetActive(true);
                }
            }
            else
            {
                colorToggleSinglePlayer.SetActive(false);
                colorToggleSinglePlayerKeyboard.SetActive(false);
                colorToggleMultiplayer.SetActive(true);
                // At exactly four players the multiplayer hint stays visible but its button cannot
                // be pressed.
                if(numberOfPlayers == 4)
                {
                    // Disable this for now since it's a special character.
                    Button colorToggle = colorToggleMultiplayer.GetComponent<Button>();
                    colorToggle.interactable = false;
                }
            }
        }

        // Returns -1, -1 if the character isn't in the grid
        private Vector2 GridPosForCharacter(CharacterID character)
        {
            // Scans the top row and then the bottom row and returns the first match as (column,
            // row); for example, C_Star gives (1, 1) and C_WoLBoy gives (7, 0).
            int c = 0;

            for (int i = 0; i < topRowCharacters.Length; ++i)
                if (topRowCharacters[i] == character)
                    return new Vector2(i, c);

            ++c;
            for (int i = 0; i < bottomRowCharacters.Length; ++i)
                if (bottomRowCharacters[i] == character)
                    return new Vector2(i, c);

            return new Vector2(-1, -1);
        }
        

        /// <summary>
        /// Destroys every cached preview and the single-player extra.
        /// </summary>
        private void DeleteCharacterPrefabInstances()
        {
            foreach (CharacterID c in JoggernautsCharacterInfo.Characters())
            {
                if (prefabsByCharacter[c] != null) 
                    Destroy(prefabsByCharacter[c].gameObject);
            }

            if (characterPrefabInstanceSinglePlayer != null)
                Destroy(characterPrefabInstanceSinglePlayer.gameObject);
        }


        // MARK: Protected input events

        //
        // Completely refreshes the colors and characters everywhere after changes
        // NOTE: jIndex is a rewired player ID
        //
        protected void JoystickIndexWantsPrev(int jIndex)
        {
            // Steps backward through both rows as one ring of fifteen slots and stops at the first
            // slot MoveTeamMember accepts; a confirmed member, or one with no free slot, stays
            // put.
            int teamIndex = _team.RewiredPlayerIDToMemberIndex(jIndex);
            if (teamIndex == JoggernautsJoystickManager.unassignedIndex)
                return;

            Vector2 coord = teamMemberGridSelection[teamIndex];

            int numCharacters = topRowCharacters.Length + bottomRowCharacters.Length;
            for (int i = 0; i < numCharacters; ++i)
            {
                // Passing column 0 wraps to the end of the other row; for example, from (0, 1) the
                // first step lands on (7, 0) and from (1, 0) three steps land on (5, 1).
                int x = (int)coord.x + (-1 * (i + 1));
                int y = (int)coord.y;
                if (x < 0)
                {
                    y = y == 0 ? 1 : 0;
                    x = (y == 0 ? topRowCharacters.Length : bottomRowCharacters.Length) + x;
                    // A second wrap covers offsets longer than the other row; for example, from
                    // (0, 0) step nine goes (-9, 1), then (-2, 1), and lands on (6, 0).
                    if (x < 0)
                    {
                        y = y == 0 ? 1 : 0;
                        x = (y == 0 ? topRowCharacters.Length : bottomRowCharacters.Length) + x;
                    }
                }

                Vector2 newGridPos = new Vector2(x, y);
                if (MoveTeamMember(teamIndex, newGridPos))
                    break;
            }
        }

        //
        // Completely refreshes the colors and characters everywhere after changes
        // NOTE: jIndex is a rewired player ID
        //
        protected void JoystickIndexWantsNext(int jIndex)
        {
            // Forward version of the ring walk: tries up to fifteen slots past the current one and
            // stops at the first accepted move.
            int teamIndex = _team.RewiredPlayerIDToMemberIndex(jIndex);
            if (teamIndex == JoggernautsJoystickManager.unassignedIndex)
                return;

            Vector2 coord = teamMemberGridSelection[teamIndex];

            int numCharacters = topRowCharacters.Length + bottomRowCharacters.Length;
            for (int i = 0; i < numCharacters; ++i)
            {
                int x = (int)coord.x + (i + 1);
                int y = (int)coord.y;
                // Running off a row's end moves to the other row, minus the row length; for
                // example, from (7, 0) the next slot is (0, 1), and from (6, 1) it is (0, 0).
                if (x >= (y == 0 ? topRowCharacters.Length : bottomRowCharacters.Length))
                {
                    y = y == 0 ? 1 : 0;
                    x -= y == 0 ? bottomRowCharacters.Length : topRowCharacters.Length;
                    if (x >= (y == 0 ? topRowCharacters.Length : bottomRowCharacters.Length))
                    {
                        y = y == 0 ? 1 : 0;
                        x -= y == 0 ? bottomRowCharacters.Length : topRowCharacters.Length;
                    }
                }

                Vector2 newGridPos = new Vector2(x, y);
                if (MoveTeamMember(teamIndex, newGridPos))
                    break;
            }
        }

        //
        // Completely refreshes the colors and characters everywhere after changes
        // NOTE: jIndex is a rewired player ID
        //
        protected void JoystickIndexWantsLeft(int jIndex)
        {
            // Moves only within the current row, trying columns leftward from the adjacent one and
            // stopping at the first accepted move; nothing wraps.
            int teamIndex = _team.RewiredPlayerIDToMemberIndex(jIndex);
            if (teamIndex == JoggernautsJoystickManager.unassignedIndex)
                return;

            Vector2 coord = teamMemberGridSelection[teamIndex];

            // Max amount we would need to look
            if ((int)coord.x == 0)
                return;

            for (int i = (int)coord.x - 1; i >= 0; --i)
            {
                int x = i;
                int y = (int)coord.y;

                Vector2 newGridPos = new Vector2(x, y);
                if (MoveTeamMember(teamIndex, newGridPos))
                    break;
            }
        }

        //
        // Completely refreshes the colors and characters everywhere after changes
        // NOTE: jIndex is a rewired player ID
        //
        protected void JoystickIndexWantsRight(int jIndex)
        {
            // Same as left but rightward, bounded by the current row's length.
            int teamIndex = _team.RewiredPlayerIDToMemberIndex(jIndex);
            if (teamIndex == JoggernautsJoystickManager.unassignedIndex)
                return;

            Vector2 coord = teamMemberGridSelection[teamIndex];

             int numMembers = (int)coord.y == 0 ? topRowCharacters.Length : bottomRowCharacters.Length;
            // Max amount we would need to look
            if ((int)coord.x == (numMembers - 1))
                return;

            for (int i = (int)coord.x + 1; i < numMembers; ++i)
            {
                int x = i;
                int y = (int)coord.y;

                Vector2 newGridPos = new Vector2(x, y);
                if (MoveTeamMember(teamIndex, newGridPos))
                    break;
            }
        }

        //
        // Completely refreshes the colors and characters everywhere after changes
        // NOTE: jIndex is a rewired player ID
        //
        protected void JoystickIndexWantsUp(int jIndex)
        {
            // Only from the bottom row: tries the top row at the same column, then alternates
            // outward; from (3, 1) it tries (3, 0), (4, 0), (2, 0), (5, 0), (1, 0) and so on,
            // skipping columns out of range.
            int teamIndex = _team.RewiredPlayerIDToMemberIndex(jIndex);
            if (teamIndex == JoggernautsJoystickManager.unassignedIndex)
                return;

            Vector2 coord = teamMemberGridSelection[teamIndex];

            int numOfTopMembers = topRowCharacters.Length;
            // Offsets run up to the longer row's length, enough to reach every column in either
            // direction.
            int numCharacters = Math.Max(topRowCharacters.Length, bottomRowCharacters.Length);
            if ((int)coord.y == 0)
                return;

            // In the bottom row, lets search out around the top row for any nearby candidates
            for (int i = 0; i < numCharacters; ++i)
            {
                int x = (int)(coord.x + i);
                int y = 0;

                if (x < numOfTopMembers)
                {
                    Vector2 newGridPos = new Vector2(x, y);
                    if (MoveTeamMember(teamIndex, newGridPos))
                        break;
                }

                if (i != 0)
                {
                    x = (int)(coord.x - i);
                    y = 0;

                    if (x >= 0)
                    {
                        Vector2 newGridPos = new Vector2(x, y);
                        if (MoveTeamMember(teamIndex, newGridPos))
                            break;
                    }
                }
            }
        }

        //
        // Completely refreshes the colors and characters everywhere after changes
        // NOTE: jIndex is a rewired player ID
        //
        protected void JoystickIndexWantsDown(int jIndex)
        {
            // Mirror of up, from the top row into the bottom; from (7, 0) column 7 is out of
            // range, so the first candidate is (6, 1).
            int teamIndex = _team.RewiredPlayerIDToMemberIndex(jIndex);
            if (teamIndex == JoggernautsJoystickManager.unassignedIndex)
                return;

            Vector2 coord = teamMemberGridSelection[teamIndex];

            int numOfBottomMembers = bottomRowCharacters.Length;
            int numCharacters = Math.Max(topRowCharacters.Length, bottomRowCharacters.Length);
            if ((int)coord.y == 1)
                return;

            // Already in topRow lets search out around for any nearby candidates
            for (int i = 0; i < numCharacters; ++i)
            {
                int x = (int)(coord.x + i);
                int y = 1;

                if (x < numOfBottomMembers)
                {
                    Vector2 newGridPos = new Vector2(x, y);
                    if (MoveTeamMember(teamIndex, newGridPos))
                        break;
                }

                if (i != 0)
                {
                    x = (int)(coord.x - i);
                    y = 1;

                    if (x >= 0)
                    {
                        Vector2 newGridPos = new Vector2(x, y);
                        if (MoveTeamMember(teamIndex, newGridPos))
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Click-driven color cycling is allowed only for up to three players.
        /// </summary>
        public void TeamMemberOnClick(int memberIndex)
        {
            // Don't cycle the double size character
            if (numberOfPlayers <= 3)
                TeamMemberIndexWantsColorCycle(memberIndex);
        }

        //
        // Completely refreshes the colors and characters everywhere after changes
        //
        protected bool MoveTeamMember(int memberIndex, Vector2 newGridPos)
        {
            // No-op if we said ok
            if (teamMembersConfirmed[memberIndex])
                return false;

            // Row 0 reads topRowCharacters and row 1 bottomRowCharacters at the given column.
            CharacterID character = (int)newGridPos.y == 0 ? topRowCharacters[(int)newGridPos.x] : bottomRowCharacters[(int)newGridPos.x];
            // A C_None slot is a locked character and cannot be chosen.
            if (character == CharacterID.C_None)
                return false;

            // The team decides whether the character can be taken; a refusal makes the caller keep
            // searching.
            if (_team.CharacterAvailable(character))
            {
                CharacterID prevCharacter = _team.MemberAtIndex(memberIndex).character;

                _team.MoveMemberToCharacter(memberIndex, character);
                // Keep track based on the indices to the topRowCharacters and bottomRowCharacters arrays
                teamMemberGridSelection[memberIndex] = newGridPos;

                // The button left behind is reset to no color before the new button is colored.
                buttonsByCharacter[prevCharacter].SetupForColor(CharacterColor.None);

                JoggernautsTeamMember member = _team.MemberAtIndex(memberIndex);
                CharacterColor memberColor = member.color;

                // Handle WoL colorswap mode
                if (member.IsWoL())
                    memberColor = GetColorWoL();

                // Update UI
                MenuCharacterSelecter selecter = selectorByMemberIndex[memberIndex];
                // The selector jumps to the new button and takes the member's display color, which
                // is the shared WoL color for WoL.
                selecter.gameObject.transform.position = buttonsByCharacter[member.character].gameObject.transform.position;
                selecter.SetupForColor(memberColor);
                buttonsByCharacter[member.character].SetupForColor(memberColor);

                // Hardcode so this character is synced
                if (numberOfPlayers == 1)
                {
                    // With one player, member 1 follows member 0's character so the second preview
                    // mirrors the choice; WoL hides the single-player hints, since its color does
                    // not cycle there.
                    _team.MoveMemberToCharacter(1, character);
                    if(member.IsWoL())
                    {
                        colorToggleSinglePlayer.SetActive(false);
                        colorToggleSinglePlayerKeyboard.SetActive(false);
                    }
                    else
                        SetupColorToggleExplainations();
                }

                MenuPersistentData.MenuSFXPlayButtonSelectionChanged();
                // Previews are rebuilt after the team change so they show the new character;
                // returning true tells the caller to stop searching.
                SetupCharacterPrefabInstances();

                return true;
            }

            return false;
        }

        //
        // Completely refreshes the colors and characters everywhere after changes
        //
        protected void TeamMemberIndexWantsColorCycle(int teamMemberIndex)
        {
            // The checks are ordered so that, with one player, index 1 never reads
            // teamMembersConfirmed, which has one entry; that mirrored slot can therefore still be
            // recolored after member 0 confirms.
            if (teamMemberIndex < 0 || 
                (teamMemberIndex == 0 && teamMembersConfirmed[teamMemberIndex]) ||
                (numberOfPlayers > 1 && teamMembersConfirmed[teamMemberIndex]) ||
                (numberOfPlayers > 1 && teamMemberIndex >= numberOfPlayers))
            {
                return;
            }

            JoggernautsTeamMember member = _team.MemberAtIndex(teamMemberIndex);
            CharacterColor newColor = member.color;

            // With four players only WoL can cycle, and it keeps its stored team color, changing
            // only its display color.
            if (numberOfPlayers == 4)
            {
                // Disable cycling colors for 4 players
                // All have unique colors already
                if(!member.IsWoL())
                    return;
            }
            else
            {
                // Otherwise the team picks the next color after the current one.
                newColor = _team.NextAvailableColorAfter(member.color);
            }

            CharacterColor memberColor = newColor;
            if (member.IsWoL())
            {
                // A single-player WoL does not cycle, because its two previews already show both
                // colors.
                if(numberOfPlayers == 1)
                    return;

                // Incrementing flips the shared parity, for example 1 to 2 gives White, so every
                // WoL preview changes together at the next refresh.
                _wolColorCycle += 1;
                memberColor = GetColorWoL();
            }

            // Update UI
            if (numberOfPlayers > 1 || teamMemberIndex == 0)
            {
                // With one player, member 1 has no selector or button of its own, so only its
                // preview is recolored.
                MenuCharacterSelecter selecter = selectorByMemberIndex[teamMemberIndex];
                selecter.SetupForColor(memberColor);
                buttonsByCharacter[member.character].SetupForColor(memberColor);
            }

            // Update the actual character with the new color
            characterPrefabInstances[teamMemberIndex].pnum = (uint)memberColor;
            // The preview gets the display color, while the team stores newColor, which for WoL
            // need not match.
            characterPrefabInstances[teamMemberIndex].GetComponent<ReskinPlayableCharacter>().Reskin();

            _team.MoveMemberToColor(teamMemberIndex, newColor);

            MenuPersistentData.MenuSFXPlayButtonSelectionPressed();
        }

        /// <summary>
        /// The on-screen OK button only continues once everyone is ready.
        /// </summary>
        public void ButtonPressedOk()
        {
            if(AllConfirmed())
                DoContinue();
        }

        /// <summary>
        /// Returns false when Update should stop polling this frame: right after the last member
        /// confirms, or after continuing; players not on the team return true.
        /// </summary>
        protected bool JoystickIndexWantsConfirmOrContinue(int jIndex, bool canContinue = true)
        {
            int teamIndex = _team.RewiredPlayerIDToMemberIndex(jIndex);
            if (teamIndex == JoggernautsJoystickManager.unassignedIndex)
                return true;

            
            if (!teamMembersConfirmed[teamIndex])
            {
                JoggernautsTeamMember member = _team.MemberAtIndex(teamIndex);
                // Confirming hides the selector and shows the button in its OK state, tinted from
                // okColors by the member's color.
                teamMembersConfirmed[teamIndex] = true;

                MenuCharacterSelecter selecter = selectorByMemberIndex[teamIndex];
                selecter.gameObject.SetActive(false);

                buttonsByCharacter[member.character].SetupForOk(true, okColors[(uint)member.color - 1]);

                MenuPersistentData.MenuSFXPlayButtonSelectionPressed();

                SetAllConfirmedState(AllConfirmed());
                // Every confirmation refreshes the overlay and OK buttons; confirming the last
                // member returns false so the same frame handles no more input.
                return !AllConfirmed();
            }
            else if (canContinue && AllConfirmed())
            {
                DoContinue();
                return false;
            }

            return true;
        }

        protected void DoContinue()
        {
            // Previews are destroyed before prefabs are assigned and the scene changes.
            CleanUp();

            int numPrefab = numberOfPlayers == 1 ? 2 : numberOfPlayers;
            for (int i = 0; i < numPrefab; ++i)
            {
                // Each preview slot's member gets a prefab, so with one player member 1 is set up
                // too.
                JoggernautsTeamMember member = _team.MemberAtIndex(i);

                JoggernautsPlayableCharacter prefab = buttonsByCharacter[member.character].playableCharacterPrefab;
                if(member.IsWoL())
                {
                    // A Black WoL, or the mirrored second single-player slot, switches to the
                    // second WoL prefab and its character ID; for example, a single White WoL
                    // leaves slot 0 on the base prefab and gives slot 1 the alternate, matching
                    // the previews.
                    if(GetColorWoL() == CharacterColor.Black || (numberOfPlayers == 1 && i == 1))
                    {
                        prefab = buttonsByCharacter[member.character].wolPlayableCharacterPrefabs[1];
                        _team.MoveMemberToCharacter(i, prefab.joggernautsCharacterID);
                    }
                }
                _team.SetMemberPrefab(i, prefab);
            }

            MenuPersistentData.MenuSFXPlayButtonSelectionPressed();
            // The team's WoL characters are refreshed after all prefabs are set, then the next
            // scene is chosen.
            _team.RefreshWoLChars();
            AllCharactersSelected();
        }

        // MARK: Protected View-related stuff

        protected bool AllConfirmed()
        {
            // Plain AND over the per-member flags.
            bool allConfirmed = true;
            for(uint i = 0 ; i < teamMembersConfirmed.Length; ++i)
                allConfirmed &= teamMembersConfirmed[i];

            return allConfirmed;
        }

        /// <summary>
        /// Updates the overlay, the hint visibility and the OK button pair together, in both
        /// directions.
        /// </summary>
        protected void SetAllConfirmedState(bool state)
        {
            readyConfirmOverlay.SetActive(state);
            SetupColorToggleExplainations();

            okButtonSelect.SetActive(!state);
            okButtonAnimated.SetActive(state);
            okButtonAnimated.GetComponent<Animator>().Play(state ? "OkReady" : "OkIdle");
        }

        /// <summary>
        /// Picks the next scene from the current game mode: Story remembers the team and goes to
        /// controller mode for one player or world select otherwise, and Party and TeamVersusTeam
        /// go to the deck; any other mode leaves the scene unchanged.
        /// </summary>
        protected void AllCharactersSelected()
        {
            SceneName nextScene = SceneName.None;

            switch (MenuPersistentData.Instance.currentMode)
            {
                case GameMode.Story:
                    _team.RememberThisTeam(true);
                    if (_team.IsSinglePlayer)
                        nextScene = SceneName.Shared125_controllerMode;
                    else
                        nextScene = SceneName.Story220_worldSelect;
                break;
                case GameMode.Party:
                    nextScene = SceneName.Shared140_deck;
                break;
                case GameMode.TeamVersusTeam:
                    nextScene = SceneName.Shared140_deck;
                break;
            }

            if (nextScene != SceneName.None)
                JoggernautsSceneManager.TransitionToShipMenuScene(nextScene);
        }

        /// <summary>
        /// A confirmed member is unconfirmed and true is returned; an unconfirmed member leaves the
        /// menu and false is returned, unless canBack is false, in which case nothing happens.
        /// </summary>
        protected bool JoystickIndexWantsCancel(int jIndex, bool canBack = true)
        {
            int teamIndex = _team.RewiredPlayerIDToMemberIndex(jIndex);
            if (teamIndex == JoggernautsJoystickManager.unassignedIndex)
                return true;

            if(teamMembersConfirmed[teamIndex])
            {
                teamMembersConfirmed[teamIndex] = false;
                // Unconfirming always clears the ready state, because at least one member is now
                // choosing again.
                SetAllConfirmedState(AllConfirmed());

                JoggernautsTeamMember member = _team.MemberAtIndex(teamIndex);

                // The button leaves its OK state and the selector reappears, so the member can
                // move again.
                buttonsByCharacter[member.character].SetupForOk(false, okColors[(uint)member.color - 1]);

                MenuCharacterSelecter selecter = selectorByMemberIndex[teamIndex];
                selecter.gameObject.SetActive(true);

                MenuPersistentData.MenuSFXPlayBackButtonPressed();
                return true;
            }
            else
            {
                if(canBack == false)
                    return true;

                DoGoBack();
                return false;
            }
        }

        /// <summary>
        /// Previews are destroyed before returning to the controllers menu.
        /// </summary>
        protected void DoGoBack()
        {
            CleanUp();
            JoggernautsSceneManager.ReturnToControllersMenu();
            MenuPersistentData.MenuSFXPlayBackButtonPressed();
        }

        /// <summary>
        /// Single teardown point shared by continue, back and joystick assert failure.
        /// </summary>
        protected void CleanUp()
        {
            DeleteCharacterPrefabInstances();
        }

        public void ButtonPressedCharacter() { }
    }
}
