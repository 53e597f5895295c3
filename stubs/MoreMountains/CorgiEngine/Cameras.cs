// Stand-in for the Corgi Engine's cameras and parallax (not the real library): a camera following the players' average position, and parallax layers moving with it.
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

	/// Follows the average position of the players, clamped to the level bounds.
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

		protected virtual void Initialization()
		{
			_camera = GetComponentInChildren<Camera>();
			_initialZ = transform.position.z;
			DetectTargets();
			_levelBounds = LevelManager.Instance.LevelBounds;
			GetLevelBounds();
		}

		protected virtual void DetectTargets()
		{
			Players = new List<Transform>();
			foreach (Character player in LevelManager.Instance.Players)
			{
				Players.Add(player.transform);
			}
		}

		/// The range of camera centres that keeps the view inside the level bounds.
		protected virtual void GetLevelBounds()
		{
			if (_levelBounds.size == Vector3.zero)
			{
				return;
			}
			float height = _camera.orthographicSize;
			float width = height * _camera.aspect;
			_xMin = _levelBounds.min.x + width;
			_xMax = _levelBounds.max.x - width;
			_yMin = _levelBounds.min.y + height;
			_yMax = _levelBounds.max.y - height;
		}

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

		protected virtual void FindAveragePosition()
		{
			int count = 0;
			_averagePosition = Vector3.zero;
			foreach (Transform player in Players)
			{
				if (player.gameObject.activeInHierarchy)
				{
					_averagePosition += player.position;
					count++;
				}
			}
			_averagePosition = count > 0 ? _averagePosition / count : transform.position;
			_averagePosition.z = _initialZ;
			_newPosition = _averagePosition;
		}

		protected virtual void ClampNewPosition()
		{
			if (_levelBounds.size != Vector3.zero)
			{
				_newPosition.x = Mathf.Clamp(_newPosition.x, _xMin, _xMax);
				_newPosition.y = Mathf.Clamp(_newPosition.y, _yMin, _yMax);
			}
		}

		protected virtual void MoveCamera()
		{
			transform.position = Vector3.SmoothDamp(transform.position, _newPosition, ref _moveVelocity, DampTime);
		}

		protected virtual void ComputeZoom()
		{
			_camera.orthographicSize = Mathf.SmoothDamp(_camera.orthographicSize, FindRequiredOrthographicSize(), ref _zoomSpeed, DampTime);
		}

		protected virtual float FindRequiredOrthographicSize()
		{
			return OrthoMinSize;
		}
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

		protected virtual void OnEnable()
		{
			_parallaxCamera = FindObjectOfType<ParallaxCamera>();
			if (_parallaxCamera != null)
			{
				_cameraTransform = _parallaxCamera.transform;
				_previousCameraPosition = _cameraTransform.position;
			}
		}

		protected virtual void LateUpdate()
		{
			if (_parallaxCamera == null)
			{
				return;
			}
			if (_parallaxCamera.MoveParallax && !_previousMoveParallax)
			{
				_previousCameraPosition = _cameraTransform.position;
			}
			_previousMoveParallax = _parallaxCamera.MoveParallax;
			if (!_parallaxCamera.MoveParallax)
			{
				return;
			}
			Vector3 movement = _cameraTransform.position - _previousCameraPosition;
			float side = MoveInOppositeDirection ? -1f : 1f;
			transform.position += Vector3.Scale(movement, new Vector3(HorizontalSpeed, VerticalSpeed)) * side;
			_previousCameraPosition = _cameraTransform.position;
		}
	}
}
