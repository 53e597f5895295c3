/*
 * Two private handlers: one fires the animator's slide-advance trigger, and the other exits the
 * story when a menu cinematic manager exists.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts {
	public class CinematicConductor : MonoBehaviour {
		
        private void SlideTrigger() {
            GetComponent<Animator>().SetTrigger("AdvanceSlide");
        }

        private void TheSunSetsOnCinematicCity() {
            if (MenuCinematicManager.HasInstance) {
                MenuCinematicManager.Instance.ExitStory();
            }
        }
	}

}
