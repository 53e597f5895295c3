using System.Collections;
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    /// <summary>
    /// Controls the active state of the children of this GameObject to swap which UI is active just based on if any gamepads are connected or not
    /// DON'T ADD THIS COMPONENT TO THE STUFF WE SHIP WITH THE STEAM BUILD
    /// </summary>
    public class KeyboardVsGamepadUIParent : MonoBehaviour
    {
        public GameObject forKeyboard;
        public GameObject forGamepad;
        public bool showGamepadOnlyOptionForAnyNumberOfGamepads;

        protected bool _toggle;

        public void OnEnable()
        {
            if (LocalizationAndPlatform.Instance.displayedPlatform != Platform.pc)
            {
                return;
            }
            StartCoroutine(CoUpdateActive());
        }

        public void OnDisable()
        {
            StopAllCoroutines();
        }

        public IEnumerator CoUpdateActive()
        {
            while (true)
            {
                if (Rewired.ReInput.controllers.joystickCount == 0)
                {
                    forKeyboard.SetActive(true);
                    forGamepad.SetActive(false);
                }
                else if (Rewired.ReInput.controllers.joystickCount >= 4 || (showGamepadOnlyOptionForAnyNumberOfGamepads && Rewired.ReInput.controllers.joystickCount > 0))
                {
                    forKeyboard.SetActive(false);
                    forGamepad.SetActive(true);
                }
                else
                {
                    // if you more than one joystick, swap back and forth between the two displays because i guess people miss reading the text on the screen. good grief
                    _toggle = !_toggle;
                    forKeyboard.SetActive(!_toggle);
                    forGamepad.SetActive(_toggle);
                }

                yield return new WaitForSeconds(3f);
            }
        }
    }
}
