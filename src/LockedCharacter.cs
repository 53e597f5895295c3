/*
 * Places an unlockable character in the level as a pickup. On enable it marks its own character as
 * a locked pickup, attaches the level manager from its scene, and destroys itself if the current
 * save slot already has that character. The first Player-type character to touch it runs a flash
 * and a sound, freezes this character and moves its sprite to y = 100. It then calls TagIn on the
 * toucher's level manager with the prefab and destroys this object one second later.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts
{
	public class LockedCharacter : MonoBehaviour
	{
		public JoggernautsPlayableCharacter lockedCharacterPrefab;

		[Header("FMOD")]
        [FMODUnity.EventRef]
        public string unlockEvent;


		protected bool _tagged;

		protected virtual void OnEnable()
		{
			JoggernautsPlayableCharacter character = GetComponent<JoggernautsPlayableCharacter>();
			
			character.IsLockedPickup = true;
			character.LevelManager = JoggernautsLevelManager.GetInstanceInSameSceneAs(gameObject);
			
			// If I've already unlocked you, you don't need to appear in the world or in CharacterSelection
			if(MenuPersistentData.Instance.CurrentSaveSlotHasUnlockedCharacter(lockedCharacterPrefab.joggernautsCharacterID))
			{
				Destroy(gameObject);
			}
		}

		protected virtual void OnTriggerEnter2D(Collider2D collider)
		{
			// _tagged makes the unlock run only once, because the object survives for one more
			// second after the first touch.
			if(_tagged)
			{
				return;
			}
			
			JoggernautsPlayableCharacter character = collider.GetComponent<JoggernautsPlayableCharacter>();
			if(character == null || character.CharacterType != Character.CharacterTypes.Player)
			{
				return;
			}
			
			_tagged = true;
			
			// Make a flash effect
			var charAbSwitch = GetComponent<CharacterAbilitySwitch>();
			charAbSwitch.SwitchEffect(true, false, false);

			// Lifts the object 18 units before the sound is played at its position.
			transform.Translate(0, 18.0f, 0);
			
			if(!string.IsNullOrEmpty(unlockEvent))
			{
				FMODUnity.RuntimeManager.PlayOneShot(unlockEvent, transform.position);
			}

			JoggernautsCharacter otherCharacter = GetComponent<JoggernautsCharacter>();
			
			otherCharacter.Freeze();

			Vector3 newPosition = otherCharacter.Controller.Sprite.transform.position;
			newPosition.y = 100f;
			
			otherCharacter.Controller.Sprite.transform.position = newPosition;

			character.LevelManager.TagIn(character, lockedCharacterPrefab, true);
			
			Destroy(gameObject, 1.0f);
		}
	}
}
