/*
 * Slot pickup that equips the touching player's RainbowShield component, if present.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class RainbowShieldPickup : SlotPickup
    {
        protected override void Pick() {
            base.Pick();
            Equip(_collidingPlayer.gameObject.GetComponent<RainbowShield>());
        }
    }
}
