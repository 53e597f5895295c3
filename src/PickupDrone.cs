/*
 * A drone that acts as an IEnbubbleable target by swapping between an on body and an off body.
 * Awake remembers the last pickup in the list that is active in the hierarchy. SetLocked shows the
 * off body while locked, and the on body together with that pickup when unlocked.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DalviBex.Joggernauts
{
    public class PickupDrone : MonoBehaviour, IEnbubbleable
    {
        public GameObject bodyOn;
        public GameObject bodyOff;
        public List<GameObject> pickups;

        protected Bubbleable _bubbleable;
        protected GameObject _activePickup;

        public virtual void Awake() {
            for (int i = 0; i < pickups.Count; i++) {
                if (pickups[i].activeInHierarchy) {
                    _activePickup = pickups[i];
                }
            }
        }

        public virtual void LinkToBubbleable(Bubbleable bubbleable) {
            _bubbleable = bubbleable;
        }

        public virtual void SetLocked(bool locked) {
            bodyOn.SetActive(!locked);
            _activePickup.SetActive(!locked);
            bodyOff.SetActive(locked);
        }

    }
}
