/*
 * Colours and releases a goo burst when a creature dies. GooGo sets the start colours of the
 * masked and collision particle systems from per-colour arrays indexed by ColorCoded's
 * PNumInternal, then activates the gooper object.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;


namespace DalviBex.Joggernauts {
    public class CreatureGoo : MonoBehaviour {

        public GameObject gooper;

        public ParticleSystem maskedGoop;

        public ParticleSystem collisionGoop;

        /// <summary>
        /// PNUM - 1
        /// </summary>
        public Color32[] collisionColors;

        public Color32[] maskedAColors;

        public Color32[] maskedBColors;

        protected JoggernautsCharacter _character;

        protected ColorCoded _colorCoded;

        public virtual void Start() {
            _character = GetComponent<JoggernautsCharacter>();
            _colorCoded = GetComponent<ColorCoded>();
        }

        public virtual void GooGo() {
            // The arrays are read at pn - 1, so PNumInternal must be at least 1. Values 5 and 6
            // need arrays with six entries.
            uint pn = _colorCoded.PNumInternal;
            var main = maskedGoop.main;
            main.startColor = new ParticleSystem.MinMaxGradient(maskedAColors[pn - 1], maskedBColors[pn - 1]);
            main = collisionGoop.main;
            main.startColor = new ParticleSystem.MinMaxGradient(collisionColors[pn - 1]);
            gooper.SetActive(true);
        }

    }

}
