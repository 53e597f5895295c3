/*
 * Marks a trigger area, which needs a BoxCollider2D, that answers the spawn check. It prevents a
 * spawn only when the entering collider has a playable character that is a tester, is of Player
 * type and is not dead; every other collider returns false.
 */
using UnityEngine;


namespace DalviBex.Joggernauts
{
	[RequireComponent(typeof(BoxCollider2D))]
	public class DoNotSpawnHere : MonoBehaviour, ITriggerSpawnCheckable {
		public virtual bool TriggerEnterShouldPreventSpawn(Collider2D collider) {
            var character = collider.GetComponent<JoggernautsPlayableCharacter>();
            if (character != null) {
	            if (character.IsTester == true) {
		            if (character.CharacterType == JoggernautsPlayableCharacter.CharacterTypes.Player) {
			            if (character.ConditionState.CurrentState != MoreMountains.CorgiEngine.CharacterStates.CharacterConditions.Dead) {
				            return true;
			            }
		            }
	            }
            }
            return false;
		}
	}
}
