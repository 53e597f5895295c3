/*
 * Moves a parallax layer by the camera's movement since the last frame, scaled per axis by
 * HorizontalSpeed and VerticalSpeed and reversed when MoveInOppositeDirection is set. The camera
 * is looked up in the same scene when the layer is enabled.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts
{	
	[AddComponentMenu("Joggernauts/Joggernauts Parallax Element")]
	public class JoggernautsParallaxElement : ParallaxElement 
	{	
		protected JoggernautsCameraController _joggernautsCamera;

		protected virtual void Awake()
		{
            gameObject.tag = "Parallax";
		}

		protected override void OnEnable()
		{
			if (Application.isPlaying)
			{
				_joggernautsCamera = JoggernautsCameraController.GetInstanceInSameSceneAs(this.gameObject);
			}
			if (_joggernautsCamera != null)
			{
                _parallaxCamera = _joggernautsCamera.GetComponent<ParallaxCamera>();
				_cameraTransform = _joggernautsCamera.transform;
				_previousCameraPosition = _cameraTransform.position;
			}
		}

		protected override void LateUpdate()
		{
            if (_parallaxCamera == null) return;

			// When parallax is switched back on, the baseline is reset so that camera movement
			// made while it was paused does not cause a jump.
			if (_parallaxCamera.MoveParallax && !_previousMoveParallax)
			{
				_previousCameraPosition = _cameraTransform.position;
			}

			_previousMoveParallax = _parallaxCamera.MoveParallax;

			if (!_parallaxCamera.MoveParallax)
			{
				return;
			}
            
			Vector3 newMovement = (_cameraTransform.position - _previousCameraPosition);

			float side = MoveInOppositeDirection ? -1f : 1f;

			transform.position += Vector3.Scale(newMovement, new Vector3(HorizontalSpeed, VerticalSpeed)) * side;

			_previousCameraPosition = _cameraTransform.position;
		}

        /// <summary>
        /// Shifts the layer by its parallax share of a camera move from the current position to
        /// newPos; with HorizontalSpeed 0.5 and a jump of 10 units, the layer moves 5 units, or -5
        /// when moving in the opposite direction.
        /// </summary>
        public virtual void SetCameraPosPreserveParallax(Vector3 newPos)
        {
            Vector3 movement = (newPos - _cameraTransform.position);

            float side = MoveInOppositeDirection ? -1f : 1f;

            transform.position += Vector3.Scale(movement, new Vector3(HorizontalSpeed, VerticalSpeed)) * side;
        }

	}
}
