/*
 * A one-shot trigger that the first player to enter uses to raise the camera's minimum
 * orthographic size and scale its zoom damping.
 */
using UnityEngine;

namespace DalviBex.Joggernauts {
    public class ChangeCameraZoom : MonoBehaviour {
        public float addToSize;

        public float multiplyOutDamp = 1f;

        public float multiplyInDamp = 1f;

        protected bool _triggered;

        public virtual void OnTriggerEnter2D(Collider2D collider) {
            if (_triggered) {
                return;
            }
            JoggernautsPlayableCharacter pc = collider.GetComponent<JoggernautsPlayableCharacter>();
            if (!pc) {
                return;
            }
            _triggered = true;

            ChangeZoom(pc.LevelManager.JogCameraController);
        }

        protected virtual void ChangeZoom(JoggernautsCameraController cameraController) {
            JoggernautsLevelManager lm = JoggernautsLevelManager.GetInstanceInSameSceneAs(gameObject);
            // The size is capped at a quarter unit below the level's half-height. With extents.y
            // 10, min size 6 and addToSize 3, 10 > 9, so the size becomes 9. With addToSize 5, 10
            // > 11 is false, so it becomes 9.75.
            if (lm.LevelBounds.extents.y > cameraController.OrthoMinSize + addToSize) {
                cameraController.OrthoMinSize += addToSize;
            } else {
                cameraController.OrthoMinSize = lm.LevelBounds.extents.y - 0.25f;
            }

            // These multiply the current damping times, so several zones entered in turn compound
            // their factors.
            cameraController.zoomOutDampTime *= multiplyOutDamp;
            cameraController.zoomInDampTime *= multiplyInDamp;
        }
    }

}
