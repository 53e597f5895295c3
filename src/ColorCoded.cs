/*
 * Gives a non-player object the colour of one player slot, or destroys the object when that slot
 * isn't in the level. Awake resolves the inspector pnum, or the parent character's pnum, against
 * the players present, then maps the wheel-of-life forms to 5 and 6. The result is stored in
 * PNumInternal and activates the matching child. Start then applies the animator or sprite at that
 * same index. CreatureGoo reads PNumInternal later.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts {
    [AddComponentMenu("Joggernauts/Color Coded Object")]
    public class ColorCoded : MonoBehaviour {

        /// <summary>
        /// You can assign one animator per color
        /// </summary>
        public RuntimeAnimatorController[] colorCodedAnimators;
        /// <summary>
        /// You can assign one sprite per color
        /// </summary>
        public Sprite[] colorCodedSprites;

        /// <summary>
        /// Only the child whose index equals PNumInternal is made active. Index 0 corresponds to
        /// pnum 0.
        /// </summary>
        public GameObject[] colorCodedChildren;

        /// <summary>
        /// based on MultiBoy's pnum system. 1 for Not Yellow, 2 for Not Teal, 3 for Not Purple, 4 for Not Pink
        /// </summary>
        [Space(30)]
        [Information("If this object also has a JoggernautsCharacter component, that component's pnums are used and these values here are IGNORED!", InformationAttribute.InformationType.Warning, false)]
        public uint pnum;

        /// <summary>
        /// Used in place of pnum when pnum exceeds the number of player characters in the level and
        /// this value is above 0.
        /// </summary>
        public uint pnumAlt;

        /// <summary>
        /// The final index into the colour arrays. It can be 5 or 6 for the wheel-of-life forms, so
        /// arrays used with it need entries up to that index.
        /// </summary>
        public uint PNumInternal {
            get;
            protected set;
        }


        protected JoggernautsCharacter _character;

        protected JoggernautsLevelManager _levelManager;

        /// <summary>
        /// On Awake(), applies the color or destoys
        /// </summary>
        public virtual void Awake() {
            _character = GetComponentInParent<JoggernautsCharacter>();   // choice of GetComponentInParent instead of GetComponent is, at this point, by vibes alone.
            if (_character != null) {
                if (_character.IsPlayer) {
                    Debug.LogError("Do not use ColorCoded for player prefabs. Use ReskinPlayableCharacter instead.");
                    return;
                }
                // A parent character's pnums replace the inspector values and are written back to
                // the character at the end of Awake.
                pnum = _character.pnum;
                pnumAlt = _character.pnumAlt;
            }

            _levelManager = JoggernautsLevelManager.GetInstanceInSameSceneAs(gameObject);
            if (_levelManager == null) {
                if (JoggernautsGameManager.JogInstance.InALevel) {
                    Debug.LogError("ColorCoded has no _levelManager while in a level");
                }
            } else if (pnum != 0) {
                
                // use pnumAlt if main pnum exceeds number of players. For secret.
                if (pnum > _levelManager.NumLevelPlayerChars && pnumAlt > 0) {
                    // The alternate value still goes through the slot remapping below.
                    pnum = pnumAlt;
                }

                // pnX[j] holds the j-th present pnum and index 0 stays 0. If pnums 1, 3 and 4 are
                // present, pnX is [0,1,3,4,0], so pnum 2 becomes 3 and pnum 4 finds 0, which
                // destroys the object. A pnum above 4 falls outside this array.
                uint[] pnX = new uint[5];
                uint i = 1;
                uint j = 1;

                for ( ; i <= 4; ++i) {
                    if (_levelManager.LevelPnumIsPresent[i]) {
                        pnX[j++] = i;
                    }
                }

                // This branch runs only when the level manager exists and pnum is non-zero.
                // Without a level manager, the inspector pnum is used as it stands.
                if (pnX[pnum] > 0) {
                    pnum = pnX[pnum];   // accounts for using "pnum = 4" in a level with fewer than 4 characters in a shuffled order.
                } else {
                    Destroy(gameObject);    // Destroy if this object doesn't exist in this level
                    return;
                }
            }

            PNumInternal = pnum;

            // internal PNum may now be bigger than num of chars, if char is WOL form, which are stored as 5 and 6
            if (pnum != 0 && _levelManager != null) {
                // These checks run on the remapped pnum, so they compare against the actual player
                // slot numbers.
                if (PNumInternal == _levelManager.Team.WoLBoyPnum) {
                    PNumInternal = 5;
                } else if (PNumInternal == _levelManager.Team.WoLGirlPnum) {
                    PNumInternal = 6;
                }
            }

            if (colorCodedChildren.Length > 0) {
                for (int childIndex = 0; childIndex < colorCodedChildren.Length; ++childIndex) {
                    if (colorCodedChildren[childIndex] != null)
                        colorCodedChildren[childIndex].SetActive(childIndex == PNumInternal);
                }
            }

            // SetAnimator/SetSprite will apply the color when Start() runs
            // However! If this is run because of spawn, the Start() may already have run. But then, the CreateCharInLevel function sets the animator and sprite again after it adds a new character.
            if (_character != null)
                _character.pnum = pnum;
        }
        

        /// <summary>
        /// Animators take precedence over sprites. If neither array has entries, nothing changes. A
        /// character routes the change through SetAnimator or SetSprite; otherwise the first
        /// animator or sprite renderer found in the children is set directly.
        /// </summary>
        public virtual void Start() {
            if (_character == null) {
                if (colorCodedAnimators.Length > 0) {
                    GetComponentInChildren<Animator>().runtimeAnimatorController = colorCodedAnimators[PNumInternal];
                } else if (colorCodedSprites.Length > 0) {
                    GetComponentInChildren<SpriteRenderer>().sprite = colorCodedSprites[PNumInternal];
                }
            } else {
                if (colorCodedAnimators.Length > 0) {
                    _character.SetAnimator(colorCodedAnimators[PNumInternal]);
                } else if (colorCodedSprites.Length > 0) {
                    _character.SetSprite(colorCodedSprites[PNumInternal]);
                }
            }

        }

    }

}
