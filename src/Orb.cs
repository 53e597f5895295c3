/*
 * A colored orb that only the player with the matching number can collect; the player is found by
 * searching the collider's parents. The pick first asks the level manager's GotOrb. If that
 * returns false, the orb stays pickable and pulses with a wallet-full sound. If a BoxCollider2D
 * made the touch, sound and rumble play at once. For any other collider the orb gets a random
 * drift and a countdown, plays a parent MagnetAbility's attract sound, and waits until the absorb
 * finishes to play sound and rumble.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
    [AddComponentMenu("Joggernauts/Orb")]
    public class Orb : AbsorbEffectPickup
    {
        [Header("Rumble")]
        public string orbPickupRumble = "pickups";

        [Header("FMOD")]
        [FMODUnity.EventRef]
        public string[] OrbPickupEvents = new string[4];

        [FMODUnity.EventRef]
        public string OrbWalletFullEvent;


        protected ColorCoded _colorCoded;
        protected Vector3 _randomDirection;
        protected float _countdown;
        protected float _showWalletFull;

        protected override void Awake() {
            base.Awake();

            _colorCoded = GetComponent<ColorCoded>();
        }

        protected override void FindCharacterFromCollider() {
            _collidingPlayer = _collider.GetComponentInParent<JoggernautsPlayableCharacter>();
        }

        protected override bool CheckIfPickable() {
            return base.CheckIfPickable() && _colorCoded.pnum == _collidingPlayer.pnum;
        }

        protected override void Pick() {
            if (!_collidingPlayer.LevelManager.GotOrb(_collidingPlayer.pnum)) {
                // While the pulse is running, _showWalletFull is above zero, so further refusals
                // play no sound until it reaches 0 again.
                if (_showWalletFull == 0f) {
                    _showWalletFull = 1f;

                    if(!string.IsNullOrEmpty(OrbWalletFullEvent))
                    {
                        FMODUnity.RuntimeManager.PlayOneShot(OrbWalletFullEvent, transform.position);
                    }
                }
                return;
            }

            base.Pick();


            if (_isPlayerBodyCollider) {
                _countdown = 0f;
                SoundAndRumble();
            }
            else {
                _countdown = Random.Range(0.5f, 1f);
                _randomDirection = new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), 0f);

                MagnetAbility magnetAbility = _savedCollider.GetComponentInParent<MagnetAbility>();

                if (magnetAbility) {
                    magnetAbility.PlayAttractSfx();
                }
            }
        }

        protected override void Update() {
            if(_showWalletFull > 0f) {
                // The value drops 0.1 per frame, so a pulse lasts about ten frames. The scale is
                // sin(2t)/2 + 1, which reaches about 1.5 near t = 0.75 and returns to 1 at t = 0.
                _showWalletFull -= 0.1f;

                if(_showWalletFull < 0f) {
                    _showWalletFull = 0f;
                }

                transform.localScale = new Vector3(Mathf.Sin(2f * _showWalletFull) / 2f + 1f, Mathf.Sin(2f * _showWalletFull) / 2f + 1f, 0f);
            }

            if (!_pickable && _savedCollider && this.gameObject.activeInHierarchy && _countdown > 0f) {
                // A countdown starting at 0.5 to 1 falls by 0.05 per frame, so it lasts 10 to 20
                // frames.
                _countdown -= 0.05f;
                if (_countdown < 0f) {
                    _countdown = 0f;
                }
            }

            base.Update();
        }

        protected override void UpdateAbsorb() {
            base.UpdateAbsorb();
            // Lerping toward zero by 1 - _countdown multiplies the drift by _countdown each frame:
            // at 0.8 it keeps 80%, and at 0 it is gone. Body touches set the countdown to 0, so
            // they get no drift.
            _randomDirection = Vector3.Lerp(_randomDirection, Vector3.zero, 1f - _countdown);
            transform.position += _randomDirection;
        }

        protected override void FinishAbsorb() {
            base.FinishAbsorb();
            if (!_isPlayerBodyCollider) {
                SoundAndRumble();
            }
        }

        protected virtual void SoundAndRumble()
        {
            if(!GuestAudio.PlayGuest(transform, _collidingPlayer, GuestAudioType.Orb))
            {
                if (!string.IsNullOrEmpty(OrbPickupEvents[_colorCoded.pnum - 1]))
                {
                    FMODUnity.RuntimeManager.PlayOneShot(OrbPickupEvents[_colorCoded.pnum - 1], transform.position);
                }
            }

            // This uses the saved collider rather than _collider, because _collider changes with
            // every later trigger entry.
            _savedCollider.GetComponentInParent<JoggernautsPlayableCharacter>().PlayerRumble.Play(orbPickupRumble);
        }
    }
}
