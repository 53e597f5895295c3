/*
 * Turns a color-coded platform solid when a player of the matching number, or one spending a
 * rainbow shield, lands on it from above. Start caches the active color's Off, On, Solid and mask
 * children, the platform's world bounds and the mask's target scale. The trigger callbacks then
 * test each overlapping player against those bounds until Solidify runs. Solidify sets the shared
 * Solid flag, which stops further checks and lets Update grow the sprite mask from the landing
 * point.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DalviBex.Joggernauts {
    [AddComponentMenu("Joggernauts/Solidify on Right Color Touch")]
    public class SolidifyRightColor : CharacterAbility {

        public int size = 3;
        public float maskSpeed = 12f;
        public bool Solid { get; protected set; }
        
        public ParticleSystem snoreSystem;
        
        [Header("FMOD")]
        public FMODUnity.StudioEventEmitter snoreEmitterObj;
        [FMODUnity.EventRef]
        public string solidifyEvent;
        
        protected float _solidMaskScale = .1f;
        protected float _solidMaskScaleTarget;
        protected Transform _solidMaskTransform;
        protected GameObject _activeColorObj, _offObj, _onObj, _solidObj, _tongueObj;
        protected Bounds _platformBounds;
        protected GuestAudioType guestAudioType = GuestAudioType.SolidifyPlatform;
        protected JoggernautsPlayableCharacter _collidingPlayer;

        protected override void Start() {
            base.Start();

            ColorCoded colorCoded = GetComponent<ColorCoded>();
            _activeColorObj = colorCoded.colorCodedChildren[colorCoded.PNumInternal];
            _offObj = _activeColorObj.transform.Find("Off").gameObject;
            _onObj = _activeColorObj.transform.Find("On").gameObject;
            _solidObj = _onObj.transform.Find("Solid").gameObject;
            
            Transform tongueTransform = _onObj.transform.Find("optional-tongue");
            if(tongueTransform) _tongueObj = tongueTransform.gameObject;
            
            _platformBounds = GetDisabledPlatformBounds(_solidObj.GetComponent<BoxCollider2D>());
            
            _solidMaskTransform = _onObj.transform.Find("SolidMask");

            SetMaskOrder();

            // The arithmetic reduces to size + 1. With size 3, 4 * 2 / .5 / 4 gives 4, so at
            // maskSpeed 12 the mask grows from .1 to about 4 in roughly a third of a second.
            _solidMaskScaleTarget = (size + 1) * 2f / .5f / 4f;
        }

        /// <summary>
        /// Sorting orders come from the truncated x position, so platforms side by side get
        /// distinct orders. For example, x 10.7 gives the solid sprite order 10 and a mask range of
        /// 9 to 11 around it.
        /// </summary>
        protected virtual int SetMaskOrder() {
            int myX = (int) transform.position.x;
            _solidObj.GetComponentInChildren<SpriteRenderer>().sortingOrder = myX;
            SpriteMask solidMask = _solidMaskTransform.GetComponent<SpriteMask>();
            solidMask.frontSortingOrder = myX + 1;
            solidMask.backSortingOrder = myX - 1;

            return myX;
        }


        /// <summary>
        /// Builds world bounds by hand from the collider's offset and size scaled by lossyScale,
        /// ignoring rotation. Example: position (5,2), offset (0,.5), size (3,1) and scale 2 give
        /// center (5,3) and size (6,2), so the top is at 4.
        /// </summary>
        protected virtual Bounds GetDisabledPlatformBounds(BoxCollider2D platformCollider) => new Bounds(
            platformCollider.transform.position +
            new Vector3(platformCollider.offset.x * platformCollider.transform.lossyScale.x,
                platformCollider.offset.y * platformCollider.transform.lossyScale.y, 0),
            new Vector3(platformCollider.size.x * platformCollider.transform.lossyScale.x,
                platformCollider.size.y * platformCollider.transform.lossyScale.y, 0)
        );


        protected virtual void Solidify(Vector3 hitPosition) {
            Solid = true;
            _offObj.SetActive(false);

            // Both snore objects must be assigned. Stopping the system leaves its live particles,
            // which play out at triple speed with force and size over lifetime turned off.
            if (snoreEmitterObj && snoreSystem) {
                snoreEmitterObj.gameObject.SetActive(false);
                snoreSystem.Stop();
                var forceOlt = snoreSystem.forceOverLifetime;
                forceOlt.enabled = false;
                var sizeOlt = snoreSystem.sizeOverLifetime;
                sizeOlt.enabled = false;
                var main = snoreSystem.main;
                main.simulationSpeed *= 3;
            }
            
            _onObj.SetActive(true);
            // Puts the mask half a unit above the platform top at the landing x, so the reveal
            // spreads from where the feet touched.
            hitPosition.y += .5f;
            _solidMaskTransform.position = hitPosition;

            if (_tongueObj && Random.value > .5) {
                _tongueObj.SetActive(true);
            }

            // Guest audio is tried first. The FMOD one-shot plays only when it reports that
            // nothing played and an event is set.
            if (!GuestAudio.PlayGuest(transform, _collidingPlayer, guestAudioType)) {
                
                if (!string.IsNullOrEmpty(solidifyEvent)) {
                    FMODUnity.RuntimeManager.PlayOneShot(solidifyEvent, transform.position);
                }

            }

        }

        protected virtual void Update() {
            if (Solid) {
                if (_solidMaskScale < _solidMaskScaleTarget) {
                    _solidMaskScale += maskSpeed * Time.deltaTime;
                    _solidMaskTransform.localScale = Vector3.one * _solidMaskScale;
                }
            }
        }

        /// <summary>
        /// Enter, stay and exit all run the same test, so a character that is already overlapping
        /// is rechecked every physics step until the platform is solid.
        /// </summary>
        protected virtual void OnTriggerEnter2D(Collider2D collider) => HandleTrigger(collider);

        protected virtual void OnTriggerStay2D(Collider2D collider) => HandleTrigger(collider);

        protected virtual void OnTriggerExit2D(Collider2D collider) => HandleTrigger(collider);


        protected virtual void HandleTrigger(Collider2D collider) {
            if(Solid) return;

            JoggernautsCharacter character = collider.GetComponent<JoggernautsCharacter>();
            if (character == null || character.CharacterType != Character.CharacterTypes.Player) return;
            
            
            JoggernautsController joggerController = collider.GetComponent<JoggernautsController>();
            Vector3 feetPosition = joggerController.GuessFeetNextFrame();

            // Only contact from above counts: the collider bottom must be at or above the platform
            // top, within .01, either now or on the previous frame.
            if (joggerController.ColliderBottomPosition.y >= _platformBounds.max.y - .01 ||
                joggerController.LastColliderBottomPosition.y >= _platformBounds.max.y - .01) {

                // Horizontal overlap test on the predicted feet. For example, collider width 1 and
                // platform width 6 accept an offset from the center below 3.5.
                if (Mathf.Abs(feetPosition.x - _platformBounds.center.x) < (
                        joggerController.ColliderSize.x + _platformBounds.size.x) * .5f) {

                    // Solidifies only when next frame's feet would sink below the top, which means
                    // the character is landing rather than passing over.
                    if (feetPosition.y < _platformBounds.max.y) {
                        RainbowShield shield = character.GetComponent<RainbowShield>();

                        // The shield is consulted only when the player numbers differ, so a
                        // matching player never uses it up.
                        if (character.pnum == ((JoggernautsCharacter) _character).pnum || shield != null && shield.UseShield()) {
                            _collidingPlayer = (JoggernautsPlayableCharacter) character;
                            Solidify(new Vector3(feetPosition.x, _platformBounds.max.y, 0));
                        }
                    }
                }
            }
        }
    }
}
