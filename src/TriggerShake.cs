/*
 * Shakes the level camera once, when the first playable character of any type enters; later
 * entries do nothing.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
	[RequireComponent (typeof(BoxCollider2D))]
	public class TriggerShake : MonoBehaviour
	{
	    public float duration;
	    protected bool _wasTriggered;

		public float intensity = 0.5f;
		public float decay = 1f;

	    private void OnTriggerEnter2D(Collider2D collider)
	    {
	        if (_wasTriggered)
	            return;

			JoggernautsPlayableCharacter character = collider.GetComponent<JoggernautsPlayableCharacter> ();
			if (!character)
				return;

			// Set only after a character is found, so other colliders do not use up the trigger.
			_wasTriggered = true;
			character.LevelManager.JogCameraController.Shake(intensity, duration, decay);
	    }
	}
}
