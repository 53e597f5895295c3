/*
 * A backpack ability that pushes the character upward while jump is held in the air, but only once
 * the jump ability can no longer jump. Each frame, HandleInput calls JetpackStart while jump is
 * held. JetpackStart sets the vertical force and burns fuel by the frame time, and releasing jump
 * calls JetpackStop. ProcessAbility refills the fuel whenever the character is grounded and not
 * burning. The instantiated backpack effect has a Ready child, whose sprite and particle emitters
 * show the jetpack as usable or burning, and a Burnout child that is shown once the fuel runs out.
 */
using UnityEngine;
using FMODUnity;

using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts
{
    public class JankyJetpack : SlotAbility
    {
        [Header("Speed")]
        public float jetpackForce = 10.0f;
        /// <summary>
        /// Seconds of thrust per refill. At 60 frames per second, 0.16 gives 10 frames of thrust,
        /// because the fuel is checked before each push and reduced after it.
        /// </summary>
        public float jetpackDuration = 0.16f;

        [Header("FMOD")]
        [EventRef] public string jetpackAmbientEvent;
        [EventRef] public string burningEvent;
        [EventRef] public string outOfFuelEvent;

        /// <summary>
        /// Fuel left in seconds. It is reduced only by JetpackStart and reset only by RestoreFuel.
        /// </summary>
        protected float _jetpackDurationLeft;
        protected bool _jetpacking;
        protected JoggernautsCharacterJump _jumpAbility;
        protected ParticleSystem[] _readyParticleSystems;
        protected GameObject _readySprite;
        protected GameObject _burnoutJetpack;
        protected FMOD.Studio.EventInstance _burningInstance;

        protected override void Awake()
        {
            // base.Awake must run first, because it replaces backpackEffect with the instantiated
            // child copy. The lookups below then find the copy's Ready, Sprite and Burnout
            // objects. If the prefab lacks any of these, Find returns null and the .gameObject
            // access throws.
            base.Awake();

            GameObject readyObject = backpackEffect.transform.Find("Ready").gameObject;
            _readySprite = readyObject.transform.Find("Sprite").gameObject;
            _readyParticleSystems = readyObject.GetComponentsInChildren<ParticleSystem>();

            _burnoutJetpack = backpackEffect.transform.Find("Burnout").gameObject;
        }

        /// <summary>
        /// On Initialization, we grab the jump ability and create the sound instances
        /// </summary>
        protected override void Initialization()
        {
            base.Initialization();
            _jumpAbility = GetComponent<JoggernautsCharacterJump>();

            if (!string.IsNullOrEmpty(jetpackAmbientEvent))
            {
                _ambientInstance = RuntimeManager.CreateInstance(jetpackAmbientEvent);
            }

            if (!string.IsNullOrEmpty(burningEvent))
            {
                _burningInstance = RuntimeManager.CreateInstance(burningEvent);
            }
        }

        public override SlotAbilityType GetSlotType()
        {
            return SlotAbilityType.Jetpack;
        }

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

            // Holding jump calls JetpackStart every frame, and JetpackStart itself refuses while
            // grounded or while a normal jump is still available. Releasing jump calls
            // JetpackStop.
            if (playerInput.GetJump())
            {
                JetpackStart();
            }

            if (!playerInput.GetJump())
            {
                JetpackStop();
            }
        }

        protected virtual void OutOfFuel()
        {
            _readySprite.SetActive(false);
            _burnoutJetpack.SetActive(true);
            PlayOutOfFuelSfx();
        }

        protected virtual void RestoreFuel()
        {
            // This runs every grounded frame while not burning, so the sprite and Burnout objects
            // are set again on each of those frames.
            _jetpackDurationLeft = jetpackDuration;
            _readySprite.SetActive(true);
            _burnoutJetpack.SetActive(false);
        }

        protected virtual void PlayOutOfFuelSfx()
        {
            if (!string.IsNullOrEmpty(outOfFuelEvent))
            {
                RuntimeManager.PlayOneShot(outOfFuelEvent, transform.position);
            }
        }

        protected override void PlayAbilityUsedSfx()
        {
            if (_burningInstance.isValid())
            {
                _burningInstance.start();
            }
        }

        protected override void StopAbilityUsedSfx()
        {
            if (_burningInstance.isValid())
            {
                _burningInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }

        /// <summary>
        /// Called while the jump button is held, this is where the jetpack pushes the character up
        /// </summary>
        public virtual void JetpackStart()
        {
            // if the ability is not permitted, we do nothing and exit
            if ((!AbilityPermitted)                                         // if the ability is not permitted
                || (_controller.State.IsGrounded)                           // or if the player is grounded
                || (_jumpAbility.CanJump)                                   // or if the player can jump
                || _jumpAbility.JumpButtonPressed                           // or if the jump button is pressed
                || (_condition.CurrentState != CharacterStates.CharacterConditions.Normal) // or if we're not in normal conditions
                || (_jetpackDurationLeft <= 0))                             // or if we're out of fuel
            {
                // Out-of-fuel effects fire only when a burn was in progress. JetpackStop then
                // clears _jetpacking, so later held frames with empty fuel do not repeat the
                // sound.
                if (_jetpacking && _jetpackDurationLeft <= 0)
                {
                    OutOfFuel();
                }

                JetpackStop();
                return;
            }

            _controller.SetVerticalForce(jetpackForce);

            // The burning sound starts only on the first frame of a burn. Later frames are already
            // in the Jetpacking state.
            if (_movement.CurrentState != CharacterStates.MovementStates.Jetpacking)
            {
                PlayAbilityUsedSfx();
            }

            _jetpacking = true;
            _movement.ChangeState(CharacterStates.MovementStates.Jetpacking);

            for (int i = 0; i < _readyParticleSystems.Length; i++)
            {
                var emitter = _readyParticleSystems[i].emission;
                emitter.enabled = true;
            }

            // Fuel is reduced after the push, so the last push can take the fuel below zero. The
            // next call then refuses and reports that the fuel is out.
            _jetpackDurationLeft -= Time.deltaTime;
        }

        /// <summary>
        /// Turns the jetpack particles off
        /// </summary>
        public virtual void JetpackStop()
        {
            // Returns early unless a burn is active, so calling this on every frame the button is
            // up does nothing after the first call.
            if (!AbilityPermitted || !_jetpacking)
            {
                return;
            }

            StopAbilityUsedSfx();
            _jetpacking = false;

            for (int i = 0; i < _readyParticleSystems.Length; i++)
            {
                var emitter = _readyParticleSystems[i].emission;
                emitter.enabled = false;
            }

            // Puts the movement state back to the one saved when Jetpacking was entered.
            _movement.RestorePreviousState();
        }

        /// <summary>
        /// Every frame, we restore the fuel if we're grounded and not jetpacking
        /// </summary>
        public override void ProcessAbility()
        {
            base.ProcessAbility();

            if (!_jetpacking && _controller.State.IsGrounded)
            {
                RestoreFuel();
            }
        }

        public override bool Pickup(Vector3 anchor)
        {
            if (!base.Pickup(anchor))
            {
                return false;
            }

            // Emitters are turned off at pickup so the Ready particles show only during a burn.
            for (int i = 0; i < _readyParticleSystems.Length; i++)
            {
                var emitter = _readyParticleSystems[i].emission;
                emitter.enabled = false;
            }

            return true;
        }

        public override bool Drop()
        {
            if (!AbilityPermitted)
            {
                return false;
            }

            // JetpackStop must run before base.Drop. Once base.Drop clears AbilityPermitted,
            // JetpackStop returns early and would leave the burn sound and particles running.
            JetpackStop();
            return base.Drop();
        }

        public override void OnDestroy()
        {
            // The base class releases the ambient instance, and the burning instance is released
            // here.
            base.OnDestroy();

            if (_burningInstance.isValid())
            {
                _burningInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                _burningInstance.release();
            }
        }
    }
}
