/*
 * Frames the active players of the level manager in the same scene with an orthographic camera: it
 * follows their mean position and zooms to fit them all. DetectTargets fills two parallel lists,
 * Players and PlayerControllers, which share indices. FindAveragePosition builds the target and
 * ClampNewPosition and MoveCamera apply the center offset, shake and the level-bound limits.
 * ComputeZoom smooth-damps the size and then recomputes those limits. The base update is moved
 * from the physics step into LateUpdate, and the static lookups cache tagged cameras once per
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	[AddComponentMenu("Joggernauts/Camera Controller")]
	public class JoggernautsCameraController : MultiplayerCameraController
	{
		/// <summary>
		/// When false, MoveCamera and FindAveragePosition return at once and
		/// FindRequiredOrthographicSize returns OrthoMinSize.
		/// </summary>
		public bool Track = true;
		/// <summary>
		/// When true, the camera keeps its current y and the zoom target is fixed at OrthoMinSize.
		/// </summary>
		public bool manuallyAdjustYandZoom;
		public bool parallaxInEditor;

		/// <summary>
		/// ComputeZoom uses this when the required size is at least the current size, and
		/// zoomInDampTime when it is smaller.
		/// </summary>
		[Range(0, 2)]
		public float zoomOutDampTime = 0.2f;
		[Range(0, 2)]
		public float zoomInDampTime = 0.8f;

		public bool easeCameraAtStart = true;

		/// <summary>
		/// Set in Start to the level bounds' y extent, which is half their height, so at full zoom
		/// the view spans the whole level height.
		/// </summary>
		protected float _orthoMaxSize;
		/// <summary>
		/// Added to the target whenever at least one player was averaged; the default shifts the
		/// view 9 units along x.
		/// </summary>
		protected Vector3 _centerOffset = new Vector3(9, 0, 0);

		/// <summary>
		/// Each MoveCamera call multiplies intensity by decay while duration stays above zero.
		/// </summary>
		protected float _shakeIntensity;
		protected float _shakeDecay;
		protected float _shakeDuration;

		/// <summary>
		/// True only when FindAveragePosition found an active player; this gates every use of
		/// _centerOffset.
		/// </summary>
		protected bool _didMoveThisFrame;

		protected float _targetDampTime = -1;

		protected JoggernautsLevelManager _levelManager;
		protected static GameObject[] _tempInstances;
		protected static int _lastInstancesFrame;

		public List<JoggernautsController> PlayerControllers { get; set; }

		public float Height { get { return _camera.orthographicSize * 2; } }
		public float Width { get { return Height * _camera.aspect; } }

		protected virtual void Awake()
		{
			_camera = GetComponentInChildren<Camera>();


			// Adds a little intro easing to the camera if enabled
			if (easeCameraAtStart)
			{
				// The intro starts DampTime at 1, and FindAveragePosition multiplies it by 0.97
				// per call until it drops below the stored value. For a target of 0.2 that takes
				// 53 calls.
				_targetDampTime = DampTime;
				DampTime = 1f;
			}
		}

		protected override void Start()
		{
			// Initialization reads _levelManager, so it must be assigned before base.Start.
			_levelManager = JoggernautsLevelManager.GetInstanceInSameSceneAs(gameObject);

			if (AttractModeManager.HasInstance)
			{
				OrthoMinSize = 5.75f;
				_centerOffset.x = 5f;
			}

			base.Start();

			// Read after base.Start, because _levelBounds is assigned in Initialization.
			_orthoMaxSize = _levelBounds.extents.y;
		}

		protected override void Initialization ()
		{
			_initialZ = transform.position.z;
			_aspectRatio = (float)Screen.width / Screen.height;
			_tanFov = Mathf.Tan(Mathf.Deg2Rad * _camera.fieldOfView / 2f);
			DetectTargets();
			// GetLevelBounds works from _levelBounds, so the bounds must be fetched first.
			_levelBounds = _levelManager.LevelBounds;
			GetLevelBounds();
		}

		protected override void GetLevelBounds()
		{
			// With zero-size bounds the limits are left as they were.
			if (_levelBounds.size == Vector3.zero)
			{
				return;
			}

			float cameraHeight = _camera.orthographicSize;
			float cameraWidth = cameraHeight * _camera.aspect;

			// The limits are inset by the half extents so the view edges stay inside the level.
			// For bounds x 0..100, size 5 and aspect 2, the limits are 10 and 90.
			_xMin = _levelBounds.min.x + cameraWidth;
			_xMax = _levelBounds.max.x - cameraWidth;

			_yMin = _levelBounds.min.y + cameraHeight;
			_yMax = _levelBounds.max.y - cameraHeight;
		}

		/// <summary>
		/// The limits are only recomputed at the next GetLevelBounds, which ComputeZoom calls.
		/// </summary>
		public virtual void RefreshLevelBounds()
		{
			_levelBounds = _levelManager.LevelBounds;
		}

		protected override void DetectTargets()
		{
			// Both lists are rebuilt in the same order, so index i names the same player in each;
			// FindAveragePosition relies on this.
			Players = new List<Transform>();
			PlayerControllers = new List<JoggernautsController>();

			// add auto-find for controllers
			int count = _levelManager.Players.Count;
			for (int i = 0; i < count; ++i)
			{
				Players.Add(_levelManager.Players[i].transform);
				PlayerControllers.Add(_levelManager.Players[i].gameObject.GetComponent<JoggernautsController>());
			}
		}

		public virtual void ReDetectTargets()
		{
			DetectTargets();
		}

		protected override void CleanPlayersList()
		{
			base.CleanPlayersList();

			// This walks backwards so that RemoveAt does not shift entries that are still to be
			// checked.
			for (int i = PlayerControllers.Count - 1; i > -1; i--)
			{
				if (PlayerControllers[i] == null)
				{
					PlayerControllers.RemoveAt(i);
				}
			}
		}

		public virtual void ChangeCenterOffset(Vector3 offset)
		{
			_centerOffset = offset;
		}

		//function to set a new position for the camera, and move parallax layers properly as well (only for parallax layers on the same scene)
		public virtual void SetCameraPosPreserveParallax(Vector3 newPosition, bool applyCenterOffset = false)
		{
			//offset the position, usually done in MoveCamera but since were setting a certain position we need to do it here as well
			newPosition += _centerOffset;

			// Each parallax element is given the new position while the camera still stands at its
			// old one. Each tagged object in this scene needs a JoggernautsParallaxElement.
			GameObject[] parallaxObjects = GameObject.FindGameObjectsWithTag("Parallax");
			for (int i = parallaxObjects.Length; i-- > 0;)
			{
				if (parallaxObjects[i].scene == gameObject.scene)
				{
					parallaxObjects[i].GetComponent<JoggernautsParallaxElement>().SetCameraPosPreserveParallax(newPosition);
				}
			}
			transform.position = newPosition;
		}


		protected override void MoveCamera()
		{
			if (Track == false)
			{
				return;
			}

			// With no active player, _newPosition is the current position, so adding the offset
			// would push the camera further on every frame.
			if (_didMoveThisFrame)
			{
				_newPosition += _centerOffset;
			}

			base.MoveCamera();

			Vector3 temp = transform.position;

			// The shake decays geometrically: intensity 1 with decay 0.9 gives 0.9, then 0.81. z
			// is zeroed so the depth never changes.
			Vector3 shakeLocation = Vector3.zero;
			if (_shakeDuration > 0.0f)
			{
				_shakeIntensity *= _shakeDecay;
				shakeLocation = (Random.insideUnitSphere * _shakeIntensity);
				shakeLocation.z = 0f;
				_shakeDuration -= Time.deltaTime;
			}


			temp += shakeLocation;

			// The shaken position is clamped again, so shaking cannot carry the view past the
			// level edges.
			temp.x = Mathf.Clamp(temp.x, _xMin, _xMax);
			temp.y = Mathf.Clamp(temp.y, _yMin, _yMax);
			transform.position = temp;
		}

		protected override void FindAveragePosition()
		{
			if (Track == false)
			{
				return;
			}

			int numTargets = 0;
			_averagePosition = Vector3.zero;
			for (int i = 0; i < Players.Count; i++)
			{
				if(Players[i].gameObject.activeInHierarchy)
				{
					_averagePosition += Players[i].position;
					numTargets++;

					// Adjust for millet bounce height.
					if (PlayerControllers[i].Speed.y != 0.0f)
					{
						// An airborne player above the ground counts at LastGroundY, so jumps do
						// not move the camera. A player at y 7 with last ground 4 adds 7 plus (4 −
						// 7), which is 4.
						if (Players[i].position.y > PlayerControllers[i].LastGroundY)
						{
							_averagePosition.y += PlayerControllers[i].LastGroundY - Players[i].position.y;
						}
					}
				}
			}

			// Keep easing the camera movement until the target damp time is reached
			if (easeCameraAtStart)
			{
				DampTime *= 0.97f;
				if (DampTime < _targetDampTime)
				{
					DampTime = _targetDampTime;
					easeCameraAtStart = false;
				}
			}


			if (numTargets > 0)
			{
				_averagePosition /= numTargets;
				_didMoveThisFrame = true;
			}
			else
			{
				// With no active player the camera holds its place.
				_averagePosition = transform.position;
				_didMoveThisFrame = false;
			}

			_averagePosition.z = _initialZ;

			if (manuallyAdjustYandZoom)
			{
				_averagePosition.y = transform.position.y;
			}

			_newPosition = _averagePosition;
		}

		protected override void ClampNewPosition()
		{
			if (_levelBounds.size != Vector3.zero)
			{
				// The floor is lowered by the offset that is added when a player was averaged.
				// With _xMin 10 and an offset of 9, the floor is 1.
				_newPosition.x = Mathf.Clamp(_newPosition.x, _xMin - (_didMoveThisFrame ? _centerOffset.x : 0),  _xMax);
				_newPosition.y = Mathf.Clamp(_newPosition.y, _yMin - (_didMoveThisFrame ? _centerOffset.y : 0), _yMax);
			}
		}

		protected override void ComputeZoom()
		{
			float requiredSize = FindRequiredOrthographicSize();

			float zoomDampTime = zoomOutDampTime;
			if (requiredSize < _camera.orthographicSize)
			{
				zoomDampTime = zoomInDampTime;
			}

			// _zoomSpeed carries the SmoothDamp velocity from one call to the next.
			_camera.orthographicSize = Mathf.SmoothDamp(_camera.orthographicSize, requiredSize, ref _zoomSpeed, zoomDampTime);

			// The limits depend on the orthographic size, so they are refreshed after each zoom
			// step.
			GetLevelBounds();
		}

		protected override float FindRequiredOrthographicSize()
		{
			if (Track == false || manuallyAdjustYandZoom)
			{
				return OrthoMinSize;
			}

			// Distances are measured from the intended new position in camera-local space, not
			// from the current position.
			Vector3 desiredPosLocal = transform.InverseTransformPoint(_newPosition);
			float result = 0f;
			for (int i = 0; i < Players.Count; i++)
			{
				if(Players[i].gameObject.activeInHierarchy)
				{
					// Find the position of the target in camera's local space
					Vector3 targetPos = Players[i].position;
					Vector3 targetPosLocal = transform.InverseTransformPoint(targetPos);

					// Find the target position relative to the camera's local position
					Vector3 desiredPosToTarget = targetPosLocal - desiredPosLocal;

					// Find the horizontal and vertical position as seen from the camera. Must divide horizontal by aspect ratio
					result = Mathf.Max(result, Mathf.Abs(desiredPosToTarget.y));
					// Dividing by aspect turns horizontal reach into the half-height that would
					// show it: 16 units at aspect 16/9 needs size 9.
					result = Mathf.Max(result, Mathf.Abs(desiredPosToTarget.x) / _camera.aspect);
				}
			}

			// If all targets are inactive, then just leave camera as is
			if (result == 0)
			{
				result = _camera.orthographicSize;
			}
			else
			{
				result += OrthoScreenEdgeBuffer;
			}

			// Clamp and return
			result = Mathf.Clamp(result, OrthoMinSize, _orthoMaxSize);
			return result;
		}

		/// <summary>
		/// The empty override stops the base update from running in the physics step.
		/// </summary>
		protected override void FixedUpdate()
		{
			//DO NOT DELETE!
			// This Disable's parent's update function..
		}

		protected void LateUpdate()
		{
			// Runs the base update once per frame, after every Update, so the camera follows
			// positions already moved this frame.
			base.FixedUpdate();
		}

		public virtual void Shake(float intensity, float duration, float decay)
		{
			// Only the camera shake is scaled by the save's multiplier; each player's rumble gets
			// the raw intensity. Every level-manager player is cast to
			// JoggernautsPlayableCharacter.
			_shakeIntensity = intensity * MenuPersistentData.Instance.CurrentSaveCameraShakeMultiplier();
			_shakeDuration = duration;
			_shakeDecay = decay;
			int playersCount = _levelManager.Players.Count;
			for (int i = 0; i < playersCount; i++)
			{
				JoggernautsPlayableCharacter playable = _levelManager.Players[i] as JoggernautsPlayableCharacter;
				playable.PlayerRumble.Shake(intensity, duration);
			}
		}

		/// <summary>
		/// Returns the component from the first MainCamera-tagged object in obj's scene, or null if
		/// there is none.
		/// </summary>
		public static JoggernautsCameraController GetInstanceInSameSceneAs(GameObject obj)
		{
			GameObject[] cameras = GetAllInstances();
			int camCount = cameras.Length;
			for (int i = 0; i < camCount; i++)
			{
				if(cameras[i].gameObject.scene == obj.scene)
				{
					return cameras[i].GetComponent<JoggernautsCameraController>();
				}
			}

			return null;
		}

		public static GameObject[] GetAllInstances()
		{
			// The search runs at most once per frame; all callers in that frame share the same
			// static array.
			if (_tempInstances == null || Time.frameCount != _lastInstancesFrame)
			{
				// cache world objects in static array
				_lastInstancesFrame = Time.frameCount;
				_tempInstances = GameObject.FindGameObjectsWithTag("MainCamera");
			}
			return _tempInstances;
		}
	}
}
