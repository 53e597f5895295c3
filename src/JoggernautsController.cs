/*
 * Extends the base CorgiController with game-specific collision. It overrides the downward, upward
 * and sideways ray passes so that NoCollision can switch them off, and it snaps the character onto
 * ground. Each snap sets _didResolveGroundCollision so that ComputeNewSpeed then zeroes vertical
 * speed. A separate enemy ray pass adds its hits to _contactList, as wall hits do, and
 * DoCrashEffect reads them. EveryFrame records the previous collider bottom and the last grounded
 * y, then tilts an optional "Sprite" child to follow the slope. ResolveGroundY,
 * GuessPositionNextFrame and DidCheckableTriggerPreventSpawn answer queries without moving the
 * character.
 */
using MoreMountains.Tools;
using UnityEngine;
using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts
{	
	[AddComponentMenu("Joggernauts/Controller")]
    public class JoggernautsController : CorgiController 
    {
        /// <summary>
        /// When true, CastRaysAbove, CastRaysBelow, CastRaysToTheSides and CastRaysForEnemies all
        /// return at once, so they produce no collision state and no contacts.
        /// </summary>
        public bool NoCollision { get; set; }

        /// <summary>
        /// When set, the first grounded frame on a slope under 45 degrees snaps the sprite straight
        /// to the slope angle and then clears rotateToMatchGround, so the sprite keeps that tilt
        /// from then on.
        /// </summary>
        public bool onlyNeedsOneRotation;
        /// <summary>
        /// Given the same local rotation as the sprite child while grounded on a shallow slope, but
        /// not eased back to level in the air.
        /// </summary>
        public GameObject alsoRotateThis;
        public bool rotateToMatchGround = true;

        /// <summary>
        /// Prefab instantiated once in Awake as a child of this object; ResetParameters hides that
        /// copy and DoCrashEffect shows it.
        /// </summary>
        public Transform crashEffect;
        /// <summary>
        /// Layers hit by CastRaysForEnemies; the default of 0 matches no layer.
        /// </summary>
        public LayerMask EnemyMask = 0;
        protected Transform _spriteChild;
        /// <summary>
        /// Looks the renderer up on each access; null when Awake found no child named "Sprite".
        /// </summary>
        public SpriteRenderer Sprite { 
            get { if (_spriteChild == null) return null; 
                return _spriteChild.GetComponent<SpriteRenderer>(); }
        }
        
        /// <summary>
        /// Set in EveryFrame to the transform's y whenever the character is grounded or has just
        /// landed, so after it leaves the ground this holds the last grounded height.
        /// </summary>
        public float LastGroundY { get; set; }
        /// <summary>
        /// Set at the start of EveryFrame before the base update runs, so it holds the collider
        /// bottom from before this frame's movement.
        /// </summary>
        public Vector3 LastColliderBottomPosition { get; protected set; }
        /// <summary>
        /// Top-middle of the box collider's world bounds with z forced to 0; ColliderRightPosition
        /// builds the right-middle point the same way.
        /// </summary>
        public override Vector3 ColliderTopPosition
        {
            get
            {
                _boundsTopCenterPosition.x = _boxCollider.bounds.center.x;
                _boundsTopCenterPosition.y = _boxCollider.bounds.max.y;
                _boundsTopCenterPosition.z = 0;
                return _boundsTopCenterPosition;
            }
        }
        public override Vector3 ColliderRightPosition
        {
            get
            {
                _boundsRightCenterPosition.x = _boxCollider.bounds.max.x;
                _boundsRightCenterPosition.y = _boxCollider.bounds.center.y;
                _boundsRightCenterPosition.z = 0;
                return _boundsRightCenterPosition;
            }
        }

        /// <summary>
        /// Distance from the transform origin down to the collider's bottom edge in local units,
        /// ignoring scale: with size.y 2 and offset.y 0.5 the bottom sits at local y -0.5, so this
        /// returns 0.5.
        /// </summary>
        public virtual float ColliderRelativeBottom { get { return _boxCollider.size.y / 2f - _boxCollider.offset.y; } }

        protected Transform _crashEffect;

        /// <summary>
        /// Blends the current vertical speed toward y by fraction t and copies the result into the
        /// external force; with speed.y -10, y 0 and t 0.5, both become -5.
        /// </summary>
        public virtual void LerpVerticalForce(float y, float t)
        {
            _speed.y = Mathf.Lerp(_speed.y, y, t);
            _externalForce.y = _speed.y;
        }

        protected override void Awake()
        {
            base.Awake();
            // Only a first child named exactly "Sprite" becomes the rotated sprite; otherwise
            // Sprite stays null and ground-matching rotation is skipped.
            if (transform.childCount > 0 && transform.GetChild(0).gameObject.name == "Sprite")
            {
                _spriteChild = transform.GetChild(0);
            }
            if (crashEffect != null)
            {
                _crashEffect = Instantiate(crashEffect, transform);
            }
            // A character flipped through a y scale of exactly -1 starts with gravity turned off.
            if (transform.localScale.y == -1)
            {
                GravityActive(false);
            }
        }

        protected override void EveryFrame()
        {
            LastColliderBottomPosition = ColliderBottomPosition;
            base.EveryFrame();
            if (State.JustGotGrounded || State.IsGrounded)
            {
                LastGroundY = transform.position.y;
            }

            if (rotateToMatchGround && _spriteChild)
            {
                var angle = _spriteChild.transform.localEulerAngles.z;

                // Local Euler z is read in the range 0 to 360. Mapping it to -180 to 180 makes the
                // lerps below turn the short way, so 350 becomes -10 instead of swinging through
                // 180.
                if (angle > 180f)
                    angle -= 360f;

                // Being airborne, or standing on a slope of 45 degrees or more, falls through to
                // easing the sprite back to level.
                if (State.IsGrounded && Mathf.Abs(State.BelowSlopeAngle) < 45)
                {
                    var eulerRotation = Vector3.zero;
                    if (onlyNeedsOneRotation)
                    {          
                        rotateToMatchGround = false;
                        eulerRotation.z = State.BelowSlopeAngle;
                    }
                    else
                    {
                        // Moves the sprite halfway to the slope angle each frame; starting from 0
                        // toward a 20 degree slope it goes 10, 15, 17.5 and so on.
                        eulerRotation.z = Mathf.Lerp(angle, State.BelowSlopeAngle, 0.5f);
                    }
                    _spriteChild.transform.localEulerAngles = eulerRotation;
                    if (alsoRotateThis)
                    {
                        alsoRotateThis.transform.localEulerAngles = eulerRotation;
                    }
                }
                else
                {
                    // Angles under 0.1 degrees are zeroed so that the 16 percent per frame easing
                    // ends at exactly level instead of shrinking forever.
                    if (Mathf.Abs(angle) < 0.1)
                        angle = 0;
                    _spriteChild.transform.localEulerAngles
                        = new Vector3(0, 0, Mathf.Lerp(angle, 0, 0.16f));
                }
            }
        }

        /// <summary>
        /// Runs the controller's Update on demand, so a caller can drive an extra step outside the
        /// normal frame loop.
        /// </summary>
        public void ManualUpdate()
        {
            Update();
        }

        /// <summary>
        /// Predicts where the transform will be one step ahead from the current Speed, adding one
        /// step of gravity to the vertical velocity only while gravity is active. With Speed.y 0
        /// and _currentGravity -30, velocity.y becomes -1 and the position drops by 1/30.
        /// </summary>
        public virtual Vector3 GuessPositionNextFrame()
        {
            var position = transform.position;
            var velocity = (Vector3)Speed;
            // sometimes frames are dropped so the actual amount of time
            // between frames will be higher, however this code is sometimes
            // still ~5% off when it comes to falling speed. lowering this further
            // in yet other cases can cause it to bounce back and forth.
            // my best guess is that rendering magic just produces slightly different results
            // from my calculation here, but thats my best guess
            var deltaTime = 1 / 30f;
            if (_gravityActive)
            {
                velocity.y += _currentGravity * deltaTime;
            }
            position += velocity * deltaTime;
            return position;
        }
        /// <summary>
        /// Shifts the current collider bottom by the same offset that GuessPositionNextFrame
        /// predicts for the transform, so the feet estimate follows the body estimate.
        /// </summary>
        public virtual Vector3 GuessFeetNextFrame()
        {
            var nextPosition = GuessPositionNextFrame();
            var feet = ColliderBottomPosition;
            var relativePosition = nextPosition - transform.position;
            return feet + relativePosition;
        }

        /// <summary>
        /// Besides the base reset, hides the crash effect copy so it reappears only on the next
        /// DoCrashEffect.
        /// </summary>
        public override void ResetParameters()
        {
            base.ResetParameters();
            if (_crashEffect)
                _crashEffect.gameObject.SetActive(false);
        }
        /// <summary>
        /// Places the effect at the middle recorded contact, index Count / 2, so with three
        /// contacts it uses the second. Nothing happens when there are no contacts or no effect.
        /// </summary>
        public void DoCrashEffect()
        {
            if (_contactList.Count < 1 || _crashEffect == null) return;
            _crashEffect.position = _contactList[_contactList.Count / 2].point;
            _crashEffect.gameObject.SetActive(true);
        }

        /// <summary>
        /// Casts right from the transform for half the collider width against the layer named
        /// "Enemies" and lets the hit object's ITriggerSpawnCheckable decide. No hit, or no such
        /// component, returns false.
        /// </summary>
        public virtual bool DidCheckableTriggerPreventSpawn()
        {
            var right = Physics2D.Raycast(transform.position, Vector2.right, _boxCollider.bounds.extents.x, 1 << LayerMask.NameToLayer("Enemies"));
            if (right)
            {
                var checkableRight = right.transform.GetComponent<ITriggerSpawnCheckable>();
                if (checkableRight != null)
                {
                    return checkableRight.TriggerEnterShouldPreventSpawn(_boxCollider);
                }
            }
            return false;
        }

        /// <summary>
        /// Finds a resting position over the ground below startingPoint without moving the
        /// character. The start is raised one unit and a ten-unit ray is cast down against
        /// PlatformMask. A hit with fraction 0 means the ray began inside a collider, so the loop
        /// retries from up to nine more units higher.
        /// </summary>
        public virtual Vector3 ResolveGroundY(Vector3 startingPoint) 
        {
            startingPoint += new Vector3(0, 1, 0);
            Debug.DrawRay(startingPoint, Vector2.down * 10, Color.red, 1.5f);
            var hit = Physics2D.Raycast(startingPoint, Vector2.down, 10, PlatformMask);
            for (float i = 1; i < 10 && hit.collider && hit.fraction == 0f; i++)
            {
                hit = Physics2D.Raycast(startingPoint + new Vector3(0, i, 0), Vector2.down, 10, PlatformMask);
            }
            if (hit.collider)
            {
                // If the ray still starts inside a collider after every retry, or finds nothing at
                // all, the result has y = -9999.
                if (hit.fraction == 0f)
                {
                    startingPoint.y = -9999;
                    return startingPoint;
				}

                // Two one-unit probes, placed 0.6 collider widths to each side of the hit and
                // starting 0.5 above it, look for ground under the collider's edges.
                var checkHit0 = Physics2D.Raycast(hit.point + new Vector2(-ColliderSize.x * 0.6f, .5f), Vector2.down, 1, PlatformMask);
                var checkHit1 = Physics2D.Raycast(hit.point + new Vector2(ColliderSize.x * 0.6f, .5f), Vector2.down, 1, PlatformMask);
                // With hit.point.y 2 and collider height 2, no probe hit gives y = 2 + 1 = 3. A
                // left probe hit at 2.2 gives 0.25 + 2.2 + 1 = 3.45. When both probes hit, the
                // higher one is used; a missing probe counts as float.MinValue.
                if (!checkHit0.collider && !checkHit1.collider)
                {
                    startingPoint.y = hit.point.y + ColliderSize.y * 0.5f;
				}
                else
                {
                    startingPoint.y = 0.25f + Mathf.Max(checkHit0.collider ? checkHit0.point.y : float.MinValue, checkHit1.collider ? checkHit1.point.y : float.MinValue) + ColliderSize.y * 0.5f;
				}
			}
			else
            {
                startingPoint.y = -9999;
            }
            return startingPoint;
        }

        /// <summary>
        /// StickToSlope and CastRaysBelow set _didResolveGroundCollision when they snap onto
        /// ground. Here the flag is consumed and cleared, and the vertical speed from the base is
        /// dropped to 0 so the character does not keep falling speed while standing.
        /// </summary>
        protected override void ComputeNewSpeed()
        {
            base.ComputeNewSpeed();
            if (_didResolveGroundCollision)
            {
                _didResolveGroundCollision = false;
                _speed.y = 0;
            }
        }

        /// <summary>
        /// Set when a ray pass snapped _newPosition onto ground; only ComputeNewSpeed clears it.
        /// </summary>
        protected bool _didResolveGroundCollision;
        protected override void StickToSlope()
        {
            // Pulls the character down onto a slope only when all of these hold: it is moving down
            // this step, sticking is enabled, it was grounded last frame, no upward external force
            // is applied and it is not on a moving platform.
            if ((_newPosition.y >= 0) || !StickWhenWalkingDownSlopes || !State.WasGroundedLastFrame || (_externalForce.y > 0) || (_movingPlatform != null))
            {
                return;
            }

            float stickyRaycastLength;
            // A StickyRaycastLength of 0 means the length is derived: the vertical drop of the
            // maximum slope across the ray bounds' width, plus half their height and RayOffset.
            if (StickyRaycastLength == 0)
            {
                stickyRaycastLength = _rayBoundsRectangle.width * Mathf.Abs(Mathf.Tan(Parameters.MaximumSlopeAngle * Mathf.Deg2Rad));
                stickyRaycastLength += _rayBoundsRectangle.height / 2 + RayOffset;
            }
            else
            {
                stickyRaycastLength = StickyRaycastLength;
            }
            // The ray starts at the trailing edge (the left edge when moving right), shifted by
            // this step's horizontal move.
            _stickRayCastOrigin.x = (_newPosition.x > 0) ? _rayBoundsRectangle.min.x : _rayBoundsRectangle.max.x;
            _stickRayCastOrigin.x += _newPosition.x;
            _stickRayCastOrigin.y = _rayBoundsRectangle.center.y + RayOffset;
            _stickRaycast = MMDebug.RayCast(_stickRayCastOrigin, Vector2.down, stickyRaycastLength, PlatformMask, Color.yellow, Parameters.DrawRaycastsGizmos);
            var hitAngle = Mathf.Abs(Vector2.Angle(_stickRaycast.normal, Vector2.up));
            // Ground steeper than three quarters of MaximumSlopeAngle is not stuck to.
            if (hitAngle > Parameters.MaximumSlopeAngle * 0.75f)
            {
                return;
            }
            if (_stickRaycast)
            {
                if (_stickRaycast.collider == _ignoredCollider)
                {
                    return;
                }
                _didResolveGroundCollision = true;
                // Moves down just enough to rest the bounds on the hit. The ray starts RayOffset
                // above the center, so with height 1, RayOffset 0.05 and a hit 0.6 below the
                // origin, the move is -0.6 + 0.5 + 0.05 = -0.05.
                _newPosition.y = -Mathf.Abs(_stickRaycast.point.y - _stickRayCastOrigin.y) + (_rayBoundsRectangle.height / 2) + RayOffset;
                State.IsCollidingBelow = true;
            }
        }
        
        protected override void CastRaysAbove()
        {
            if (NoCollision) return;
            base.CastRaysAbove();
        }
        /// <summary>
        /// Resolves ground contact for this step by adjusting _newPosition.y and updating State,
        /// StandingOn, friction and the moving platform. It ends by calling StickToSlope when
        /// sticking is enabled, except when a one-way platform is rejected.
        /// </summary>
        protected override void CastRaysBelow()
        {
            if (NoCollision) return;

            // Friction is reset on every pass and set again only when the closest ground has a
            // SurfaceModifier.
            _friction = 0;

            if (_newPosition.y < -0.0001f)
            {
                State.IsFalling = true;
            }
            else
            {
                State.IsFalling = false;
            }

            // With positive gravity and no downward movement, no ground check is made.
            if ((Parameters.Gravity > 0) && !State.IsFalling)
            {
                return;
            }

            // The rays reach from RayOffset above the bounds' center down to their bottom. The
            // reach is doubled on a moving platform and lengthened by any downward move this step.
            var rayDistance = _rayBoundsRectangle.height / 2 + RayOffset;

            if (State.OnAMovingPlatform)
            {
                rayDistance *= 2;
            }

            if (_newPosition.y < 0)
            {
                rayDistance += Mathf.Abs(_newPosition.y);
            }

            // Ray origins are spread evenly across the bounds' width at the same height, shifted
            // by this step's horizontal move.
            _verticalRayCastFromLeft.x = (_rayBoundsRectangle.xMin + _newPosition.x);
            _verticalRayCastFromLeft.y = _rayBoundsRectangle.center.y + RayOffset;
            _verticalRayCastToRight.x = _rayBoundsRectangle.xMax + _newPosition.x;
            _verticalRayCastToRight.y = _rayBoundsRectangle.center.y + RayOffset;

            // The hit buffer is reallocated only when NumberOfVerticalRays has changed; otherwise
            // it is reused.
            if (_belowHitsStorage.Length != NumberOfVerticalRays)
            {
                MMDebug.DebugLogTime("number of vert rays changed, resetting array");
                _belowHitsStorage = new RaycastHit2D[NumberOfVerticalRays];
            }
            var closestHitDistance = float.MaxValue;
            int closestHitIndex = 0;
            var hitSomething = false;
            for (var i = 0; i < NumberOfVerticalRays; i++)
            {
                var rayOriginPoint = Vector2.Lerp(_verticalRayCastFromLeft, _verticalRayCastToRight, (float)i / (float)(NumberOfVerticalRays - 1));
                // While rising and not grounded last frame, one-way platforms are left out of the
                // mask so the character passes up through them.
                if ((_newPosition.y > 0) && (!State.WasGroundedLastFrame))
                {
                    _belowHitsStorage[i] = MMDebug.RayCast(rayOriginPoint, -Vector2.up, rayDistance,
                        PlatformMask & ~OneWayPlatformMask & ~MovingOneWayPlatformMask, Color.blue, Parameters.DrawRaycastsGizmos);
                }
                else
                {
                    _belowHitsStorage[i] = MMDebug.RayCast(rayOriginPoint, -Vector2.up,
                        rayDistance, PlatformMask, Color.blue, Parameters.DrawRaycastsGizmos);
                }
                // Casting stops early once the current closest-hit entry lies at the rays' origin
                // height, within _smallValue.
                if (Mathf.Abs(_belowHitsStorage[closestHitIndex].point.y - _verticalRayCastFromLeft.y) < _smallValue)
                {
                    break;
                }
                if (_belowHitsStorage[i])
                {
                    if (_belowHitsStorage[i].collider == _ignoredCollider)
                    {
                        continue;
                    }
                    hitSomething = true;
                    // The slope angle comes from the last ray that hit and is signed by the cross
                    // product with up, so slopes facing one way are negative. The position snap
                    // below uses the closest hit instead.
                    State.BelowSlopeAngle = Vector2.Angle(_belowHitsStorage[i].normal, Vector2.up);
                    _crossBelowSlopeAngle = Vector3.Cross(Vector3.up, _belowHitsStorage[i].normal);
                    if (_crossBelowSlopeAngle.z < 0)
                    {
                        State.BelowSlopeAngle = -State.BelowSlopeAngle;
                    }
                    if (_belowHitsStorage[i].distance < closestHitDistance)
                    {
                        closestHitIndex = i;
                        closestHitDistance = _belowHitsStorage[i].distance;
                    }
                }
            }

            // after we've cast all rays, we process the results.
            if (hitSomething)
            {
                StandingOn = _belowHitsStorage[closestHitIndex].collider.gameObject;
                StandingOnCollider = _belowHitsStorage[closestHitIndex].collider;

                // On landing, a one-way platform hit closer than half the bounds' height is
                // ignored and the character keeps falling through it. The return also skips
                // StickToSlope.
                if (!State.WasGroundedLastFrame)
                {
                    if (closestHitDistance < _rayBoundsRectangle.size.y / 2f)
                    {
                        if (OneWayPlatformMask.Contains(StandingOn.layer) || MovingOneWayPlatformMask.Contains(StandingOn.layer))
                        {
                            State.IsCollidingBelow = false;
                            return;
                        }
                    }
                }

                // we set the character's grounded state to true
                State.IsFalling = false;
                State.IsCollidingBelow = true;

                // An upward external force overrides the snap: the character moves by its own
                // speed and is not marked as touching ground.
                if (_externalForce.y > 0)
                {
                    _newPosition.y = _speed.y * Time.deltaTime;
                    State.IsCollidingBelow = false;
                }
                else
                {
                    // Same snap as in StickToSlope: the vertical move brings the bounds' bottom to
                    // the closest hit point, and the flag makes ComputeNewSpeed zero the vertical
                    // speed.
                    _didResolveGroundCollision = true;
                    _newPosition.y = -Mathf.Abs(_belowHitsStorage[closestHitIndex].point.y - _verticalRayCastFromLeft.y) 
                        + (_rayBoundsRectangle.height / 2) + RayOffset;
                }

                // When the character lands while still moving up, this step's upward movement is
                // added on top of the snap.
                if ((!State.WasGroundedLastFrame) && (_speed.y > 0))
                {
                    _newPosition.y += _speed.y * Time.deltaTime;
                }

                // this is to solve the issue when one controller falls directly on top of a flat platform 
                // causing a conflict between sideways forces and below forces
                if (Mathf.Abs(_newPosition.y) < _smallValue)
                {
                    _newPosition.y = 0;
                }

                // if the ground the player is walking on has a friction other than normal, we apply it
                _frictionTest = _belowHitsStorage[closestHitIndex].collider.gameObject.GetComponentNoAlloc<SurfaceModifier>();
                if (_frictionTest != null)
                {
                    _friction = _belowHitsStorage[closestHitIndex].collider.GetComponent<SurfaceModifier>().Friction;
                }

                _movingPlatformTest = _belowHitsStorage[closestHitIndex].collider.gameObject.GetComponentNoAlloc<PathMovement>();
                // A moving platform is attached only while grounded; otherwise the character is
                // detached even when the ground has a PathMovement.
                if (_movingPlatformTest != null && State.IsGrounded)
                {
                    _movingPlatform = _movingPlatformTest.GetComponent<PathMovement>();
                }
                else
                {
                    DetachFromMovingPlatform();
                }
            }
            else
            {
                // With no ground hit, the character stops touching below and leaves any moving
                // platform it was on.
                State.IsCollidingBelow = false;
                if (State.OnAMovingPlatform)
                {
                    DetachFromMovingPlatform();
                }
            }

            if (StickWhenWalkingDownSlopes)
            {
                StickToSlope();
            }
        }
        /// <summary>
        /// Blocks horizontal movement at walls. The rays point left when either speed or external
        /// force points left. They reach this step's move plus half the bounds' width and twice
        /// RayOffset, and are spread from 0.2 above the bounds' bottom to 0.2 below their top.
        /// </summary>
        protected override void CastRaysToTheSides()
        {
            if (NoCollision) return;

            // We determine our orientation
            var rayDirection = 1;
            if ((_speed.x < 0) || (_externalForce.x < 0))
            {
                rayDirection = -1;
            }

            var rayDistance = Mathf.Abs(_speed.x * Time.deltaTime) + _rayBoundsRectangle.width / 2 + RayOffset * 2;

            // we determine the origin of our rays. Horizontal rays start at the bottom of our collider
            _horizontalRayCastFromBottom.x = _rayBoundsRectangle.center.x;
            _horizontalRayCastFromBottom.y = (_rayBoundsRectangle.yMin) + 0.2f;
            _horizontalRayCastToTop.x = _rayBoundsRectangle.center.x;
            _horizontalRayCastToTop.y = _rayBoundsRectangle.yMax - 0.2f;

            if (_sideHitsStorage.Length != NumberOfHorizontalRays)
            {
                _sideHitsStorage = new RaycastHit2D[NumberOfHorizontalRays];
            }

            for (var i = 0; i < NumberOfHorizontalRays; i++)
            {
                // we determine the origin of the ray for this index
                var rayOriginPoint = Vector2.Lerp(_horizontalRayCastFromBottom, _horizontalRayCastToTop, (float)i / (float)(NumberOfHorizontalRays - 1));

                // Only the lowest ray, and only when grounded last frame, includes one-way
                // platforms; every other ray passes through them.
                if ((State.WasGroundedLastFrame) && (i == 0))
                {
                    _sideHitsStorage[i] = MMDebug.RayCast(rayOriginPoint, rayDirection * Vector2.right, rayDistance, PlatformMask, Color.red, Parameters.DrawRaycastsGizmos);
                }
                else
                {
                    _sideHitsStorage[i] = MMDebug.RayCast(rayOriginPoint, rayDirection * Vector2.right, rayDistance, PlatformMask & ~OneWayPlatformMask & ~MovingOneWayPlatformMask, Color.red, Parameters.DrawRaycastsGizmos);
                }        
                // if the ray returns a result, we determine the side collision status (right or left)
                if (_sideHitsStorage[i].distance > 0)
                {
                    // Entries with distance 0 are skipped; hitting the ignored collider ends the
                    // whole pass.
                    if (_sideHitsStorage[i].collider == _ignoredCollider)
                    {
                        break;
                    }
                    float hitAngle = Mathf.Abs(Vector2.Angle(_sideHitsStorage[i].normal, Vector2.up));
                    State.LateralSlopeAngle = hitAngle;
                    // Surfaces steeper than MaximumSlopeAngle are treated as walls; shallower ones
                    // are left for the ground pass.
                    if (hitAngle > Parameters.MaximumSlopeAngle)
                    {
                        if (rayDirection < 0)
                        {
                            State.IsCollidingLeft = true;
                        }
                        else
                        {
                            State.IsCollidingRight = true;
                        }

                        CurrentWallCollider = _sideHitsStorage[i].collider.gameObject;
                        State.SlopeAngleOK = false;

                        // if that happens, we snap the player to the edge of the slope. The controller will pick up the slope angle next frame
                        if (rayDirection <= 0)
                        {
                            // Snaps flush to the wall. With half width 0.5, RayOffset 0.05 and a
                            // hit 0.8 to the right, the move becomes 0.8 - 0.5 - 0.1 = 0.2; it is
                            // mirrored when facing left.
                            _newPosition.x = -Mathf.Abs(_sideHitsStorage[i].point.x - _horizontalRayCastFromBottom.x)
                                + (_rayBoundsRectangle.width / 2) + RayOffset * 2;
                        }
                        else
                        {
                            _newPosition.x = Mathf.Abs(_sideHitsStorage[i].point.x - _horizontalRayCastFromBottom.x)
                                - (_rayBoundsRectangle.width / 2) - RayOffset * 2;
                        }


                        // In the air the horizontal move is cancelled instead of snapped.
                        if (!State.IsGrounded)
                        {
                            _newPosition.x = 0f;
                        }

                        // The wall hit is recorded for DoCrashEffect and horizontal speed is
                        // zeroed; only the first wall hit in a pass is handled.
                        _contactList.Add(_sideHitsStorage[i]);
                        _speed.x = 0;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same direction, reach and ray spread as CastRaysToTheSides and shares
        /// _sideHitsStorage, but casts against EnemyMask. It never blocks movement: it only adds
        /// each hit to _contactList, and stops early if it hits the ignored collider.
        /// </summary>
        public virtual void CastRaysForEnemies()
        {
            if (NoCollision) return;

            var rayDirection = 1;
            if ((_speed.x < 0) || (_externalForce.x < 0))
            {
                rayDirection = -1;
            }

            var rayDistance = Mathf.Abs(_speed.x * Time.deltaTime) + _rayBoundsRectangle.width / 2 + RayOffset * 2;

            _horizontalRayCastFromBottom.x = _rayBoundsRectangle.center.x;
            _horizontalRayCastFromBottom.y = (_rayBoundsRectangle.yMin) + 0.2f;
            _horizontalRayCastToTop.x = _rayBoundsRectangle.center.x;
            _horizontalRayCastToTop.y = _rayBoundsRectangle.yMax - 0.2f;
            if (_sideHitsStorage.Length != NumberOfHorizontalRays)
            {
                _sideHitsStorage = new RaycastHit2D[NumberOfHorizontalRays];
            }

            for (var i = 0; i < NumberOfHorizontalRays; i++)
            {
                // we determine the origin of the ray for this index
                var rayOriginPoint = Vector2.Lerp(_horizontalRayCastFromBottom, _horizontalRayCastToTop, (float)i / (float)(NumberOfHorizontalRays - 1));
                _sideHitsStorage[i] = MMDebug.RayCast(rayOriginPoint, rayDirection * Vector2.right, rayDistance,
                     EnemyMask, Color.red, Parameters.DrawRaycastsGizmos);

                // if the ray returns a result, we determine the side collision status (right or left)
                if (_sideHitsStorage[i].distance > 0)
                {
                    if (_sideHitsStorage[i].collider == _ignoredCollider)
                    {
                        break;
                    }
                    _contactList.Add(_sideHitsStorage[i]);
                }
            }
        }
    }
}
