// Stand-in for the Corgi Engine's cameras and parallax (not the real library): the multiplayer camera's frame steps, and parallax layers moving with the camera.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// Single-player camera; the stand-in ignores look up/down requests.
	public class CameraController : MonoBehaviour
	{
		public virtual void LookDown()
		{
		}

		public virtual void ResetLookUpDown()
		{
		}
	}

	/// Each FixedUpdate: the position the subclass works out (average, clamp, zoom) is damped into the transform.
	public class MultiplayerCameraController : MonoBehaviour
	{
		public List<Transform> Players = new List<Transform>();
		public float DampTime = 0.2f;
		public float OrthoMinSize = 6.5f;
		public float OrthoScreenEdgeBuffer = 2f;

		protected Camera _camera;
		protected Bounds _levelBounds;
		protected float _xMin, _xMax, _yMin, _yMax;
		protected Vector3 _averagePosition;
		protected Vector3 _newPosition;
		protected Vector3 _moveVelocity;
		protected float _zoomSpeed;
		protected float _initialZ;
		protected float _aspectRatio;
		protected float _tanFov;

		protected virtual void Start()
		{
			Initialization();
		}

		protected virtual void Initialization() { }

		protected virtual void DetectTargets() { }

		protected virtual void GetLevelBounds() { }

		protected virtual void FixedUpdate()
		{
			CleanPlayersList();
			if (Players.Count == 0)
			{
				return;
			}
			FindAveragePosition();
			ClampNewPosition();
			MoveCamera();
			ComputeZoom();
		}

		protected virtual void CleanPlayersList()
		{
			Players.RemoveAll(player => player == null);
		}

		protected virtual void FindAveragePosition() { }

		protected virtual void ClampNewPosition() { }

		protected virtual void MoveCamera()
		{
			transform.position = Vector3.SmoothDamp(transform.position, _newPosition, ref _moveVelocity, DampTime);
		}

		protected virtual void ComputeZoom() { }

		protected virtual float FindRequiredOrthographicSize() => 0f;
	}

	/// Put on the camera: parallax elements follow its moves while MoveParallax is on.
	public class ParallaxCamera : MonoBehaviour
	{
		public bool MoveParallax = true;
	}

	/// Moves by a fraction of the parallax camera's movement each frame.
	public class ParallaxElement : MonoBehaviour
	{
		public float HorizontalSpeed = 0.1f;
		public float VerticalSpeed = 0.1f;
		public bool MoveInOppositeDirection = true;

		protected ParallaxCamera _parallaxCamera;
		protected Transform _cameraTransform;
		protected Vector3 _previousCameraPosition;
		protected bool _previousMoveParallax;

		protected virtual void OnEnable() { }

		protected virtual void LateUpdate() { }
	}
}
