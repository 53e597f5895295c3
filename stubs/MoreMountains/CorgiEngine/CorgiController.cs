// Stand-in for the Corgi Engine's CorgiController (not the real library): keeps forces, speed and collision state and moves its transform by its speed; no collision detection.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	[Serializable]
	public class CorgiControllerParameters
	{
		public float Gravity = -30f;
		public float SpeedFactor = 1f;
		public float MaximumSlopeAngle = 30f;
		public bool DrawRaycastsGizmos = true;
	}

	/// Collision state: the stand-in detects no collisions, so these stay as they are set.
	public class CorgiControllerState
	{
		public bool IsCollidingRight { get; set; }
		public bool IsCollidingLeft { get; set; }
		public bool IsCollidingBelow { get; set; }
		public bool IsGrounded => IsCollidingBelow;
		public bool IsFalling { get; set; }
		public bool WasGroundedLastFrame { get; set; }
		public bool JustGotGrounded { get; set; }
		public bool OnAMovingPlatform { get; set; }
		public float BelowSlopeAngle { get; set; }
		public float LateralSlopeAngle { get; set; }
		public bool SlopeAngleOK { get; set; } = true;
	}

	public class CorgiController : MonoBehaviour
	{
		public CorgiControllerState State { get; protected set; } = new CorgiControllerState();
		public CorgiControllerParameters DefaultParameters = new CorgiControllerParameters();
		/// <summary>
		/// This stub always returns DefaultParameters, whereas the engine's controller returns the
		/// override parameters set through SetOverrideParameters when there are any.
		/// </summary>
		public CorgiControllerParameters Parameters => DefaultParameters;

		public LayerMask PlatformMask = 0;
		public LayerMask OneWayPlatformMask = 0;
		public LayerMask MovingOneWayPlatformMask = 0;
		public int NumberOfHorizontalRays = 8;
		public int NumberOfVerticalRays = 8;
		public float RayOffset = 0.05f;
		public bool StickWhenWalkingDownSlopes = false;
		public float StickyRaycastLength = 0f;

		public GameObject StandingOn { get; protected set; }
		public Collider2D StandingOnCollider { get; protected set; }
		public GameObject CurrentWallCollider { get; protected set; }

		public Vector2 Speed => _speed;
		public Vector2 ColliderSize => _boxCollider.bounds.size;
		public Vector3 ColliderCenterPosition => _boxCollider.bounds.center;
		public Vector3 ColliderBottomPosition => new Vector3(_boxCollider.bounds.center.x, _boxCollider.bounds.min.y, 0);
		public Vector3 ColliderLeftPosition => new Vector3(_boxCollider.bounds.min.x, _boxCollider.bounds.center.y, 0);
		public virtual Vector3 ColliderTopPosition => new Vector3(_boxCollider.bounds.center.x, _boxCollider.bounds.max.y, 0);
		public virtual Vector3 ColliderRightPosition => new Vector3(_boxCollider.bounds.max.x, _boxCollider.bounds.center.y, 0);

		protected BoxCollider2D _boxCollider;
		protected Vector2 _originalColliderSize;
		protected Vector3 _boundsTopCenterPosition;
		protected Vector3 _boundsRightCenterPosition;
		protected Vector2 _speed;
		protected Vector2 _externalForce;
		protected Vector2 _newPosition;
		protected bool _gravityActive = true;
		protected float _currentGravity;
		protected float _fallSlowFactor;
		protected float _friction;
		protected List<RaycastHit2D> _contactList = new List<RaycastHit2D>();
		protected Rect _rayBoundsRectangle;
		protected Collider2D _ignoredCollider;
		protected const float _smallValue = 0.0001f;
		protected Vector2 _stickRayCastOrigin;
		protected RaycastHit2D _stickRaycast;
		protected Vector2 _verticalRayCastFromLeft;
		protected Vector2 _verticalRayCastToRight;
		protected Vector2 _horizontalRayCastFromBottom;
		protected Vector2 _horizontalRayCastToTop;
		protected RaycastHit2D[] _belowHitsStorage = new RaycastHit2D[0];
		protected RaycastHit2D[] _sideHitsStorage = new RaycastHit2D[0];
		protected Vector3 _crossBelowSlopeAngle;
		protected SurfaceModifier _frictionTest;
		protected PathMovement _movingPlatform;
		protected PathMovement _movingPlatformTest;

		/// Gets (or adds, as Unity's RequireComponent would) the BoxCollider2D.
		protected virtual void Awake()
		{
			State = new CorgiControllerState();
			_contactList = new List<RaycastHit2D>();
			_boxCollider = GetComponent<BoxCollider2D>();
			if (_boxCollider == null)
			{
				_boxCollider = gameObject.AddComponent<BoxCollider2D>();
			}
			_originalColliderSize = _boxCollider.size;
			_belowHitsStorage = new RaycastHit2D[NumberOfVerticalRays];
			_sideHitsStorage = new RaycastHit2D[NumberOfHorizontalRays];
			SetRaysParameters();
		}

		protected virtual void Update()
		{
			EveryFrame();
		}

		/// One step: gravity, the rays (which hit nothing), the move by speed × deltaTime, the new speed and states.
		protected virtual void EveryFrame()
		{
			_contactList.Clear();
			_currentGravity = Parameters.Gravity;
			if (_gravityActive)
			{
				_speed.y += _currentGravity * Time.deltaTime;
			}
			if (_fallSlowFactor != 0)
			{
				_speed.y *= _fallSlowFactor;
			}
			_newPosition = _speed * Time.deltaTime;
			State.WasGroundedLastFrame = State.IsCollidingBelow;
			State.JustGotGrounded = false;
			SetRaysParameters();
			CastRaysToTheSides();
			CastRaysBelow();
			CastRaysAbove();
			// no collision detection: a side set as colliding is not moved into
			if ((State.IsCollidingRight && _newPosition.x > 0) || (State.IsCollidingLeft && _newPosition.x < 0))
			{
				_newPosition.x = 0;
			}
			if (State.IsCollidingBelow && _newPosition.y < 0)
			{
				_newPosition.y = 0;
			}
			transform.position += (Vector3)_newPosition;
			SetRaysParameters();
			ComputeNewSpeed();
			State.JustGotGrounded = !State.WasGroundedLastFrame && State.IsCollidingBelow;
			_externalForce = Vector2.zero;
		}

		protected virtual void CastRaysToTheSides()
		{
		}

		protected virtual void CastRaysBelow() { }

		protected virtual void CastRaysAbove()
		{
		}

		/// <summary>
		/// Empty in this stub, so nothing keeps the character on a downward slope; the engine's
		/// controller snaps it to the slope below when StickWhenWalkingDownSlopes is on.
		/// </summary>
		protected virtual void StickToSlope()
		{
		}

		/// <summary>
		/// This stub only turns the frame's move back into a speed, for example -0.012 over a
		/// deltaTime of 0.02 gives -0.6, and a move zeroed by a colliding side gives 0; the
		/// engine's version also clamps speed to the parameters' maximum velocity.
		/// </summary>
		protected virtual void ComputeNewSpeed()
		{
			if (Time.deltaTime > 0)
			{
				_speed = _newPosition / Time.deltaTime;
			}
		}

		public virtual void SetRaysParameters()
		{
			Bounds bounds = _boxCollider.bounds;
			_rayBoundsRectangle = new Rect(bounds.min.x, bounds.min.y, bounds.size.x, bounds.size.y);
		}

		public virtual void DetachFromMovingPlatform()
		{
			State.OnAMovingPlatform = false;
			_movingPlatform = null;
		}

		public virtual void GravityActive(bool state)
		{
			_gravityActive = state;
		}

		/// A factor applied to the vertical speed each frame; 0 turns it off.
		public virtual void SlowFall(float factor)
		{
			_fallSlowFactor = factor;
		}

		public virtual void SetForce(Vector2 force)
		{
			_speed = force;
			_externalForce = force;
		}

		public virtual void SetHorizontalForce(float x)
		{
			_speed.x = x;
			_externalForce.x = x;
		}

		public virtual void SetVerticalForce(float y)
		{
			_speed.y = y;
			_externalForce.y = y;
		}

		public virtual void AddHorizontalForce(float x)
		{
			_speed.x += x;
			_externalForce.x += x;
		}

		public virtual void ResizeCollider(Vector2 newSize)
		{
			_boxCollider.size = newSize;
			SetRaysParameters();
		}

		public virtual void ResetColliderSize()
		{
			_boxCollider.size = _originalColliderSize;
			SetRaysParameters();
		}

		/// Nothing blocks a collider here, so it can always grow back.
		public virtual bool CanGoBackToOriginalSize()
		{
			return true;
		}

		public virtual void ResetParameters()
		{
		}
	}
}
