/*
 * Runs the title menu. A start input from any player opens the save-select ship scene, and Escape
 * quits the application. While the title is enabled, joystick enrollment stays open, any
 * attract-mode state is cleared on load, and the game mode is reset to None. Setup runs before the
 * base class's OnEnable, and teardown runs before its OnDisable.
 */
using Rewired;
using MoreMountains.Tools;
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class MenuTitleScreenManager : ManagedMenu<MenuTitleScreenManager>, IHandlesJoystickAssertFailure, IManagedMenu
    {
        /// <summary>
        /// Returns false once the start input fires, so the press goes no further, and true
        /// otherwise. The start input is both bumpers held on Switch or a new Start press on PC.
        /// </summary>
        protected override bool HandlePlayerInput(Player rwPlayer)
        {
            if (
                (LocalizationAndPlatform.Instance.displayedPlatform == Platform.nintendoSwitch && rwPlayer.GetButton(RwAction.LeftBumper) && rwPlayer.GetButton(RwAction.RightBumper))
                || (LocalizationAndPlatform.Instance.displayedPlatform == Platform.pc && rwPlayer.GetButtonDown(RwAction.Start))
            )
            {
                ButtonPressedMenuTitleStart();
                return false;
            }

            return true;
        }

        protected override void OnEnable()
        {
            if (AttractModeManager.HasInstance)
            {
                AttractModeManager.Instance._ClearAttractModeOnTitleLoad();
            }

            JoggernautsJoystickManager.Instance.BeginJoystickEnrollmentPeriod();

            MenuPersistentData.Instance.currentMode = GameMode.None;

            base.OnEnable();
        }

        protected override void OnDisable()
        {
            JoggernautsJoystickManager.Instance.EndJoystickEnrollmentPeriod();

            base.OnDisable();
        }

        public void ButtonPressedMenuTitleStart()
        {
            MenuPersistentData.MenuSFXPlayButtonSelectionPressed();
            JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Menu020_saveSelect);
        }

        protected override void Update ()
        {
            base.Update();
            // Checked every frame while held, after base.Update, and quits the application.
            if (Input.GetKey ("escape")) {
                Application.Quit();
            }
        }
    }
}
