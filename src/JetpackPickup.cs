/*
 * Slot pickup that equips the touching player's JankyJetpack component, if present.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class JetpackPickup : SlotPickup
    {
        protected override void Pick() {
            base.Pick();
            Equip(_collidingPlayer.gameObject.GetComponent<JankyJetpack>());
        }
    }
}
