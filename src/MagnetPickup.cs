/*
 * Slot pickup that, when picked, equips the MagnetAbility of the player touching it.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class MagnetPickup : SlotPickup
    {
        protected override void Pick() {
            base.Pick();
            // Runs after base.Pick; yields null if that player has no MagnetAbility.
            Equip(_collidingPlayer.gameObject.GetComponent<MagnetAbility>());
        }
    }
}
