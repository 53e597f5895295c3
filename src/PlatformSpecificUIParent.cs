using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    /// <summary>
    /// Controls the active state of the children of this GameObject to swap which UI is active just based on what platform we're running on
    /// DON'T ADD THIS COMPONENT TO THE STUFF WE SHIP WITH THE STEAM BUILD
    /// </summary>
    public class PlatformSpecificUIParent : MonoBehaviour
    {
        public Platform[] childrenActiveFor;

        public void OnEnable()
        {
            UpdateActive();
        }

        public void UpdateActive()
        {
            bool active = false;

            for (int i = 0; i < childrenActiveFor.Length; i++)
            {
                if (childrenActiveFor[i] == LocalizationAndPlatform.Instance.displayedPlatform)
                {
                    if (childrenActiveFor[i] == Platform.pc && gameObject.GetComponent< KeyboardVsGamepadUIParent>() != null)
                    {
                        // the keyboard vs. gamepad script will handle telling us what to do, and since it's on this object we can just not do anything here
                        return;
                    }

                    active = true;
                    break;
                }
            }

            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(active);
            }
        }
    }
}
