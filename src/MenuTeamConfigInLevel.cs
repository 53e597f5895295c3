/*
 * Runs the in-level overlay where players join, leave or swap controllers mid-level, either on
 * request or after a controller disconnects. Show and Hide switch the overlay through
 * PersistentOverlayCanvasManager. OnEnable resets every panel, applies the controller pause, opens
 * joystick enrollment and listens for disconnects; OnDisable undoes the pause, enrollment and
 * listener. Each frame Update polls every Rewired player to join, leave, continue or quit. The
 * restart, quit and single-player-warning panels block that polling until they close. Continuing
 * finalizes the team's joystick assignments, remaps input for play, and then resumes, restarts or
 * quits the level.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using MoreMountains.Tools;
using Rewired;

namespace DalviBex.Joggernauts
{
    public class MenuTeamConfigInLevel : Singleton<MenuTeamConfigInLevel>
    {
        /// <summary>
        /// Shown when one player tries to continue alone with a controller that does not support
        /// single-player mode.
        /// </summary>
        public GameObject singlePlayerWarningPanel;

        public GameObject confirmRestartPanel;
        /// <summary>
        /// Shows the "restart level" or "restart from checkpoint" wording, picked by whether the
        /// session has a checkpoint.
        /// </summary>
        public GameObject confirmRestartLabelLevel;
        public GameObject confirmRestartLabelCheckpoint;
        public GameObject confirmRestartCancelButton;

        public GameObject confirmQuitPanel;
        public GameObject confirmQuitCancelButton;

        public GameObject waitingPanel;

        public GameObject changeTeamTitle;
        public GameObject disconnectTitle;
        public GameObject resumeLevelActionLabel;
        public GameObject restartLevelActionLabel;
        public GameObject okActionLabel;

        /// <summary>
        /// Indexed by each member's PlayerIndicatorDotsIndex; indices outside the array are
        /// skipped.
        /// </summary>
        public Sprite[] indicatorSprites;

        /// <summary>
        /// Used for Story and Party; the eight-slot set is used for TeamVersusTeam.
        /// </summary>
        public MenuControllerButtonInLevel[] controllerButtonsFourUp;
        public MenuControllerButtonInLevel[] controllerButtonsEightUp;

        [Header("FMOD")]
        [FMODUnity.EventRef]
        public string controllerJoinSFX;
        [FMODUnity.EventRef]
        public string controllerDropSFX;

        protected bool _warningPanelOpen;

        protected bool _confirmRestartPanelOpen;
        /// <summary>
        /// Set by the Cancel button and consumed by Update a frame later, which then clears the
        /// open flag.
        /// </summary>
        protected bool _confirmRestartPanelWantsCancel;

        protected bool _confirmQuitPanelOpen;
        protected bool _confirmQuitPanelWantsCancel;

        /// <summary>
        /// Stays static alongside the other mode flags below, which persist across enables of this
        /// component.
        /// </summary>
        protected int _restoreMenuRwPlayerId;

        protected MenuControllerButtonInLevel[] _controllerButtons;

        protected JoggernautsTeam _team;

        protected static bool _isShowingDisconnect;

        /// <summary>
        /// Static, so the HideAfter and Hide helpers can block input without an instance. OnEnable
        /// sets it back to true.
        /// </summary>
        protected static bool _shouldTakeInput = false;

        /// <summary>
        /// True while a restart is pending and the overlay stays up with the waiting panel until
        /// HideIfWaiting runs.
        /// </summary>
        protected static bool _isWaiting;

        /// <summary>
        /// The flag must be set before the overlay shows, because OnEnable reads it to pick the
        /// title and action labels.
        /// </summary>
        public static void Show(bool isDisconnect = false)
        {
            _isShowingDisconnect = isDisconnect;
            PersistentOverlayCanvasManager.Instance.Show(PersistentOverlayCanvasManager.Instance.inLevelTeamConfig.gameObject);
        }

        public static void Hide()
        {
            PersistentOverlayCanvasManager.Instance.Hide(PersistentOverlayCanvasManager.Instance.inLevelTeamConfig.gameObject);
            _shouldTakeInput = false;
        }

        /// <summary>
        /// Blocks input at once but hides only after a real-time delay, so the delay still passes
        /// while the game is paused.
        /// </summary>
        public static IEnumerator HideAfter(float seconds)
        {
            _shouldTakeInput = false;
            yield return new WaitForSecondsRealtime(seconds);
            Hide();
        }

        /// <summary>
        /// Does nothing unless WaitToHide was called, so a call made when no restart is pending
        /// leaves the overlay alone.
        /// </summary>
        public static void HideIfWaiting()
        {
            if (_isWaiting)
            {
                _isWaiting = false;
                Hide();
            }
        }

        protected void WaitToHide()
        {
            _shouldTakeInput = false;
            waitingPanel.SetActive(true);
            _isWaiting = true;
        }

        /// <summary>
        /// Resets every panel and flag, so each opening starts clean even if the last one closed
        /// mid-prompt. SetupFromMode must run before SetupControllerButtons, which loops over the
        /// chosen button set.
        /// </summary>
        protected void OnEnable()
        {
            _shouldTakeInput = true;

            singlePlayerWarningPanel.SetActive(false);
            _warningPanelOpen = false;

            confirmRestartPanel.SetActive(false);

            _confirmRestartPanelOpen = false;
            _confirmRestartPanelWantsCancel = false;

            confirmQuitPanel.SetActive(false);

            _confirmQuitPanelOpen = false;
            _confirmQuitPanelWantsCancel = false;

            _isWaiting = false;
            waitingPanel.SetActive(false);

            // Pauses play under the Controllers pause type while the overlay is up; OnDisable
            // lifts it.
            JoggernautsGameManager.JogInstance.SetNonUserPause(PauseType.Controllers, true);
            JoggernautsJoystickManager.Instance.GiveMenuControlToAllJoysticks();

            SetupFromMode();
            _team = JoggernautsGameManager.JogInstance.GetTeamAtIndex(0);


            changeTeamTitle.SetActive(!_isShowingDisconnect);
            disconnectTitle.SetActive(_isShowingDisconnect);

            JoggernautsJoystickManager.Instance.BeginJoystickEnrollmentPeriod();
            // The matching unsubscribe in OnDisable keeps repeated openings from stacking
            // handlers.
            ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;

            SetupControllerButtons();
        }

        protected void OnDisable()
        {
            JoggernautsGameManager.JogInstance.SetNonUserPause(PauseType.Controllers, false);

            JoggernautsJoystickManager.Instance.EndJoystickEnrollmentPeriod();
            ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
        }

        /// <summary>
        /// Deactivates the member using the controller before it disconnects, but only when that
        /// member has an assigned Rewired player.
        /// </summary>
        private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
        {
            JoggernautsTeamMember member = _team.MemberWithRwJoystickId(args.controllerId);
            if (member != null)
            {
                if (member.rewiredPlayerId != JoggernautsJoystickManager.unassignedIndex)
                {
                    JoystickWantsDeactivation(member.rewiredPlayerId);
                }
            }
        }

        protected void Update()
        {
            if (!_shouldTakeInput)
            {
                return;
            }
            if (_team == null)
            {
                return;
            }

            // On the frame a cancel is noticed, no player input is read; polling resumes on the
            // next frame.
            if (_confirmRestartPanelWantsCancel)
            {
                _confirmRestartPanelWantsCancel = false;
                _confirmRestartPanelOpen = false;
                return;
            }

            if (_confirmRestartPanelOpen)
            {
                return;
            }

            if (_confirmQuitPanelWantsCancel)
            {
                _confirmQuitPanelWantsCancel = false;
                _confirmQuitPanelOpen = false;
                return;
            }

            if (_confirmQuitPanelOpen)
            {
                return;
            }


            // Polls every Rewired player each frame. A return ends polling for the rest of this
            // frame, while a continue skips only the current player.
            for (int rwPlayerId = 0; rwPlayerId < ReInput.players.playerCount; rwPlayerId++)
            {
                Player rwPlayer = ReInput.players.GetPlayer(rwPlayerId);

                // Players with no joystick attached toggle membership with both bumpers, when one
                // is newly pressed while the other is held. Player 0 can also toggle with Start.
                // Submit asks to continue.
                if (rwPlayer.controllers.joystickCount == 0) {
                    if (
                        (rwPlayer.GetButtonDown(RwAction.LeftBumper) && rwPlayer.GetButton(RwAction.RightBumper))
				        || (rwPlayer.GetButtonDown(RwAction.RightBumper) && rwPlayer.GetButton(RwAction.LeftBumper))
                        || (rwPlayer.id == 0 && rwPlayer.GetButtonDown(RwAction.Start))
                    )
                    {
                        if (_team.RewiredPlayerIDToMemberIndex(rwPlayerId) == JoggernautsJoystickManager.unassignedIndex)
                        {
                            JoystickWantsActivation(rwPlayerId);
                        }
                        else
                        {
                            JoystickWantsDeactivation(rwPlayerId);
                        }
                    }
                    else if (rwPlayer.GetButtonDown(RwAction.UISubmit))
                    {
                        // MemberWantsContinue returns false once it has acted (continued or opened
                        // a panel), so polling stops for the frame.
                        if (!MemberWantsContinue(_team.MemberWithRwPlayerId(rwPlayerId)))
                        {
                            return;
                        }
                    }

                }else {
                    // For joystick players, Submit asks to continue. Start on Switch or Action3 on
                    // PC asks to quit. Either press first dismisses an open single-player warning
                    // and nothing else.
                    bool pauseButtonPressed = rwPlayer.GetButtonDown(RwAction.UISubmit);
                    bool alternatePauseButtonPressed = false;
                    if (LocalizationAndPlatform.Instance.displayedPlatform == Platform.nintendoSwitch)
                    {
                        if (rwPlayer.GetButtonDown(RwAction.Start))
                        {
                            alternatePauseButtonPressed = true;
                        }
                    }
                    else if (LocalizationAndPlatform.Instance.displayedPlatform == Platform.pc)
                    {
                        if (rwPlayer.GetButtonDown(RwAction.UIAction3))
                        {
                            alternatePauseButtonPressed = true;
                        }
                    }
                    if (pauseButtonPressed || alternatePauseButtonPressed)
                    {
                        if (_warningPanelOpen)
                        {
                            _warningPanelOpen = false;
                            singlePlayerWarningPanel.SetActive(false);
                            return;
                        }

                        if (alternatePauseButtonPressed)
                        {
                            SomeoneWantsQuit(rwPlayerId);
                            return;
                        }
                        else
                        {
                            if (!MemberWantsContinue(_team.MemberWithRwPlayerId(rwPlayerId)))
                            {
                                return;
                            }
                        }
                    }
                    // While the warning is open, no player can join or leave.
                    if (_warningPanelOpen)
                    {
                        continue;
                    }
                    // On Switch, joining is checked every frame while both bumpers are held.
                    // JoystickWantsActivation ignores players who are already members. On PC,
                    // joining is a new Start press.
                    if (
                        (LocalizationAndPlatform.Instance.displayedPlatform == Platform.nintendoSwitch && rwPlayer.GetButton(RwAction.LeftBumper) && rwPlayer.GetButton(RwAction.RightBumper))
                        || (LocalizationAndPlatform.Instance.displayedPlatform == Platform.pc                    && rwPlayer.GetButtonDown(RwAction.Start))
                    )
                    {
                        JoystickWantsActivation(rwPlayerId);
                    }
                    else if (rwPlayer.GetButtonDown(RwAction.UIAction2))
                    {
                        JoystickWantsDeactivation(rwPlayerId);
                    }

                }

                
            }
        }

        /// <summary>
        /// Game modes not listed leave _controllerButtons as it was.
        /// </summary>
        protected void SetupFromMode()
        {
            switch (MenuPersistentData.Instance.currentMode)
            {
                case GameMode.Story:
                    _controllerButtons = controllerButtonsFourUp;
                    break;
                case GameMode.Party:
                    _controllerButtons = controllerButtonsFourUp;
                    break;
                case GameMode.TeamVersusTeam:
                    _controllerButtons = controllerButtonsEightUp;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds every slot from the team's current state. It also picks the action label:
        /// restart when the joystick count change forces one, otherwise OK, or Resume when opened
        /// for a disconnect. Slot i shows the member whose screen order is i, if that member has a
        /// joystick. Otherwise it takes the next id from the list of keyboard players not on the
        /// team.
        /// </summary>
        protected void SetupControllerButtons()
        {
            int[] inactiveRewiredPlayerIdsInReverseOrder = _team.KeyboardRwPlayersNotOnTeam();
            int reversePlayerIndex = 0;

            int numberOfJoysticksWithReservedSlots = _team.LastFinalizedCopy.CurrentNumberOfAssignedJoysticks();
            int numberOfJoysticksWithUnreservedSlots = _team.CurrentNumberOfAssignedJoysticks();
            if (DoesNeedRestart(numberOfJoysticksWithReservedSlots, numberOfJoysticksWithUnreservedSlots))
            {
                restartLevelActionLabel.SetActive(true);
                okActionLabel.SetActive(false);
                resumeLevelActionLabel.SetActive(false);
            }
            else
            {
                restartLevelActionLabel.SetActive(false);
                okActionLabel.SetActive(!_isShowingDisconnect);
                resumeLevelActionLabel.SetActive(_isShowingDisconnect);
            }

            for (int i = 0; i < _controllerButtons.Length; i++)
            {
                JoggernautsTeamMember member = _team.MemberWithTeamSetupScreenOrder(i);
                bool isMemberJoystick = member != null && member.HasAssignedJoystick();
                // Each empty slot uses up one entry of the inactive list, in order.
                int rwPlayerId = (isMemberJoystick) ? member.rewiredPlayerId : inactiveRewiredPlayerIdsInReverseOrder[reversePlayerIndex++];
                // Slots past the count of joysticks from the last finalized team are flagged
                // unreserved. For example, with 2 reserved, slot index 2 gives 3 > 2, so it is
                // true.
                _controllerButtons[i].SetupForConfirmedState(isMemberJoystick, (i + 1 > numberOfJoysticksWithReservedSlots), rwPlayerId);
                if (isMemberJoystick)
                {
                    int indicatorIndex = member.PlayerIndicatorDotsIndex();
                    if (indicatorIndex != JoggernautsJoystickManager.unassignedIndex && indicatorIndex < indicatorSprites.Length)
                    {
                        _controllerButtons[i].SetupForPlayerJoystick(indicatorSprites[indicatorIndex], member, _team);
                    }
                }
            }
        }
        /// <summary>
        /// Needs a restart when the team grows from two or fewer joysticks to more than two, or
        /// when a team of exactly 3 or 4 changes count at all. For example, 2 to 3 is true, 2 to 1
        /// is false, 3 to 2 is true and 4 to 4 is false. Expected counts above 4 never return true.
        /// </summary>
        protected bool DoesNeedRestart(int expectedJoysticks, int assignedJoysticks)
        {
            return ((expectedJoysticks <= 2 && assignedJoysticks > 2) || (expectedJoysticks == 3 && assignedJoysticks != 3) || (expectedJoysticks == 4 && assignedJoysticks != 4));
        }

        /// <summary>
        /// Adds the player as a member, then gives them the first unfilled slot, plays the join
        /// sound and rebuilds. If every slot is filled, the member stays added without a screen
        /// order and nothing is rebuilt.
        /// </summary>
        protected void JoystickWantsActivation(int rwPlayerId)
        {
            if (_team.RewiredPlayerIDToMemberIndex(rwPlayerId) != JoggernautsJoystickManager.unassignedIndex)
            {
                return;
            }

            Player rwPlayer = ReInput.players.GetPlayer(rwPlayerId);
            JoystickType joystickOrKeyboard = JoggernautsJoystickManager.Instance.JoystickTypeForRewiredPlayer(rwPlayer);
            int indexAdded = _team.AddMemberForJoystick(rwPlayerId, joystickOrKeyboard, rwPlayer.name);
            // AddMemberForJoystick signals failure by returning unassignedIndex.
            if (indexAdded == JoggernautsJoystickManager.unassignedIndex)
            {
                return;
            }

            for (int i = 0; i < _controllerButtons.Length; i++)
            {
                if (!_controllerButtons[i].IsFilled)
                {
                    _team.MemberAtIndex(indexAdded).teamSetupScreenOrder = i;

                    if (!string.IsNullOrEmpty(controllerJoinSFX)) {
                        FMODUnity.RuntimeManager.PlayOneShot(controllerJoinSFX, Vector3.zero);
                    }

                    SetupControllerButtons();
                    return;
                }
            }
        }

        /// <summary>
        /// The drop sound and rebuild happen only when the member occupied a filled slot that is
        /// within range. That check is taken before DeactivateJoystickAtMemberIndex runs.
        /// </summary>
        protected void JoystickWantsDeactivation(int rwPlayerId)
        {
            int memberIndex = _team.RewiredPlayerIDToMemberIndex(rwPlayerId);
            JoggernautsTeamMember member = _team.MemberAtIndex(memberIndex);
            if (member == null)
            {
                return;
            }

            bool shouldRemove = (member.HasTeamSetupScreenOrder() && member.teamSetupScreenOrder < _controllerButtons.Length && _controllerButtons[member.teamSetupScreenOrder].IsFilled);
            _team.DeactivateJoystickAtMemberIndex(memberIndex);

            if (shouldRemove)
            {
                if (!string.IsNullOrEmpty(controllerDropSFX)) {
                    FMODUnity.RuntimeManager.PlayOneShot(controllerDropSFX, Vector3.zero);
                }

                SetupControllerButtons();
            }
        }

        /// <summary>
        /// Opens the quit prompt with Cancel preselected and gives menu control to the player who
        /// asked.
        /// </summary>
        protected void SomeoneWantsQuit(int rwPlayerId)
        {
            _confirmQuitPanelOpen = true;
            confirmQuitPanel.SetActive(true);
            EventSystem.current.SetSelectedGameObject(confirmQuitCancelButton);
            JoggernautsJoystickManager.Instance.GiveMenuControlToRewiredPlayerId(rwPlayerId);
        }

        /// <summary>
        /// A return of true means nothing was done and Update should keep polling; false means it
        /// acted. Polling carries on when there is no member or no assigned joystick. It also
        /// carries on for a lone joystick player who is not attempting single-player mode.
        /// </summary>
        protected bool MemberWantsContinue(JoggernautsTeamMember member)
        {
            if (member == null)
            {
                return true;
            }

            int assignedJoysticks = _team.CurrentNumberOfAssignedJoysticks();
            if (assignedJoysticks < 1)
            {
                return true;
            }

            if (assignedJoysticks == 1)
            {
                if (!_team.IsAttemptingSinglePlayer(member))
                {
                    return true;
                }
                // A lone player whose controller cannot play solo gets the warning and error sound
                // instead of continuing.
                if (!_team.SingleAssignedJoystickSupportsSinglePlayerMode())
                {
                    _warningPanelOpen = true;
                    singlePlayerWarningPanel.SetActive(true);
                    MenuPersistentData.MenuSFXPlayError();
                    return false;
                }
            }

            // The restart prompt is preferred over continuing. A nonzero spawnCheckPointX selects
            // the checkpoint wording, and menu control goes to the player who asked.
            if (DoesNeedRestart(_team.LastFinalizedCopy.CurrentNumberOfAssignedJoysticks(), assignedJoysticks))
            {
                JoggernautsLevelManager levelManager = JoggernautsLevelManager.GetInstanceForTeam(_team);
                bool isLoadingFromCheckpoint = (levelManager.TeamSession.spawnCheckPointX != 0f);

                confirmRestartLabelLevel.SetActive(!isLoadingFromCheckpoint);
                confirmRestartLabelCheckpoint.SetActive(isLoadingFromCheckpoint);

                _confirmRestartPanelOpen = true;
                confirmRestartPanel.SetActive(true);
                EventSystem.current.SetSelectedGameObject(confirmRestartCancelButton);
                JoggernautsJoystickManager.Instance.GiveMenuControlToRewiredPlayerId(member.rewiredPlayerId);
                return false;
            }

            // During a user pause, menu control goes to this player before continuing.
            if (JoggernautsGameManager.JogInstance.InUserPause())
            {
                JoggernautsJoystickManager.Instance.GiveMenuControlToRewiredPlayerId(member.rewiredPlayerId);
            }

            ActuallyContinueFromScreen();
            return false;
        }

        public void ButtonPressedRequestQuit()
        {
            // Quit requested from a UI button is credited to the team's first member.
            SomeoneWantsQuit(_team.MemberAtIndex(0).rewiredPlayerId);
        }

        public void ButtonPressedRestartCancel()
        {
            // Lets Update consume the cancel on its next frame, then returns menu control to every
            // joystick.
            _confirmRestartPanelWantsCancel = true;
            confirmRestartPanel.SetActive(false);
            EventSystem.current.SetSelectedGameObject(null);
            JoggernautsJoystickManager.Instance.GiveMenuControlToAllJoysticks();
        }

        public void ButtonPressedRestartConfirm()
        {
            confirmRestartPanel.SetActive(false);
            EventSystem.current.SetSelectedGameObject(null);
            JoggernautsJoystickManager.Instance.GiveMenuControlToAllJoysticks();
            ActuallyContinueFromScreen(true);
        }

        public void ButtonPressedQuitCancel()
        {
            _confirmQuitPanelWantsCancel = true;
            confirmQuitPanel.SetActive(false);
            EventSystem.current.SetSelectedGameObject(null);
            JoggernautsJoystickManager.Instance.GiveMenuControlToAllJoysticks();
        }

        /// <summary>
        /// Commits assignments with false, unlike continuing, which passes true. It then remaps
        /// input, quits the level early and hides the overlay.
        /// </summary>
        public void ButtonPressedQuitConfirm()
        {
            _team.FinalizeJoystickMemberAssignments(false);
            JoggernautsJoystickManager.Instance.RemapInputForPlayMode();

            confirmQuitPanel.SetActive(false);
            EventSystem.current.SetSelectedGameObject(null);
            JoggernautsJoystickManager.Instance.GiveMenuControlToAllJoysticks();

            JoggernautsLevelManager levelManager = JoggernautsLevelManager.GetInstanceForTeam(_team);
            levelManager.QuitLevelBeforeComplete();

            Hide();
        }

        /// <summary>
        /// Commits assignments and remaps input before touching the level. A restart keeps the
        /// overlay up with the waiting panel until HideIfWaiting. Otherwise it asks the level to
        /// refresh its players and hides at once.
        /// </summary>
        protected void ActuallyContinueFromScreen(bool restart = false)
        {
            _team.FinalizeJoystickMemberAssignments(true);
            JoggernautsJoystickManager.Instance.RemapInputForPlayMode();

            MenuPersistentData.MenuSFXPlayButtonSelectionPressed();

            JoggernautsLevelManager levelManager = JoggernautsLevelManager.GetInstanceForTeam(_team);
            if (restart)
            {
                levelManager.RestartLevel();
                WaitToHide();
            }
            else
            {
                levelManager.RequestRefreshPlayers = true;
                Hide();
            }
        }
    }
}
