// Stand-in for the Corgi Engine's stock abilities (not the real library): horizontal movement, jump, crouch and pause, kept small; the hooks the game overrides without calling them stay empty.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class CharacterHorizontalMovement : CharacterAbility
	{
		public float WalkSpeed = 6f;
		public float MovementSpeed { get; set; }

		protected override void Initialization()
		{
			base.Initialization();
			MovementSpeed = WalkSpeed;
		}
	}

	public class CharacterJump : CharacterAbility
	{
		public int NumberOfJumps = 2;
		public float JumpHeight = 3.025f;
		public bool JumpIsProportionalToThePressTime = true;
		public float JumpMinimumAirTime = 0.1f;

		public int NumberOfJumpsLeft { get; set; }

		protected bool _jumpButtonPressed;
		protected bool _jumpButtonReleased;
		protected float _jumpButtonPressTime;
		protected float _lastTimeGrounded;
		protected bool _doubleJumping;

		protected override void Initialization()
		{
			base.Initialization();
			NumberOfJumpsLeft = NumberOfJumps;
		}

		/// <summary>
		/// Checks only permission, a Normal condition and jumps left; the engine's own check also
		/// weighs its jump restrictions and the character's surroundings before allowing a jump.
		/// </summary>
		protected virtual bool EvaluateJumpConditions()
		{
			return AbilityPermitted
				&& _condition.CurrentState == CharacterStates.CharacterConditions.Normal
				&& NumberOfJumpsLeft > 0;
		}

		/// Jumps if allowed: the vertical force that reaches JumpHeight under the controller's gravity.
		public virtual void JumpStart()
		{
			if (!EvaluateJumpConditions())
			{
				return;
			}
			_doubleJumping = NumberOfJumpsLeft != NumberOfJumps;
			NumberOfJumpsLeft--;
			_movement.ChangeState(CharacterStates.MovementStates.Jumping);
			_controller.GravityActive(true);
			_jumpButtonPressTime = Time.time;
			_jumpButtonPressed = true;
			_jumpButtonReleased = false;
			_controller.SetVerticalForce(Mathf.Sqrt(2f * JumpHeight * Mathf.Abs(_controller.Parameters.Gravity)));
			PlayAbilityStartSfx();
		}

		public virtual void JumpStop()
		{
			_jumpButtonPressed = false;
			_jumpButtonReleased = true;
		}
	}

	public class CharacterCrouch : CharacterAbility
	{
		public bool ResizeColliderWhenCrouched = true;
		public Vector2 CrouchedBoxColliderSize = new Vector2(1, 1);
		public bool InATunnel { get; set; }

		public override void ProcessAbility()
		{
			DetermineState();
			CheckExitCrouch();
		}

		protected virtual void Crouch() { }

		/// <summary>
		/// Empty here, as is CheckExitCrouch, so ProcessAbility changes nothing; in the engine
		/// these enter the crouch and leave it once there is room overhead.
		/// </summary>
		protected virtual void DetermineState()
		{
		}

		protected virtual void CheckExitCrouch()
		{
		}

		/// Invoked by name after a collider resize.
		protected virtual void RecalculateRays()
		{
			_controller.SetRaysParameters();
		}
	}

	public class CharacterPause : CharacterAbility
	{
		/// Pauses or unpauses the game.
		protected virtual void TriggerPause()
		{
			if (_condition.CurrentState == CharacterStates.CharacterConditions.Dead || !AbilityPermitted)
			{
				return;
			}
			GameManager.Instance.Pause();
		}

		public virtual void PauseCharacter()
		{
			if (enabled)
			{
				_condition.ChangeState(CharacterStates.CharacterConditions.Paused);
			}
		}

		public virtual void UnPauseCharacter()
		{
			if (enabled)
			{
				_condition.RestorePreviousState();
			}
		}
	}
}
