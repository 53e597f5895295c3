/*
 * A backpack slot ability. Its ambient loop plays while it is equipped, and PlayAttractSfx plays a
 * one-shot at the character that other code can call when the magnet pulls something in.
 */
using FMODUnity;
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class MagnetAbility : SlotAbility
    {
        [Header("FMOD")]
        [EventRef] public string magnetAmbientEvent;
        [EventRef] public string attractEvent;

        protected override void Initialization()
        {
            base.Initialization();

            if (!string.IsNullOrEmpty(magnetAmbientEvent))
            {
                // The base SlotAbility starts, stops and releases this instance.
                _ambientInstance = RuntimeManager.CreateInstance(magnetAmbientEvent);
            }
        }

        public override SlotAbilityType GetSlotType()
        {
            return SlotAbilityType.Magnet;
        }

        public virtual void PlayAttractSfx()
        {
            if (!string.IsNullOrEmpty(attractEvent))
            {
                RuntimeManager.PlayOneShot(attractEvent, transform.position);
            }
        }
    }
}
