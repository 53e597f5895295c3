/*
 * Generic base for a scene's main menu singleton. On enable it registers itself as
 * JoggernautsSceneManager.CurrentMenu and as the joystick manager's failure handler. On disable it
 * clears each of these only if it still holds it. Input is also ignored while an overlaid menu is
 * active, on top of the exiting and confirmation checks inherited from ManagedMenuBase. GoBack and
 * Exit only set the exiting flag, which stops this menu's input handling.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    public class ManagedMenu<T> : ManagedMenuBase<T>, IManagedMenu, IHandlesJoystickAssertFailure where T : Component, IHandlesJoystickAssertFailure, IManagedMenu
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

        #region IManagedMenu

        public virtual void OnPopOverlaid(IManagedOverlaidMenu overlaidMenu){
        }

        #endregion

        protected override bool ShouldAcceptInput(){
            return !JoggernautsSceneManager.AnOverlaidIsActive && base.ShouldAcceptInput();
        }

        #region MonoBehaviourOverrides

        protected override void OnEnable()
        {
            base.OnEnable();
            // A second menu being enabled while one is registered is logged, but the newer menu
            // still takes over CurrentMenu.
            if (JoggernautsSceneManager.CurrentMenu != null) {
                Debug.LogError("Setting CurrentMenu when it is not null");
            }
            JoggernautsSceneManager.CurrentMenu = this;

            RegisterHandlingOnEnable();
        }

        protected override void OnDisable()
        {
        	base.OnDisable();
            // The cast to object makes this a plain reference check, so a menu enabled later that
            // has taken the slot is not cleared.
            if ((object)JoggernautsSceneManager.CurrentMenu == this) {
            	JoggernautsSceneManager.CurrentMenu = null;
            }

            DeregisterHandlingOnDisable();
        }

        // These are here so derived classes can override this functionality.

        public virtual void RegisterHandlingOnEnable()
        {
            // While this menu is registered, joystick assert failures are routed to its
            // HandleJoystickAssertFailure.
            JoggernautsJoystickManager.Instance.CurrentFailureHandler = this;
            // This will defer the asserts until we actually network with Rewired which needs to be after the AAB restore player ids.
            JoggernautsJoystickManager.Instance.DoAnyDelayedJoystickAsserts();
        }

        public virtual void DeregisterHandlingOnDisable()
        {
            // Same ownership check as OnDisable: another menu's registration is left alone.
            if ((object)JoggernautsJoystickManager.Instance.CurrentFailureHandler == this)
            {
                JoggernautsJoystickManager.Instance.CurrentFailureHandler = null;
            }
        }

		/// <summary>
		/// Queues the failure instead of acting on it. RegisterHandlingOnEnable calls
		/// DoAnyDelayedJoystickAsserts when a menu is next enabled.
		/// </summary>
		public virtual void HandleJoystickAssertFailure() {
			JoggernautsJoystickManager.Instance.RegisterDelayedJoystickAssert();
		}

        #endregion
	}
}
