/*
 * Mode select screen. Start resets the teams, and each mode button records the chosen mode in
 * MenuPersistentData before moving on. Story goes to the controllers screen once the intro has
 * been seen, and to the intro scene otherwise; Party and TeamVersusTeam go straight to
 * controllers. Options opens as an overlay, and when that overlay is popped, focus returns to the
 * options button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts {
	public class MenuModeSelectManager : ManagedMenu<MenuModeSelectManager>, IHandlesJoystickAssertFailure {
		public GameObject optionsButton;

		void Start() {
			// Now that an actual person's playing, reset the previous teams and start from scratch.
			
			JoggernautsGameManager.JogInstance.ResetTeams();
		}

		public override void GoBack() {
			base.GoBack();
			
			JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Menu020_saveSelect);
		}

		public override void OnPopOverlaid(IManagedOverlaidMenu overlaidMenu) {
			base.OnPopOverlaid(overlaidMenu);
			
			// currentMode still reads Options after the overlay closes, because
			// ButtonPressedOpenOptions set it.
			if (MenuPersistentData.Instance.currentMode == GameMode.Options) {
				EventSystem.current.SetSelectedGameObject(optionsButton);
			}
		}

		/// <summary>
		/// Empty override without a base call: a joystick assert failure does nothing on this
		/// screen.
		/// </summary>
		public override void HandleJoystickAssertFailure() {
			// This is an entry point; there is no previous menu.
		}

		public void ButtonPressedModeSelectStoryMode() {
			MenuPersistentData.Instance.currentMode = GameMode.Story;

			if (MenuPersistentData.Instance.SaveSlotData.storyProgress.hasSeenIntro) {
				JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Shared110_controllers);
			} else {
				JoggernautsSceneManager.ImmediatelyGoToNonShipMenuScene(SceneName.Story210_intro);
			}
		}

		public void ButtonPressedModeSelectPartyMode() {
			MenuPersistentData.Instance.currentMode = GameMode.Party;
			JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Shared110_controllers);
		}

		public void ButtonPressedModeSelectTeamVersusTeamMode() {
			MenuPersistentData.Instance.currentMode = GameMode.TeamVersusTeam;
			JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Shared110_controllers);
		}

		public void ButtonPressedOpenOptions() {
			MenuPersistentData.Instance.currentMode = GameMode.Options;

			JoggernautsSceneManager.PushOverlaidScene(SceneName.Menu040_options);
		}

		public void ButtonPressedQuit() {
			Application.Quit();
		}
	}
}
