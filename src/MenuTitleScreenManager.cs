using Rewired;
using MoreMountains.Tools;
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class MenuTitleScreenManager : ManagedMenu<MenuTitleScreenManager>, IHandlesJoystickAssertFailure, IManagedMenu
    {
        // Rewired action ids
        private const int RwActionStart = 6;
        private const int RwActionJoinLeft = 21;
        private const int RwActionJoinRight = 22;

        protected override bool HandlePlayerInput(Player rwPlayer)
        {
            if (
                (LocalizationAndPlatform.Instance.displayedPlatform == Platform.nintendoSwitch && rwPlayer.GetButton(RwActionJoinLeft) && rwPlayer.GetButton(RwActionJoinRight))
                || (LocalizationAndPlatform.Instance.displayedPlatform == Platform.pc && rwPlayer.GetButtonDown(RwActionStart))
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
            if (Input.GetKey ("escape")) {
                Application.Quit();
            }
        }
    }
}
