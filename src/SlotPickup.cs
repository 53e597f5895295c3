/*
 * Base for pickups that give a SlotAbility found on the touching player, playing a sound when they
 * do.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
	public class SlotPickup : JogPickup
	{
        [Header("FMOD")]
		[FMODUnity.EventRef]
		public string pickedUpEvent;

        /// <summary>
        /// This empty override skips the base deactivation, so the pickup stays active and
        /// pickable.
        /// </summary>
        protected override void Pick() {

        }


        protected virtual void Equip(SlotAbility ability) {
            // A player without the ability component gets nothing and hears no sound.
            if (ability != null) {
                if(!string.IsNullOrEmpty(pickedUpEvent))
                {
                    FMODUnity.RuntimeManager.PlayOneShot(pickedUpEvent, transform.position);
                }

                _collidingPlayer.SlotPickup(ability);
            }
        }
    }
}
