/*
 * Lever-controlled laser that kills the first living player to touch it while on, then breaks and
 * stays off for good. SetActivation swaps the conduit sprites and beam together and refuses to
 * turn on once broken; OnLever plays the matching sound at once and applies the toggle after 0.1
 * s.
 */
using System.Collections;
using UnityEngine;

using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts
{
	public class LaserBarrier : Leverable
	{
		public SpriteRenderer startConduit;
		public GameObject laserBeam;
		public SpriteRenderer endConduit;

		public Sprite startEnergizedSprite;
		public Sprite endEnergizedSprite;

		public Sprite startDeEnergizedSprite;
		public Sprite endDeEnergizedSprite;

		[Header ("FMOD")]
		[FMODUnity.EventRef]
		public string beamOn;
		[FMODUnity.EventRef]
		public string beamOff;
		[FMODUnity.EventRef]
		public string beamBroken;

		protected bool _broken;

		public virtual void Start ()
		{
			// Applies the inspector state, on by default from Leverable, to the sprites and beam.
			SetActivation (activated);
		}

		public virtual void SetActivation(bool state)
		{
			if (_broken && state)
				return;

			activated = state;
			startConduit.sprite = activated ? startEnergizedSprite : startDeEnergizedSprite;
			endConduit.sprite = activated ? endEnergizedSprite : endDeEnergizedSprite;
			laserBeam.SetActive (activated);
		}

		public virtual void OnTriggerEnter2D (Collider2D collider)
		{
			if (!activated || _broken)
				return;
			
			JoggernautsPlayableCharacter player = collider.GetComponent<JoggernautsPlayableCharacter> ();
			if (player == null ||
				player.CharacterType != Character.CharacterTypes.Player ||
				player.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead)
				return;

			// The beam breaks even when the player survives through invincibility or a shield.
			_broken = true;
			RainbowShield shield = player.GetComponent<RainbowShield> ();

			if (!player.Invincible)
            {
                // UseShield runs only for players who are not invincible, so invincibility does
                // not spend a shield.
                if (shield == null || !shield.UseShield())
                {
                    player.Controller.CastRaysForEnemies();
                    player.Kill();
                }
            }

			SetActivation (false);

			if (!string.IsNullOrEmpty (beamBroken))
			{
				FMODUnity.RuntimeManager.PlayOneShot (beamBroken, transform.position);
			}
		}

		public override void OnLever (Lever lever)
		{
			base.OnLever (lever);

			// The target state is fixed now from the current state, not when the delay ends.
			bool toActivation = !activated;

			if (toActivation)
			{
				if (!string.IsNullOrEmpty (beamOn))
				{
					FMODUnity.RuntimeManager.PlayOneShot (beamOn, transform.position);
				}
			}
			else
			{
				if (!string.IsNullOrEmpty (beamOff))
				{
					FMODUnity.RuntimeManager.PlayOneShot (beamOff, transform.position);
				}
			}

			StartCoroutine (DelayActivation (toActivation, 0.1f));
		}

		protected virtual IEnumerator DelayActivation (bool state, float delay)
		{
			yield return new WaitForSeconds (delay);
			SetActivation (state);
		}
	}
}
