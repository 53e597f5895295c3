/*
 * A one-use backpack shield with an ambient loop while it is equipped. UseShield spends it: it
 * plays the used-up sound, drops the ability, and clears the character's slot.
 */
using MoreMountains.CorgiEngine;
using FMODUnity;

namespace DalviBex.Joggernauts
{
    public class RainbowShield : SlotAbility
    {
        [UnityEngine.Header("FMOD")]
        [EventRef] public string shieldAmbientEvent;
        [EventRef] public string shieldUsedUpEvent;

        protected override void Initialization()
        {
            base.Initialization();

            if (!string.IsNullOrEmpty(shieldAmbientEvent))
            {
                _ambientInstance = RuntimeManager.CreateInstance(shieldAmbientEvent);
            }
        }

        public override SlotAbilityType GetSlotType()
        {
            return SlotAbilityType.Shield;
        }

        protected virtual void PlayUsedUpSfx()
        {
            if (!string.IsNullOrEmpty(shieldUsedUpEvent))
            {
                RuntimeManager.PlayOneShot(shieldUsedUpEvent, transform.position);
            }
        }

        public virtual bool UseShield()
        {
            // Returns false when no shield is equipped, so the caller can tell that nothing
            // absorbed the hit.
            if (!AbilityPermitted)
            {
                return false;
            }

            PlayUsedUpSfx();
            // Drop comes first, so the ambient loop stops and the backpack is reported as None
            // before the slot is cleared.
            Drop();
            ((JoggernautsPlayableCharacter)_character).SlotPickup(null);

            return true;
        }
    }
}
