/*
 * Locks an IEnbubbleable component on the same object behind a list of KeyBubble pickups. Start
 * links every bubble and the target back to this component, and it locks the target when the list
 * is non-empty. Each collected bubble counts down, and reaching zero unlocks the target and plays
 * the success sound. Popping the bubbles pops every one of them and plays the fail sound.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class Bubbleable : MonoBehaviour
    {
        [Header("FMOD")]
        [FMODUnity.EventRef]
        public string FailEvent;

        [FMODUnity.EventRef]
        public string SuccessEvent;

        public List<KeyBubble> bubbles;
        public int NumCollected { get; protected set; }

        protected bool _locked;
        protected int _numToCollect;
        protected IEnbubbleable _enbubbleable;


        public void Start() {
            _enbubbleable = GetComponent<IEnbubbleable>();
            if (_enbubbleable == null) {
                Debug.LogError("Bubbleable cannot find a component of type IEnbubbleable on its game object!");
                // Without a target nothing is linked and the lock is never set.
                return;
            }

            for (int i = 0; i < bubbles.Count; i++) {
                bubbles[i].LinkToBubbleable(this);
            }

            _enbubbleable.LinkToBubbleable(this);

            _numToCollect = bubbles.Count;

            // With an empty list SetLocked is never called, so the target keeps its own state.
            if (_numToCollect > 0) {
                _locked = true;
                _enbubbleable.SetLocked(_locked);
            }
        }

        public bool IsLocked() {
            return _locked;
        }

        public void ABubbleWasCollected(KeyBubble bubble) {
            NumCollected++;
            _numToCollect--;

            // The test is <= rather than ==, so any report after zero unlocks again and replays
            // the sound.
            if (_numToCollect <= 0) {
                AllBubblesCollected();
            }
        }

        public void AllBubblesCollected() {
            _locked = false;
            _enbubbleable.SetLocked(_locked);

            if(!string.IsNullOrEmpty(SuccessEvent))
            {
                FMODUnity.RuntimeManager.PlayOneShot(SuccessEvent, transform.position);
            }
        }

        public void PopAllBubbles() {
            for (int i = 0; i < bubbles.Count; i++) {
                bubbles[i].Pop();
            }
            if (!string.IsNullOrEmpty(FailEvent))
            {
                FMODUnity.RuntimeManager.PlayOneShot(FailEvent, transform.position);
            }
        }

    }

}
