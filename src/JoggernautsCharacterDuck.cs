/*
 * Makes the character crouch while the duck axis is held below -0.4 and the character is on the
 * ground. HandleInput only starts the crouch, calling Crouch every frame the axis is held.
 * CheckExitCrouch ends the crouch once the axis comes back or the character leaves the ground,
 * unless the full-size collider would not fit. Both paths resize the collider and schedule
 * RecalculateRays, and start or stop the crouch sounds.
 */
using FMODUnity;
using UnityEngine;
using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts
{
    /// <summary>
    /// Adding this component to a Character will give it the ability to crouch. Triggered by pressing down 
    /// this ability will resize the CorgiController's collider and change its state.
    /// </summary>
    public class JoggernautsCharacterDuck : CharacterCrouch
    {
        /// <summary>
        /// Axis threshold. Example: -0.5 is below -0.4 and crouches, while -0.3 ends the crouch.
        /// The same value is used for entering and leaving.
        /// </summary>
        protected float _threshold = -0.4f;

        /// <summary>
        /// We also listen to our inputmanager's crouch button presses, and decide to crouch is we're grounded, or uncrouch if we're already crouching
        /// </summary>
        protected override void InternalHandleInput()
        {
            HandleInput();
        }

        /// <summary>
        /// On handle input, we check our inputs and decide what to do with them
        /// </summary>
        protected override void HandleInput()
        {
            var playerInput = ((JoggernautsPlayableCharacter)_character).PlayerInput;
            if (playerInput == null)
            {
                return;
            }

            // Only entering is handled here. Leaving is handled in CheckExitCrouch.
            if (playerInput.GetDuckAxis() < _threshold)
            {
                DuckStart();
            }
        }

        public virtual void DuckStart()
        {
            Crouch();
        }

        protected override void Crouch()
        {
            // if the ability is not permitted, or the character is not in Normal conditions, we do nothing and exit
            if (!AbilityPermitted
                || (_condition.CurrentState != CharacterStates.CharacterConditions.Normal)
                || (!_controller.State.IsGrounded)
                || (_movement.CurrentState == CharacterStates.MovementStates.Gripping))
            {
                // Crouching is refused in the air, so pressing down mid-jump does nothing until
                // the character lands and the axis is still held.
                return;
            }

            // we set our crouching state to true
            if ((_movement.CurrentState != CharacterStates.MovementStates.Crouching)
                &&(_movement.CurrentState != CharacterStates.MovementStates.Crawling))
            {
                // Crouch runs on every held frame, so the start and loop sounds play only on the
                // frame the character enters the crouch.
                PlayAbilityStartSfx();
                PlayAbilityUsedSfx();
            }

            _movement.ChangeState(CharacterStates.MovementStates.Crouching);

            if (ResizeColliderWhenCrouched)
            {
                _controller.ResizeCollider(CrouchedBoxColliderSize);
                // RecalculateRays is scheduled ten frame-times later, for example about 0.167 s at
                // 60 frames per second. Each held frame schedules another call.
                Invoke("RecalculateRays", Time.deltaTime * 10);
            }

            if (_sceneCamera != null)
            {
                _sceneCamera.LookDown();
            }
        }

        /// <summary>
        /// The body is empty, so no state decision from the base class runs. The state stays
        /// Crouching until CheckExitCrouch changes it.
        /// </summary>
        protected override void DetermineState()
        {
        }

        /// <summary>
        /// Called every frame, this method checks if the character should exit its crouch state
        /// </summary>
        protected override void CheckExitCrouch()
        {
            var playerInput = ((JoggernautsPlayableCharacter)_character).PlayerInput;
            if (playerInput == null)
            {
                return;
            }

            // if the character is crouched or crawling
            if ((_movement.CurrentState == CharacterStates.MovementStates.Crouching) || (_movement.CurrentState == CharacterStates.MovementStates.Crawling))
            {
                // if the character is not grounded, or if we've released the crouch button, we stop crouching
                if (!_controller.State.IsGrounded || (playerInput.GetDuckAxis() >= _threshold))
                {
                    // If the full-size collider would not fit, the character stays crouched, and
                    // the check repeats on the next frame until the space clears.
                    InATunnel = !_controller.CanGoBackToOriginalSize();
                    if (!InATunnel)
                    {
                        if (_characterBasicMovement != null)
                        {
                            // Restores the speed of the base class's basic movement ability, if
                            // one is present, to its walk speed.
                            _characterBasicMovement.MovementSpeed = _characterBasicMovement.WalkSpeed;
                        }

                        if (_sceneCamera != null)
                        {
                            _sceneCamera.ResetLookUpDown();
                        }

                        StopAbilityUsedSfx();
                        PlayAbilityStopSfx();
                        _movement.ChangeState(CharacterStates.MovementStates.Idle);
                        // The collider reset and the Idle state come after the sounds stop, so an
                        // exit blocked by a tunnel leaves the sounds and the small collider
                        // untouched.
                        _controller.ResetColliderSize();
                        Invoke("RecalculateRays", Time.deltaTime * 10);
                    }
                }
            }
        }
    }
}
