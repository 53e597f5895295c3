/*
 * Non-generic singleton for a menu shown on top of a scene's main menu. While enabled it registers
 * as JoggernautsSceneManager.CurrentOverlaidMenu, and on disable it clears that slot only if it
 * still holds it. ManagedMenu checks AnOverlaidIsActive before it takes input. GoBack and Exit
 * here only set the exiting flag, which stops this menu's own input.
 */
using UnityEngine;
using MoreMountains.Tools;
using DalviBex.Joggernauts;
using UnityEngine.SceneManagement;
using Rewired;

namespace DalviBex.Joggernauts
{
    /// A singleton for menus that are active in parallel to a ManagedMenu also present in the current scene.
    public class ManagedOverlaidMenu : ManagedMenuBase<ManagedOverlaidMenu>, IManagedOverlaidMenu
    {

        public virtual SceneName GetSceneName()
        {
            return sceneName;
        }

        public virtual void GoBack()
        {
            Exit();
            
            MenuPersistentData.MenuSFXPlayBackButtonPressed();
        }

        public virtual void Exit()
        {
            _isExiting = true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // A second overlaid menu is logged, but the newer one still replaces the registration.
            if (JoggernautsSceneManager.CurrentOverlaidMenu != null) {
                Debug.LogError("Setting CurrentOverlaidMenu when it is not null");
            }
            JoggernautsSceneManager.CurrentOverlaidMenu = this;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (JoggernautsSceneManager.CurrentOverlaidMenu == this) {
                JoggernautsSceneManager.CurrentOverlaidMenu = null;
            }
        }
    }
}
