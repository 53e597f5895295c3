/*
 * A colored bubble that the player with the matching number must collect, or a player whose
 * RainbowShield's UseShield returns true. Any other player who touches it pops it and all its
 * siblings through the linked Bubbleable. On collection it reports to the Bubbleable and plays a
 * pickup sound whose pitch follows how many bubbles that Bubbleable has counted. Then it runs the
 * absorb effect, which ends by hiding only the sprite.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
    [AddComponentMenu("Joggernauts/Key Bubble")]
    public class KeyBubble : AbsorbEffectPickup
    {
        public GameObject popEffect;

        [Header("Rumble")]
        public string bubblePickupRumble = "pickups";
        public string bubblePopRumble = "bubble-pop";

        [Header("FMOD")]
        [FMODUnity.EventRef]
        public string pickupEvent;

        [FMODUnity.EventRef]
        public string PopEvent;


        protected SpriteRenderer _sprite;
        protected Animator _animator;
        protected ColorCoded _colorCoded;
        protected float _randomBubbleWobble;
        protected bool _popped;
        protected bool _collected;
        protected Bubbleable _bubbleable;
        protected FMOD.Studio.EventInstance _pickupInstance;

        /// <summary>
        /// Indexed by NumCollected - 1: the first collection uses 0.25 and the eighth uses 0.98, so
        /// these entries cover eight collections per Bubbleable.
        /// </summary>
        public float[] pitches = new float[] { 0.25f, 0.35f, 0.46f, 0.55f, 0.61f, 0.71f, 0.82f, 0.98f };

        protected override void Awake() {
            base.Awake();

            _animator = this.GetComponentInChildren<Animator>();
            _colorCoded = GetComponent<ColorCoded>();
            _sprite = this.GetComponentInChildren<SpriteRenderer>();
            _randomBubbleWobble = Random.value / 100.0f;

            if(!string.IsNullOrEmpty(pickupEvent))
            {
                // One instance is created up front and restarted for the pickup, and OnDisable
                // stops and releases it.
                _pickupInstance = FMODUnity.RuntimeManager.CreateInstance(pickupEvent);
            }
        }

        protected virtual void OnDisable()
        {
            if(_pickupInstance.isValid())
            {
                _pickupInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                _pickupInstance.release();
            }
        }


        public virtual void LinkToBubbleable(Bubbleable bubbleable) {
            _bubbleable = bubbleable;
        }

        protected override bool CheckIfPickable() {
            if (_popped) {
                return false;
            }

            if (!(base.CheckIfPickable())) {
                return false;
            }
            
            RainbowShield rb = _collidingPlayer.GetComponent<RainbowShield>();
            
            // UseShield is only called when the numbers differ, because || short-circuits.
            if (_colorCoded.pnum == _collidingPlayer.pnum || (rb != null && rb.UseShield())) {
                return true;
            }
            
            if(!string.IsNullOrEmpty(PopEvent))
            {
                FMODUnity.RuntimeManager.PlayOneShot(PopEvent, transform.position);
            }
            
             _collider.GetComponent<JoggernautsPlayableCharacter>().PlayerRumble.Play(bubblePopRumble);

            this.Pop();

            // Pop has already marked this bubble, so when PopAllBubbles calls Pop on it again,
            // that call returns early.
            _bubbleable.PopAllBubbles();
            
            return false;
        }

        protected void Collect() {
            _collected = true;
            _bubbleable.ABubbleWasCollected(this);
        }

        public void Pop() {
            // A bubble whose Pick has cleared _pickable is never popped.
            if (_popped || !_pickable) {
                return;
            }

            _popped = true;
            // The Popped animator flag and the pop effect are only shown when the animator's
            // object is active.
            if (_animator.gameObject.activeSelf) {
                _animator.SetBool("Popped", _popped);
                popEffect.SetActive(true);
            }
        }

        protected override void Pick() {
            // Collect runs before the pitch lookup, so NumCollected already counts this bubble,
            // and the first collection reads pitches[0].
            base.Pick();
            Collect();

            if(_pickupInstance.isValid())
            {
                _pickupInstance.setParameterValue("Pitch", pitches[_bubbleable.NumCollected - 1]);
                _pickupInstance.start();    
            }

            _collider.GetComponent<JoggernautsPlayableCharacter>().PlayerRumble.Play(bubblePickupRumble);
        }

        protected override void FinishAbsorb() {
            // Only the sprite child is hidden. The object stays active, so Update keeps calling
            // this each frame while the done test holds.
            _sprite.gameObject.SetActive(false);
        }

        protected override void UpdateAbsorb() {
            if (_popped) {
                return;
            }

            base.UpdateAbsorb();
        }
    }
}
