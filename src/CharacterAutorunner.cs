/*
 * Drives a character that runs on its own. Every frame it pushes the controller sideways at a
 * fixed speed, and it kills the character when it presses against a wall in its running direction
 * while moving too slowly. The movement state moves between Idle, Walking and Falling based on
 * whether the character is grounded. A looping FMOD footstep instance starts when walking begins
 * on the ground and stops when the character leaves it, and landing plays an optional particle
 * effect and one-shot sounds. UpdateAnimator sends Speed and Walking to the animator and uses
 * _willBlinkAt and _blink as a timer that raises Blink at random points of the walk animation.
 */
using FMODUnity;
using Rewired;
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    /// <summary>
    /// A simple left-right only movement ability, basically useful for 2D sidescrollers
    /// </summary>
    [AddComponentMenu("Joggernauts/Character Ability Autorunner")]
    public class CharacterAutorunner : CharacterAbility
    {
        [Header("Speed")]
        public float WalkSpeed = 5.714f;

        [Header("FMOD")]
        [EventRef] public string FootstepsEvent;
        public ParticleSystem TouchTheGroundEffect;
        [EventRef] public string TouchGroundEvent;
        [EventRef] public string TouchGroundVoiceEvent;

        /// <summary>
        /// Sign of the run: positive runs right and negative runs left. HandleHorizontalMovement
        /// snaps any value between -0.1 and 0.1 to 0, and 0 means standing still.
        /// </summary>
        protected float _horizontalDirection = 1f;
        protected FMOD.Studio.EventInstance _footsteps;

        public float MovementSpeed { get; set; }

        /// <summary>
        /// Blink timer. 0 means no blink is scheduled. Any other value is the layer-0 normalized
        /// animation time at which the blink starts or ends, and 9999 marks a blink that has just
        /// started.
        /// </summary>
        protected float _willBlinkAt = 0;
        protected bool _blink = false;

        protected override void Initialization()
        {
            base.Initialization();
            MovementSpeed = WalkSpeed;

            if (!string.IsNullOrEmpty(FootstepsEvent))
            {
                // One footstep instance is created and reused for the whole lifetime. It is
                // started on each walk start, stopped when leaving the ground, and released in
                // OnDestroy. If the event is empty, the instance stays invalid and every isValid
                // check skips it.
                _footsteps = RuntimeManager.CreateInstance(FootstepsEvent);
            }
        }

        public override void ProcessAbility()
        {
            base.ProcessAbility();
            HandleHorizontalMovement();
        }

        protected virtual void HandleHorizontalMovement()
        {
            // Wall death: when touching a wall on the running side, any speed at or below half of
            // MovementSpeed kills. With the default 5.714, a speed of 2.857 or less counts, so a
            // character only brushing a wall at full speed survives. This check runs before the
            // permission check, so it applies even when the ability is blocked.
            if ((_horizontalDirection > 0.0f
                && _controller.State.IsCollidingRight
                && _controller.Speed.x <= MovementSpeed * 0.5f)
                    || (_horizontalDirection < 0.0f
                    && _controller.State.IsCollidingLeft
                    && _controller.Speed.x >= -MovementSpeed * 0.5f))
            {
                 ((JoggernautsPlayableCharacter)_character).Kill();
                 return;
            }

            // Stops footsteps on the frame the character leaves the ground, before the permission
            // gate, so footsteps also stop when the character jumps or falls while blocked.
            if (_controller.State.WasGroundedLastFrame && !_controller.State.IsGrounded)
            {
                StopAbilityUsedSfx();
            }

            // Flipping, state changes and the horizontal force are skipped while the ability is
            // not permitted, the character is not in the Normal condition, or the character is
            // gripping. The controller then keeps whatever horizontal force it last had.
            if (!AbilityPermitted ||
                (_condition.CurrentState != CharacterStates.CharacterConditions.Normal)
                  || (_movement.CurrentState == CharacterStates.MovementStates.Gripping))
            {
                return;
            }

            // Landing is handled before the walk check. CheckJustGotGrounded sets Idle, and the
            // block below then turns Idle into Walking and restarts the footsteps on the same
            // frame.
            CheckJustGotGrounded();

            if (_horizontalDirection > 0.1f)
            {
                if (!_character.IsFacingRight)
                {
                    _character.Flip();
                }
            }
            else if (_horizontalDirection < -0.1f)
            {
                if (_character.IsFacingRight)
                {
                    _character.Flip();
                }
            }
            else
            {
                _horizontalDirection = 0f;
            }

            if ((_controller.State.IsGrounded) && (_horizontalDirection != 0f))
            {
                // Walking is entered only from Idle or Dangling, so the footsteps start once per
                // walk and not every frame.
                if ((_movement.CurrentState == CharacterStates.MovementStates.Idle) ||
                    (_movement.CurrentState == CharacterStates.MovementStates.Dangling))
                {
                    _movement.ChangeState(CharacterStates.MovementStates.Walking);
                    PlayAbilityUsedSfx();
                }
            }

            if ((_movement.CurrentState == CharacterStates.MovementStates.Walking) &&
                (_horizontalDirection == 0f))
            {
                _movement.ChangeState(CharacterStates.MovementStates.Idle);
            }

            // Leaving the ground while Walking or Idle switches to Falling. Other airborne states,
            // such as jumping or jetpacking, are left alone.
            if (!_controller.State.IsGrounded)
            {
                if ((_movement.CurrentState == CharacterStates.MovementStates.Walking)
                    || (_movement.CurrentState == CharacterStates.MovementStates.Idle))
                {
                    _movement.ChangeState(CharacterStates.MovementStates.Falling);
                }
            }

            // Example: direction 1, MovementSpeed 5.714 and SpeedFactor 1 give a force of 5.714.
            // This force is set again every frame, which replaces any other horizontal force.
            float horizontalMovementForce = _horizontalDirection * MovementSpeed * _controller.Parameters.SpeedFactor;
            _controller.SetHorizontalForce(horizontalMovementForce);
        }

        protected virtual void CheckJustGotGrounded()
        {
            if (_controller.State.JustGotGrounded)
            {
                _movement.ChangeState(CharacterStates.MovementStates.Idle);
                // On landing, 0 is passed to the controller's SlowFall.
                _controller.SlowFall(0f);

                if (TouchTheGroundEffect != null)
                {
                    // The effect is spawned at the bottom of the collider and parented to this
                    // character, so it moves with the runner.
                    Instantiate(TouchTheGroundEffect, _controller.ColliderBottomPosition, transform.rotation, this.transform);
                }

                PlayTouchTheGroundSfx();
            }
        }

        protected override void PlayAbilityUsedSfx()
        {
            if (_footsteps.isValid())
            {
                _footsteps.start();
            }
        }

        protected override void StopAbilityUsedSfx()
        {
            if (_footsteps.isValid())
            {
                _footsteps.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }

        protected virtual void PlayTouchTheGroundSfx()
        {
            if (!string.IsNullOrEmpty(TouchGroundEvent))
            {
                RuntimeManager.PlayOneShot(TouchGroundEvent, this.transform.position);
            }

            if (!string.IsNullOrEmpty(TouchGroundVoiceEvent))
            {
                RuntimeManager.PlayOneShot(TouchGroundVoiceEvent, this.transform.position);
            }
        }

        /// <summary>
        /// Adds required animator parameters to the animator parameters list if they exist
        /// </summary>
        protected override void InitializeAnimatorParameters()
        {
            RegisterAnimatorParameter("Speed", AnimatorControllerParameterType.Float);
            RegisterAnimatorParameter("Walking", AnimatorControllerParameterType.Bool);
            RegisterAnimatorParameter("Blink", AnimatorControllerParameterType.Bool);
        }

        /// <summary>
        /// At the end of each cycle, we send our Speed, Walking and Blink states to the Animator
        /// </summary>
        public override void UpdateAnimator()
        {
            MMAnimator.UpdateAnimatorFloat(_animator, "Speed", Mathf.Abs(_horizontalDirection), _character._animatorParameters);
            // Walking is reported as false while the character is dead, even if the movement state
            // is still Walking.
            MMAnimator.UpdateAnimatorBool(_animator, "Walking", (_movement.CurrentState == CharacterStates.MovementStates.Walking) && _condition.CurrentState != CharacterStates.CharacterConditions.Dead, _character._animatorParameters);

            // Crummy timed animation blinks
            if (_willBlinkAt > 0)
            {
                if (_animator.GetBool("Walking"))
                {
                    // This pass runs only when a blink is scheduled. The 9999 value holds a blink
                    // that has just started for one more call, then the end threshold is set to
                    // normalized time 1.
                    if (_blink && _willBlinkAt == 9999)
                    {
                        _willBlinkAt = 1;
                    }
                    else if (_blink && _animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= _willBlinkAt)
                    {
                        _willBlinkAt = 0;
                        _blink = false;
                    }
                    else if (!_blink && _animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= _willBlinkAt)
                    {
                        _willBlinkAt = 9999;
                        _blink = true;
                    }
                }
                else
                {
                    // While not walking, the threshold is rolled again on every call to 1, 2, 3 or
                    // 4, and any blink is cancelled.
                    _willBlinkAt = 1f + Mathf.Round(3f * Random.value);
                    _blink = false;
                }

                MMAnimator.UpdateAnimatorBool(_animator, "Blink", _blink, _character._animatorParameters);
            }
            else if (_animator.GetBool("Walking")) {
                // Schedules the first blink at a whole normalized time 1 to 11 loops ahead.
                // Example: a time of 2.3 and a random value of 0.5 give ceil(8.3), which is 9.
                _willBlinkAt = Mathf.Ceil(_animator.GetCurrentAnimatorStateInfo(0).normalizedTime + 1 + (10f * Random.value));
            }
        }

        public virtual void OnDestroy()
        {
            // The footstep instance is released when the component is destroyed, so it must not be
            // used afterwards.
            if (_footsteps.isValid()) {
                _footsteps.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                _footsteps.release();
            }
        }
    }
}
