/*
 * When a player who qualifies for the bonus enters this trigger, it shows the bonus sign, turns on
 * the bonus setup collider and turns off the level-completed collider. It then slides the level
 * bounds right so the camera can follow play into the bonus area. Only the first player component
 * that enters is handled, and the unlock happens at most once.
 */
using UnityEngine;

namespace DalviBex.Joggernauts {
    public class BonusAreaUnlock : MonoBehaviour {

        public GameObject levelCompletedColliderObj;

        public GameObject bonusSetupColliderObj;

        public BoxCollider2D bonusCompletedCollider;

        public GameObject bonusSign;

        protected JoggernautsPlayableCharacter _collidingPlayer;

        public virtual void Start() {
            bonusSign.SetActive(false);
            bonusSetupColliderObj.SetActive(false);
        }

        public virtual void OnTriggerEnter2D(Collider2D collider) {
            // A collider without a player component leaves this null, so later entries are still
            // checked; once a player is stored, every later entry is ignored.
            if (_collidingPlayer == null) {
                _collidingPlayer = collider.GetComponent<JoggernautsPlayableCharacter>();
                if (_collidingPlayer != null && _collidingPlayer.LevelManager.QualifiesForBonus()) {
                    ExtendBounds(_collidingPlayer.LevelManager.JogCameraController);
                }
            }
        }

        protected virtual void ExtendBounds(JoggernautsCameraController cameraController) {
            bonusSign.SetActive(true);
            bonusSetupColliderObj.SetActive(true);
            levelCompletedColliderObj.SetActive(false);

            Bounds levelBounds = _collidingPlayer.LevelManager.LevelBounds;
            // The shift puts the bounds' right edge 8 units short of the bonus collider's left
            // edge. For example, bonus min x 100 and level max x 80 give a shift of 12. Only the
            // center moves, so both edges move right by 12 and the size stays the same.
            float shiftRight = bonusCompletedCollider.bounds.min.x - levelBounds.max.x - 8f;
            Vector3 c = levelBounds.center;
            c.x += shiftRight;
            levelBounds.center = c;
            _collidingPlayer.LevelManager.LevelBounds = levelBounds;
            // The camera reads the new bounds only after this refresh, so it must come after the
            // assignment above.
            cameraController.RefreshLevelBounds();
        }
    }
}
