/*
 * Kills a player-type playable character whose collider enters this trigger; other colliders are
 * ignored, and so are characters already dead, so Kill is not called again.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DalviBex.Joggernauts {
    public class DeadlyLiquid : DoNotSpawnHere {

        protected virtual void OnTriggerEnter2D(Collider2D collider) {
            JoggernautsPlayableCharacter player = collider.GetComponent<JoggernautsPlayableCharacter>();
            if (player == null || player.CharacterType != Character.CharacterTypes.Player ||
                player.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead) return;

            player.Kill();
        }
    }
}
