/*
 * Base class for backpack abilities that a character picks up and drops. AbilityPermitted doubles
 * as the equipped flag: Pickup sets it, Drop clears it, and subclasses check it. Awake replaces
 * the backpackEffect prefab reference with a hidden child instance, which is then shown at an
 * anchor on pickup and hidden on drop. Each change is reported to the game manager, and an
 * optional ambient loop runs while the ability is equipped.
 */
using UnityEngine;
using Rewired;
using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts
{
    public class SlotAbility : CharacterAbility
    {
        public GameObject backpackEffect;

        protected FMOD.Studio.EventInstance _ambientInstance;

        protected virtual void Awake()
        {
            _character = GetComponent<Character>();

            if (backpackEffect)
            {
                // From here on, backpackEffect refers to the instantiated child, not the prefab.
                backpackEffect = Instantiate(backpackEffect, transform);
                backpackEffect.SetActive(false);
            }
        }

        public virtual bool Pickup(Vector3 anchor)
        {
            // Picking up an ability that is already equipped fails, so effects and sounds do not
            // start twice.
            if (AbilityPermitted)
            {
                return false;
            }

            AbilityPermitted = true;

            if (backpackEffect)
            {
                backpackEffect.transform.localPosition = anchor;
                backpackEffect.SetActive(true);
            }

            PlayAbilityUsedSfx();
            JoggernautsGameManager.JogInstance.PlayerEquippedBackpack(((JoggernautsCharacter)_character).pnum, GetSlotType());
            return true;
        }

        /// <summary>
        /// Always returns true, and reports None to the game manager even when nothing was
        /// equipped.
        /// </summary>
        public virtual bool Drop()
        {
            if (backpackEffect)
            {
                backpackEffect.SetActive(false);
            }

            JoggernautsGameManager.JogInstance.PlayerEquippedBackpack(((JoggernautsCharacter)_character).pnum, SlotAbilityType.None);

            // The ambient sound stops only if the ability was equipped.
            if (AbilityPermitted)
            {
                StopAbilityUsedSfx();
            }

            AbilityPermitted = false;

            return true;
        }

        public virtual SlotAbilityType GetSlotType()
        {
            return SlotAbilityType.None;
        }

        public override void Reset()
        {
            // Resetting the ability unequips it.
            Drop();
        }

        protected override void PlayAbilityUsedSfx()
        {
            if (_ambientInstance.isValid())
            {
                _ambientInstance.start();
            }
        }

        protected override void StopAbilityUsedSfx()
        {
            if (_ambientInstance.isValid())
            {
                _ambientInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }

        public virtual void OnDestroy()
        {
            if (_ambientInstance.isValid())
            {
                _ambientInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                _ambientInstance.release();
            }
        }
    }
}
