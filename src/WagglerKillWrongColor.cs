/*
 * Kill-wrong-color behavior for waggler pieces. It changes base settings before base.Start runs
 * and drives a Head animator bool from isHead. When makesNoise is set, it turns a feet-noise
 * object on at start and off after dying.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DalviBex.Joggernauts {
    public class WagglerKillWrongColor : KillWrongColor {
        public bool isHead, makesNoise;
        public GameObject feetNoise;
        
        protected override void Start() {
            _deathMaskSpeed = -10.5f;
            _maskOrderByY = false;
            this.guestAudioType = GuestAudioType.DyingWaggler;
            base.Start();
            if (makesNoise) {
                feetNoise.SetActive(true);
            }
        }

        /// <summary>
        /// The base method is not called, so Head is the only parameter registered here.
        /// </summary>
        protected override void InitializeAnimatorParameters() {
            RegisterAnimatorParameter("Head", AnimatorControllerParameterType.Bool);
        }

        public override void UpdateAnimator() {
            MMAnimator.UpdateAnimatorBool(_animator, "Head", isHead, _character._animatorParameters);
        }

        protected override void Die() {
            base.Die();
            if (makesNoise) {
                feetNoise.SetActive(false);
            }
        }
    }
}
