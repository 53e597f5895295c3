/*
 * Applies a fixed camera center offset once, on the first trigger entry by any collider, whether
 * or not it is a player.
 */
using UnityEngine;

namespace DalviBex.Joggernauts {
    [RequireComponent(typeof(BoxCollider2D))]
    public class ChangeCameraCenterOffset : MonoBehaviour {
        public JoggernautsCameraController cameraController;

        public Vector3 offset;

        protected bool _triggered;

        void OnTriggerEnter2D(Collider2D collider) {
            if (_triggered) {
                return;
            }
            _triggered = true;

            cameraController.ChangeCenterOffset(offset);
        }
    }
}
