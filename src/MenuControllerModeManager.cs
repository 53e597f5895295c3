/*
 * Shows the control-mode screen for team 0. Start wires button A and shows the keyboard,
 * dual-controller or single-controller picture according to the first member's joystick type.
 * Confirming sets the team's rightHandIsFront flag and moves on to world select. Going back
 * returns to character select, and a joystick assert failure returns to the controllers menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts {
	public class MenuControllerModeManager : ManagedMenu<MenuControllerModeManager>, IHandlesJoystickAssertFailure {
		public Button buttonModeA;
		public GameObject joystickDual;
		public GameObject joystickProOrPC;
		public GameObject keyboard;
		
		void Start() {
			buttonModeA.onClick.AddListener(ButtonModeAPressed);
			
			JoggernautsTeam team = JoggernautsGameManager.JogInstance.GetTeamAtIndex(0);

			// Any type not listed, such as ProOrPC or JoyConSingle, falls to the default picture.
			switch (team.MemberAtIndex(0).joystickType) {
			case JoystickType.Keyboard:
				joystickDual.SetActive(false);
				joystickProOrPC.SetActive(false);
				keyboard.SetActive(true);
				break;
			case JoystickType.JoyConPair:
			case JoystickType.JoyConAttached:
				joystickDual.SetActive(true);
				joystickProOrPC.SetActive(false);
				keyboard.SetActive(false);
				break;
			default:
				joystickDual.SetActive(false);
				joystickProOrPC.SetActive(true);
				keyboard.SetActive(false);
				break;
			}
		}
		
		public override void GoBack() {
			base.GoBack();
			
			JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Shared120_characters);
		}
		
		public void ButtonPressedOk() {
			ButtonModeAPressed();
		}
		
		void ButtonModeAPressed() {
			JoggernautsGameManager.JogInstance.GetTeamAtIndex(0).rightHandIsFront = true;
			
			MenuPersistentData.MenuSFXPlayButtonSelectionPressed();
			JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Story220_worldSelect);
		}

		public override void HandleJoystickAssertFailure() {
			JoggernautsSceneManager.ReturnToControllersMenu();
		}
	}
}
