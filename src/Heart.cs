/*
 * Heart pickup that adds one life to the touching player's level manager. Guest audio comes first,
 * and only when it does not play are the configured sound and a rumble used.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
    [AddComponentMenu("Joggernauts/Heart")]
    public class Heart : JogPickup
    {
        [Header("FMOD")]
        [FMODUnity.EventRef]
        public string HeartPickupEvent;

        [Header("Rumble")]
        public string heartPickupRumble = "heart";

        protected override void Pick() {
            base.Pick();

            _collidingPlayer.LevelManager.Lives++;

            if (!GuestAudio.PlayGuest(transform, _collidingPlayer, GuestAudioType.Heart))
            {
                if (!string.IsNullOrEmpty(HeartPickupEvent))
                {
                    FMODUnity.RuntimeManager.PlayOneShot(HeartPickupEvent, transform.position);

                    // The rumble fires only on this fallback path, when the sound event is set.
                    _collider.GetComponent<JoggernautsPlayableCharacter>().PlayerRumble.Play(heartPickupRumble);
                }
            }
        }
    }
}
