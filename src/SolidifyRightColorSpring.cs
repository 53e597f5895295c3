/*
 * Frog variant of the solidifying platform. On solidify it also enables a Spring child and lowers
 * the mask. While solid, Update plays a vertical squash on the solid and transition sprites for as
 * long as Blorp is below π.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DalviBex.Joggernauts {
    public class SolidifyRightColorSpring : SolidifyRightColor {
        public float Blorp { get; set; }

        protected GameObject _springObj;
        protected Transform _solidSpriteTransform, _transitionSpriteTransform;
        protected float _blorpSpeed = 20f, _blorpDuration = Mathf.PI;


        protected override void Start() {
            guestAudioType = GuestAudioType.FrogBounce;
            base.Start();
            _springObj = transform.Find("Spring").gameObject;
            _solidSpriteTransform = _solidObj.transform.GetChild(0);
            _transitionSpriteTransform = _onObj.transform.Find("Transition");
        }


        protected override void Update() {
            base.Update();
            if (Solid) {
                if (Blorp < _blorpDuration) {
                    Blorp += _blorpSpeed * Time.deltaTime;

                    var frogScale = _solidSpriteTransform.localScale;
                    // Blorp runs from 0 to π at 20 per second, which takes about .16 s. Over that
                    // span the y scale goes from 1.0 down to .667 at π/2 and back to 1.0.
                    frogScale.y = Mathf.Cos(2f * Blorp) / 6f + .833f;
                    _solidSpriteTransform.localScale = frogScale;
                    _transitionSpriteTransform.localScale = frogScale;
                }
            }
        }


        protected override void Solidify(Vector3 hitPosition) {
            base.Solidify(hitPosition);
            _springObj.SetActive(true);
            // Overrides the base placement, so the mask sits half a unit below the landing point
            // instead of half a unit above it.
            _solidMaskTransform.position = hitPosition + Vector3.down;
        }
    }
}
