/*
 * Shows and hides the persistent no-joysticks overlay, keeping the joystick manager's enrollment
 * period open while the overlay is enabled and hiding it once Rewired reports a joystick.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class MenuNoJoysticks : Singleton<MenuNoJoysticks>
    {
        public static void Show () 
        {   
            PersistentOverlayCanvasManager.Instance.Show (PersistentOverlayCanvasManager.Instance.noJoysticks.gameObject);
        }

        public static void Hide ()
        {            
            PersistentOverlayCanvasManager.Instance.Hide (PersistentOverlayCanvasManager.Instance.noJoysticks.gameObject);
        }

        protected void OnEnable ()
        {
            JoggernautsJoystickManager.Instance.BeginJoystickEnrollmentPeriod ();
        }

        protected void OnDisable ()
        {
            JoggernautsJoystickManager.Instance.EndJoystickEnrollmentPeriod ();
        }

        /// <summary>
        /// Polled every frame while enabled; Hide is called on each frame the joystick count is not
        /// zero.
        /// </summary>
        protected void Update ()
        {
            if (Rewired.ReInput.controllers.joystickCount != 0) {
                Hide ();
            }
        }
    }
}
