/*
 * Kills a living player who is grounded but sunk into this platform while the parent
 * SolidifyRightColor reports it as solid, such as a player caught inside as it solidifies.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts {
    public class SolidifyEntrapment : MonoBehaviour {

        protected SolidifyRightColor _solidify;

        protected BoxCollider2D _platformCollider;

        // Start is called before the first frame update
        protected virtual void Start() {
            _solidify = GetComponentInParent<SolidifyRightColor>();
            _platformCollider = GetComponent<BoxCollider2D>();
        }

        protected virtual void OnTriggerStay2D(Collider2D collider) {
            // Nothing happens while the platform isn't solid, so players can overlap it freely at
            // those times.
            if (!_solidify.Solid) {
                return;
            }
            JoggernautsPlayableCharacter pc = collider.GetComponent<JoggernautsPlayableCharacter>();
            if (pc == null || pc.CharacterType != Character.CharacterTypes.Player || pc.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead) {
                return;
            }
            if (pc.Controller.State.IsGrounded) {
                // A 0.1 tolerance spares players standing on top. With the platform top at 3.0, a
                // grounded bottom at 2.85 is below 2.9 and kills, while a player resting at about
                // 3.0 survives.
                if (pc.Controller.ColliderBottomPosition.y < _platformCollider.bounds.max.y - 0.1) {
                    pc.Controller.CastRaysForEnemies();
                    pc.Kill();
                }
            }
        }

    }

}
