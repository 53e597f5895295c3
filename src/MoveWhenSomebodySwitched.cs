/*
 * Moves this object at a constant velocity every frame once the level manager reports that some
 * player has switched.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts {
    // for effect purposes, not game logic purposes
    public class MoveWhenSomebodySwitched : MonoBehaviour {
        public Vector3 velocity;

        protected JoggernautsLevelManager _lm;

        void Awake() {
            _lm = JoggernautsLevelManager.GetInstanceInSameSceneAs(gameObject);
        }

        void LateUpdate() {
            // The level manager is found in Awake and must exist in the same scene, or this read
            // fails.
            if (_lm.SomebodyDidSwitch) {
                transform.position += velocity * Time.deltaTime;
            }
        }


    }

}
