using UnityEngine;
using UnityEngine.UI;
using Rewired;
using MoreMountains.Tools;
using FMODUnity;

namespace DalviBex.Joggernauts {
	public class MenuControllersManager : ManagedMenu<MenuControllersManager>, IHandlesJoystickAssertFailure {
		public GameObject modeStoryParent;
		public GameObject modePartyParent;
		public Sprite[] indicatorSprites;
		public GameObject singlePlayerWarningPanel;
		
		public MenuControllerButton[] controllerButtonsFourUp;
		public MenuControllerButton[] controllerButtonsEightUp;

		[Header("FMOD")]
		[EventRef]
		public string controllerJoinSFX = null;
		[EventRef]
		public string controllerDropSFX = null;

		private bool _warningPanelOpen = false;
		private MenuControllerButton[] _controllerButtons;
		private JoggernautsTeam _team;

		protected override void Awake() {
			base.Awake();
		}

		void Start() {
			singlePlayerWarningPanel.SetActive( false );

			SetupFromMode();

			_team = JoggernautsGameManager.JogInstance.GetTeamAtIndex(0);

			if (_team.IsSinglePlayer) {
				// Assume the player is doing the single player controller screen.
				// If we're in single player, that means our previously-used controller broke.
				// Rebuild the team from scratch

				JoggernautsGameManager.JogInstance.ResetTeams();
				_team = JoggernautsGameManager.JogInstance.GetTeamAtIndex(0);
			}

			SetupControllerButtons();
		}

		public override void GoBack() {
			base.GoBack();
			JoystickWantsBack(JoggernautsJoystickManager.unassignedIndex);
		}

		protected override void OnEnable() {
			JoggernautsJoystickManager.Instance.BeginJoystickEnrollmentPeriod();
			ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
			base.OnEnable();
		}

		protected override void OnDisable() {
			JoggernautsJoystickManager.Instance.EndJoystickEnrollmentPeriod();
			ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
			base.OnDisable();
		}

		void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args) {
			JoggernautsTeamMember member = _team.MemberWithRwJoystickId(args.controllerId);
			if (member != null && member.rewiredPlayerId != JoggernautsJoystickManager.unassignedIndex) {
				JoystickWantsDeactivation(member.rewiredPlayerId);
			}
		}

		protected override void Update() {
			if (!ShouldAcceptInput()) {
				return;
			}

			for (int n = 0; n < ReInput.players.playerCount; n++) {
				Player rwPlayer = ReInput.players.GetPlayer(n);
			
				if (rwPlayer.controllers.joystickCount == 0) {
					if ((rwPlayer.GetButtonDown(RwAction.LeftBumper) && rwPlayer.GetButton(RwAction.RightBumper)) ||
						(rwPlayer.GetButtonDown(RwAction.RightBumper) && rwPlayer.GetButton(RwAction.LeftBumper)) ||
						((rwPlayer.id == 0) && rwPlayer.GetButtonDown(RwAction.Start))) {
						if (_team.RewiredPlayerIDToMemberIndex(n) == JoggernautsJoystickManager.unassignedIndex) {
							// Add the joystick to the team

							JoystickWantsActivation(n);
						} else {
							JoystickWantsDeactivation(n);
						}
					} else if (rwPlayer.GetButtonDown(RwAction.UISubmit)) {
						if (!JoystickWantsContinue(n)) {
							// Stop processing because this method might call SceneManager to change scenes.
							return;
						}
					} else if (rwPlayer.GetButtonDown(RwAction.UICancel)) {
						JoystickWantsBack(n);

						// Stop processing because this often changes scenes.

						return;
					}			
				} else {
					if (((LocalizationAndPlatform.Instance.displayedPlatform == Platform.nintendoSwitch) &&
						   (rwPlayer.GetButton(RwAction.LeftBumper) && rwPlayer.GetButton(RwAction.RightBumper))) ||
						((LocalizationAndPlatform.Instance.displayedPlatform == Platform.pc) && rwPlayer.GetButtonDown(RwAction.Start)))
					{
						JoystickWantsActivation(n);
					} else if (rwPlayer.GetButtonDown(RwAction.UIAction2)) {
						JoystickWantsDeactivation(n);
					} else if (rwPlayer.GetButtonDown(RwAction.UISubmit)) {
						if (!JoystickWantsContinue(n)) {
							// Stop processing because this method might call SceneManager to change scenes.
							return;
						}
					} else if (rwPlayer.GetButtonDown(RwAction.UICancel)) {
						JoystickWantsBack(n);

						// Stop processing because this often changes scenes.

						return;
					}
				}
			}
		}

		private void SetupControllerButtons() {
			// Set the inputs...

			int[] boardingButtonsKeyboardPlayerIds = _team.KeyboardRwPlayersNotOnTeam();
			int n_boardingButton = 0;

			// Exactly n controller buttons.

			for (int n = 0; n < _controllerButtons.Length; n++) {
				JoggernautsTeamMember member = _team.MemberWithTeamSetupScreenOrder(n);
				bool isFilled = member != null && member.HasAssignedJoystick();
				// Only 4 keyboard players exist: a member on another player, and the eight-up (TvT) buttons past them, show no keys (-1).
				int keyboardId = isFilled ? (member.rewiredPlayerId < 4 ? member.rewiredPlayerId : -1) : (n_boardingButton < boardingButtonsKeyboardPlayerIds.Length ? boardingButtonsKeyboardPlayerIds[n_boardingButton++] : -1);

				_controllerButtons[n].SetupForConfirmedState(isFilled, keyboardId);
				
				if (isFilled) {
					int colorIndex = member.PlayerIndicatorDotsIndex();
		
					if (colorIndex != JoggernautsJoystickManager.unassignedIndex && colorIndex < indicatorSprites.Length) {
						_controllerButtons[n].SetupForPlayerJoystick(indicatorSprites[colorIndex], member.joystickType);
					}
				}
			}
		}

		protected void JoystickWantsActivation(int rwPlayerId) {
			if (_team.RewiredPlayerIDToMemberIndex(rwPlayerId) != JoggernautsJoystickManager.unassignedIndex) {
				// That joystick's already active.

				return;
			}

			Player rwPlayer = ReInput.players.GetPlayer(rwPlayerId);
			JoystickType joystickType = JoggernautsJoystickManager.Instance.JoystickTypeForRewiredPlayer(rwPlayer);
			int outIndex = _team.AddMemberForJoystick(rwPlayerId, joystickType, rwPlayer.name);

			if (outIndex == JoggernautsJoystickManager.unassignedIndex) {
				return;
			}

			// Find the next unfilled item, and only update it.
			for (int n = 0; n < _controllerButtons.Length; n++) {
				if (!_controllerButtons[n].IsFilled) {
					_team.MemberAtIndex(outIndex).teamSetupScreenOrder = n;

					if (!string.IsNullOrEmpty(controllerJoinSFX))
					{
						RuntimeManager.PlayOneShot(controllerJoinSFX);
					}

					SetupControllerButtons();
					return;
				}
			}
		}

		protected void JoystickWantsDeactivation(int rwPlayerId) {
			int memberIndex = _team.RewiredPlayerIDToMemberIndex(rwPlayerId);
			JoggernautsTeamMember member = _team.MemberAtIndex(memberIndex);

			if (member == null) {
				return;
			}

			// Claim to have filled buttons that we believe are filled.

			bool isFilled = member.HasTeamSetupScreenOrder() &&
							member.teamSetupScreenOrder < _controllerButtons.Length &&
							_controllerButtons[member.teamSetupScreenOrder].IsFilled;

			_team.DeactivateJoystickAtMemberIndex(memberIndex);

			// Change something only if we claimed to have filled buttons that we believe were unfilled.

			if (isFilled) {

				if (!string.IsNullOrEmpty(controllerDropSFX))
					RuntimeManager.PlayOneShot(controllerDropSFX);

				SetupControllerButtons();
			}
		}

		protected void JoystickWantsBack(int rwPlayerId) {
			if (_warningPanelOpen) {
				_warningPanelOpen = false;
				singlePlayerWarningPanel.SetActive(false);

				return;
			}

			MenuPersistentData.MenuSFXPlayBackButtonPressed();
			JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Menu030_modeSelect);
		}

		public void ButtonPressedOk() {
			if (_team == null || _team.ActiveMembersCount() < 1) {
				return;
			}

			JoystickWantsContinue(_team.MemberAtIndex(0).rewiredPlayerId);
		}

		protected bool JoystickWantsContinue(int rwPlayerId) {
			// See if all joysticks are being used in the right way.

			JoggernautsTeamMember member = _team.MemberWithRwPlayerId(rwPlayerId);

			if (member == null) {
				// Shouldn't happen. Don't crash. Theoretically just skip processing, and another member might trigger an interaction.

				return true;
			}

			int numberOfMembersOnTeam = _team.CurrentNumberOfAssignedJoysticks();

			if (numberOfMembersOnTeam < 1) {
				return true;
			}

			if (_warningPanelOpen) {
				_warningPanelOpen = false;
				singlePlayerWarningPanel.SetActive(false);
				return false;
			}

			if (numberOfMembersOnTeam == 1) {
				if (!_team.IsAttemptingSinglePlayer(member)) {
					// Only one party member, and it's not requesting single player, so let OK buttons advance the game.

					return true;
				}

				if (!_team.SingleAssignedJoystickSupportsSinglePlayerMode()) {
					// The player wants single player mode, but the assigned joystick doesn't support it. Tell the player something's wrong.

					_warningPanelOpen = true;
					singlePlayerWarningPanel.SetActive(true);
			
					MenuPersistentData.MenuSFXPlayError();
					return false;
				}
			}

			ActuallyContinueFromScreen();
			return false;
		}

		private void ActuallyContinueFromScreen() {
			// Explicitly ignore the "singlePlayerMode user flag" by setting a parameter.
			_team.FinalizeJoystickMemberAssignments(false);

			MenuPersistentData.MenuSFXPlayButtonSelectionPressed();
			JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Shared120_characters);
		}

		private void SetupFromMode() {
			switch (MenuPersistentData.Instance.currentMode) {
			case GameMode.Story:
				modeStoryParent.SetActive(true);
				modePartyParent.SetActive(false);

				_controllerButtons = controllerButtonsFourUp;
				break;
			case GameMode.Party:
				modeStoryParent.SetActive(false);
				modePartyParent.SetActive(true);

				_controllerButtons = controllerButtonsFourUp;
				break;
			case GameMode.TeamVersusTeam:
				modeStoryParent.SetActive(false);
				modePartyParent.SetActive(false);

				_controllerButtons = controllerButtonsEightUp;
				break;
			}
		}

	}
}
