/*
 * Launches a character upward on contact by setting its controller's vertical force, with sound
 * and particles, when the board is uncoloured, matches the character's colour, or the character
 * spends a shield.
 */
using UnityEngine;

using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts
{
	[AddComponentMenu("Joggernauts/Springboard")]
	public class Springboard : MonoBehaviour
	{
        [Header ("FMOD")]
        [FMODUnity.EventRef]
        public string springEvent;

		public ParticleSystem activationParticle;
		public ParticleSystem smallBitsParticle;
		protected ColorCoded _colorCoded;

		public float JumpPlatformBoost = 8.5f;

		protected JoggernautsCharacter _collidingCharacter;
		protected bool _isActive = true;

		protected void Awake()
		{
			_colorCoded = GetComponent<ColorCoded>();
		}

		public virtual void OnTriggerEnter2D(Collider2D collider)
		{
			// Both a CorgiController and a JoggernautsCharacter are required; anything else passes
			// through.
			CorgiController controller = collider.GetComponent<CorgiController>();
			if (controller == null)
			{
				return;
			}
			_collidingCharacter = collider.GetComponent<JoggernautsCharacter>();
			if (_collidingCharacter == null)
			{
				return;
			}
			RainbowShield shield = _collidingCharacter.GetComponent<RainbowShield>();

			// _isActive is never cleared here, so the board fires on every entry; shields are only
			// spent on a colour mismatch.
			if (_isActive &&
				(_colorCoded == null || _colorCoded.pnum == 0 || _collidingCharacter.pnum == _colorCoded.pnum || (shield != null && shield.UseShield())))
			{
				if (_colorCoded != null)
				{
					Transform activeLeverObject = _colorCoded.colorCodedChildren[_colorCoded.PNumInternal].transform;
					// With _isActive true, child 0 is shown and child 1 hidden.
					activeLeverObject.GetChild(0).gameObject.SetActive(_isActive);
					activeLeverObject.GetChild(1).gameObject.SetActive(!_isActive);
				}

				Spring(controller);
			}
		}
        
		public virtual void Spring (CorgiController controller)
		{
			// The vertical force is set to JumpPlatformBoost, 8.5 by default, rather than added
			// to.
			controller.SetVerticalForce(JumpPlatformBoost);

			// audio
			if (!string.IsNullOrEmpty(springEvent))
			{
				FMODUnity.RuntimeManager.PlayOneShot(springEvent, transform.position);
			}

			activationParticle.Play ();
		}
	}
}
