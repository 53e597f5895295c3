/*
 * After the base springboard launches the controller, resets the parent frog's Blorp to zero so
 * its squash animation plays again.
 */
using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts {
    public class SpringboardForFrog : Springboard {
        public override void Spring(CorgiController controller) {
            base.Spring(controller);

            GetComponentInParent<SolidifyRightColorSpring>().Blorp = 0;
        }
    }
}
