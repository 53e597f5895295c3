/*
 * Adapts the engine's character for this game. It adds player color numbers, FMOD death sounds and
 * a ManualUpdate hook that lets another script tick the character. Dead players are pinned in
 * place, and freezing turns off collision and animation. Respawning resets the ground height that
 * the camera uses for airborne players.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using FMODUnity;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	[AddComponentMenu("Joggernauts/Character")]
	public class JoggernautsCharacter : Character
	{
		[Header("Player Number (determines color)")]
		[Space(10)]
		public uint pnum = 1;
		public uint pnumAlt = 1;

		[Header("Rumble")]
		[Space(20)]
		public string deathRumble = "died";

		[Header("FMOD")]

		[EventRef]
		public string DeathEvent;
		[EventRef]
		public string DeathVoiceEvent;


		/// <summary>
		/// Null when _controller is not a JoggernautsController; Freeze, UnFreeze, SetSprite and
		/// RespawnAt dereference it without a check.
		/// </summary>
		public JoggernautsController Controller { get { return _controller as JoggernautsController; } }
		public bool IsPlayer { get { return CharacterType == CharacterTypes.Player; } }

		protected override void GetInputManager ()
		{
			// We do not use MMInputManager in Joggernauts
		}

		public void ManualUpdate()
		{
			Update();
		}

		protected override void HandleCharacterStatus()
		{
			base.HandleCharacterStatus();

			// Prevents the player from being be pushed
			if (CharacterType == CharacterTypes.Player)
			{
				// Gravity and force are cleared on every status pass, so a dead player stays where
				// it died.
				if (ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead)
				{
					// Turn off gravity and set velocity to zero
					_controller.GravityActive(false);
					_controller.SetForce(Vector2.zero);
				}
			}
		}

		public virtual void SetAnimator(RuntimeAnimatorController animatorController)
		{
			_animator.runtimeAnimatorController = animatorController;
		}

		public virtual void SetSprite(Sprite sprite)
		{
			Controller.Sprite.sprite = sprite;
		}

		public override void Freeze()
		{
			base.Freeze ();

			// Freeze and UnFreeze toggle collision and the animator as a pair.
			Controller.NoCollision = true;

			_animator.enabled = false;

		}

		public override void UnFreeze()
		{
			base.UnFreeze();

			Controller.NoCollision = false;

			_animator.enabled = true;
		}

		public override void RespawnAt (Transform spawnPoint, FacingDirections facingDirection)
		{
			base.RespawnAt (spawnPoint, facingDirection);

			_controller.GravityActive (true);

			// Millet fix
			Controller.LastGroundY = transform.position.y;
		}


		public virtual void PlayDeathSfx()
		{
			// Each sound plays only when its event path is set, at the character's current
			// position.
			if(!string.IsNullOrEmpty(DeathEvent))
			{
				RuntimeManager.PlayOneShot(DeathEvent, transform.position);
			}

			if (!string.IsNullOrEmpty(DeathVoiceEvent))
			{
				RuntimeManager.PlayOneShot(DeathVoiceEvent, transform.position);
			}
		}
	}
}
