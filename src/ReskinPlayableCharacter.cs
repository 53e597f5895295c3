/*
 * Swaps a player character's animator for the color-coded controller picked by its player number.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class ReskinPlayableCharacter : MonoBehaviour
    {
        public RuntimeAnimatorController[] colorCodedAnimators;

        protected JoggernautsCharacter _character;

        public virtual void Awake()
        {
            _character = GetComponentInParent<JoggernautsCharacter>();
            if (!_character.IsPlayer)
            {
                Debug.LogError("Do not use ReskinPlayableCharacter for AI prefabs. Use ColorCoded instead.");
                return;
            }
        }

        public virtual void Reskin()
        {
            if (colorCodedAnimators.Length > 0)
            {
                // The array is indexed by pnum minus 1, so player 1 uses entry 0. The array needs
                // at least pnum entries.
                _character.SetAnimator(colorCodedAnimators[_character.pnum - 1]);
            }
        }
    }
}
