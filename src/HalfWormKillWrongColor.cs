/*
 * A worm variant whose death mask slides upward instead of downward and that also hides a half
 * mask when death begins. Its extra mask is sorted around the sprite the same way as the death
 * mask.
 */
using UnityEngine;

namespace DalviBex.Joggernauts {

    public class HalfWormKillWrongColor : KillWrongColor {
        public GameObject halfMask;

        // Start is called before the first frame update
        protected override void Start() {
            // Negating both values makes the mask move up at 6 units per second and stop above 5.
            // The new comparison in DeathMaskIsDone matches this direction.
            _deathMaskSpeed *= -1;
            _deathMaskStop *= -1;
            base.Start();
        }

        protected override bool DeathMaskIsDone(Vector3 deathMaskPos) {
            return deathMaskPos.y > _deathMaskStop;
        }

        /// <summary>
        /// Hiding the half mask at death leaves only the death mask shaping the sprite.
        /// </summary>
        protected override void EnableDeathMask() {
            base.EnableDeathMask();
            halfMask.SetActive(false);
        }

        protected override int SetMaskOrder() {
            int sortingOrder = base.SetMaskOrder();

            SpriteMask halfSM = halfMask.GetComponent<SpriteMask>();
            halfSM.frontSortingOrder = sortingOrder + 1;
            halfSM.backSortingOrder = sortingOrder - 1;
            return sortingOrder;
        }

    }

}
