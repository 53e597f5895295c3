/*
 * Ends the level when a living player character enters this trigger: the character is frozen and
 * the parent JoggernautsLevelManager's OnLevelCompleted is called with its InBonus flag.
 */
using UnityEngine;
namespace DalviBex.Joggernauts
{	
	public class JoggernautsLevelCompleted : MonoBehaviour 
	{
		private JoggernautsLevelManager levelManager;

		private void Awake()
		{
			levelManager = GetComponentInParent<JoggernautsLevelManager>();
		}

        public virtual void OnTriggerEnter2D(Collider2D collider)
        {
            var character = collider.GetComponent<JoggernautsCharacter>();
            // Colliders without a character, non-player characters and dead players are ignored.
            if (character == null || character.CharacterType != JoggernautsCharacter.CharacterTypes.Player ||
                character.ConditionState.CurrentState == MoreMountains.CorgiEngine.CharacterStates.CharacterConditions.Dead) return;
            
            character.Freeze();
            levelManager.OnLevelCompleted(levelManager.InBonus);     
        }
	}
}
