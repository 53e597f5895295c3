/*
 * Jump ability driven by the character's own input wrapper. Pressing jump calls JumpStart, which
 * scales JumpHeight so the jump reaches the same height under any gravity, and releasing calls
 * JumpStop. ProcessAbility replaces the base logic without calling it. It refills jumps on
 * landing, records the last grounded time, and cuts a rising jump short through
 * JoggernautsController.LerpVerticalForce once the button is released after the minimum air time.
 * JumpButtonPressed and CanJump are exposed for JankyJetpack, which waits until no normal jump is
 * left.
 */
using FMODUnity;
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    /// <summary>
    /// Add this component to a character and it'll be able to jump, double jump (or more), and wall jump (if associated with a CharacterHandleWallJump component)
    /// </summary>
    [AddComponentMenu("Joggernauts/Character Ability Jump")]
    public class JoggernautsCharacterJump : CharacterJump
    {
		/// <summary>
		/// JumpHeight as set when Start runs. JumpStart always scales from this value, so the
		/// scaling does not build up over repeated jumps.
		/// </summary>
		protected float _savedJumpHeight;
        /// <summary>
        /// Reference gravity at which JumpHeight is used unchanged.
        /// </summary>
        protected float _defaultGravity = -32.0f;

        [Header("FMOD")]
        [EventRef] public string PlayerJumpEvent;
        [EventRef] public string PlayerJumpVoiceEvent;

        public bool JumpButtonPressed
        {
            get
            {
                return _jumpButtonPressed;
            }
        }

        public bool CanJump
        {
            get
            {
                // Re-evaluates the base jump conditions on every read, so the result reflects the
                // current frame.
                return EvaluateJumpConditions();
            }
        }

        protected override void Start()
        {
            base.Start();
            _savedJumpHeight = JumpHeight;
        }

        // We also listen to the jump button
        protected override void InternalHandleInput()
        {
            HandleInput();
        }

        protected override void HandleInput()
        {
            var playerInput = ((JoggernautsPlayableCharacter)_character).PlayerInput;
            if (playerInput == null)
            {
                return;
            }

            // if the player presses the jump button
            if (playerInput.GetJumpDown())
            {
                JumpStart();
            }

            // if the player releases the jump button
            if (!playerInput.GetJump())
            {
                JumpStop();
            }
        }

        /// <summary>
        /// Triggers the jump sound effects.
        /// </summary>
        protected override void PlayAbilityStartSfx()
        {
            if (!string.IsNullOrEmpty(PlayerJumpEvent))
            {
                RuntimeManager.PlayOneShot(PlayerJumpEvent, transform.position);
            }

            if (!string.IsNullOrEmpty(PlayerJumpVoiceEvent))
            {
                RuntimeManager.PlayOneShot(PlayerJumpVoiceEvent, transform.position);
            }
        }

        /// <summary>
        /// Called at the start of the ability's cycle, this is where you'll check for input
        /// </summary>
        public override void JumpStart()
        {
            // Example: gravity -32 keeps the saved height, while gravity -8 gives sqrt(4), which
            // is 2, so the height doubles. Gravity must be negative: 0 divides by zero, and a
            // positive value takes the root of a negative number, which gives NaN.
            JumpHeight = _savedJumpHeight * Mathf.Sqrt(_defaultGravity / _controller.Parameters.Gravity);
            base.JumpStart();
        }

        /// <summary>
        /// At the very start and end of the ability's cycle, we check the jump button and permitted jumps
        /// </summary>
		public override void ProcessAbility()
		{
			// If the character is not allowed to jump, we do nothing, and exit this method
			if (!AbilityPermitted)
			{
				return;
			}
                
			// if we just got grounded, we reset our jumps count
			if (_controller.State.JustGotGrounded)
			{
				// Landing restores the full jump count, which turns CanJump back on and so blocks
				// the jetpack until the jumps are used again.
				NumberOfJumpsLeft=NumberOfJumps;
				_doubleJumping=false;

				// we also reset our air key presses count
				if (_jumpButtonReleased)
				{
					_jumpButtonReleased=false;
					if (JumpIsProportionalToThePressTime)
					{
						_jumpButtonPressTime=0;
					}
				}
			}

			// if the character is grounded, the latest grounded time is now 
			if (_controller.State.IsGrounded)
			{
				_lastTimeGrounded=Time.time;
			}
                
			// if we've pressed the jump button for longer than the minimum required press time
			float differenceBetweenNowAndJumpStart = Time.time-_jumpButtonPressTime;
			// A zero press time means no press is being tracked, so the cut below can run at most
			// once per tracked jump.
			if ((_jumpButtonPressTime!=0) && (differenceBetweenNowAndJumpStart >= JumpMinimumAirTime))
			{
				// if the character is still going up but the button has been released, we interrupt the jump
                if ((_controller.Speed.y > Mathf.Sqrt(Mathf.Abs(_controller.Parameters.Gravity))) &&
                    (_jumpButtonReleased == true))
				{
					// Also cuts while jetpacking, even if the button still counts as pressed.
					if (!_jumpButtonPressed || _movement.CurrentState == CharacterStates.MovementStates.Jetpacking)
                    {
                        _jumpButtonReleased = false;
                        if (JumpIsProportionalToThePressTime)
                        {
                            _jumpButtonPressTime = 0;

                            // existing release speed too abrupt for short jump
                            ((JoggernautsController)_controller).LerpVerticalForce(0, differenceBetweenNowAndJumpStart > 0.16f ? 0.1f : 0.55f);
                        }
                    }
				}
			}
		}
    }
}
