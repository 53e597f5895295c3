/*
 * A hazard creature that raises spikes when the player nearest ahead of it has a different colour.
 * On touch, a matching colour, or a player whose rainbow shield absorbs the hit, kills the
 * creature. A different-coloured player who isn't invincible is killed, and the creature dies too.
 * Death switches the condition state to Dead, turns on a sprite mask that slides away to wipe the
 * sprite, releases goo, and plays guest audio or the death sound. The object is destroyed once the
 * death animation finishes.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts {
    // kills when personal color doesn't match
    [AddComponentMenu("Joggernauts/Kill Wrong Color Player on Touch")]
    public class KillWrongColor : CharacterAbility {
        public GameObject deathMask;

        /// <summary>
        /// Written by ProcessAbility each frame and pushed to the "Spikes" animator bool in
        /// UpdateAnimator.
        /// </summary>
        protected bool _spikes;

        [Header("Rumble")]
        public string killWormRumble = "worm";

        /// <summary>
        /// Local y velocity of the death mask, in units per second; it grows each frame in
        /// MoveDeathMask.
        /// </summary>
        protected float _deathMaskSpeed = -6;

        /// <summary>
        /// The mask stops moving once its local y passes this value.
        /// </summary>
        protected float _deathMaskStop = -5;

        protected bool _maskOrderByY = true;

        protected JoggernautsLevelManager _levelManager;

        protected GuestAudioType guestAudioType = GuestAudioType.DyingWorm;

        protected JoggernautsPlayableCharacter _collidingPlayer;

        protected override void Start() {
            base.Start();

            SetMaskOrder();

            _movement.ChangeState(CharacterStates.MovementStates.Idle);
            
            _levelManager = JoggernautsLevelManager.GetInstanceInSameSceneAs(gameObject);
        }

        /// <summary>
        /// The sprite takes its sorting order from the truncated y position, or x when ordering by
        /// y is off, and the mask brackets it by one either side. At y 12.7 the sprite gets 12 and
        /// the mask covers 11 to 13. The return value lets subclasses bracket extra masks the same
        /// way.
        /// </summary>
        protected virtual int SetMaskOrder() {
            int sortingOrder = (int)transform.position.y;
            if (!_maskOrderByY) {
                sortingOrder = (int)transform.position.x;
            }
            GetComponentInChildren<SpriteRenderer>().sortingOrder = sortingOrder;

            SpriteMask deathSM = deathMask.GetComponent<SpriteMask>();
            deathSM.frontSortingOrder = sortingOrder + 1;
            deathSM.backSortingOrder = sortingOrder - 1;
            return sortingOrder;
        }

        protected override void InitializeAnimatorParameters() {
            RegisterAnimatorParameter("Spikes", AnimatorControllerParameterType.Bool);
        }

        public override void UpdateAnimator() {
            MMAnimator.UpdateAnimatorBool(_animator, "Spikes", _spikes, _character._animatorParameters);
        }

        /// <summary>
        /// While dead, the mask keeps moving, and the object is destroyed only after "Alive" is
        /// false and the current animation has reached its end outside a transition. The spike
        /// check below still runs after that.
        /// </summary>
        public override void ProcessAbility() {
            JoggernautsCharacter pq;
            if (_character.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead) {
                MoveDeathMask();
                if (!_animator.GetBool("Alive")) {
                    if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 && !_animator.IsInTransition(0)) {
                        Destroy(gameObject);
                    }
                }
                
            }
            _spikes = true;
            
            // Spikes default to on. The first player within the vertical band (2 units plus half
            // of both collider heights, so 3 for two height-1 colliders) whose x is left of this x
            // plus collider width decides the result: spikes only if the colours differ.
            for (int i = 0; i < _levelManager.NumLevelPlayerChars; ++i) {
                pq = _levelManager.pq[i];
                
                if (pq != null) {
                    if (Mathf.Abs(pq.Controller.ColliderCenterPosition.y - _controller.ColliderCenterPosition.y) < 2 + (_controller.ColliderSize.y + pq.Controller.ColliderSize.y) * 0.5f) {
                        if (pq.transform.position.x < transform.position.x + _controller.ColliderSize.x) {
                            _spikes = pq.pnum != ((JoggernautsCharacter)_character).pnum;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignores non-players and cases where either side is already dead. Because Die sets the
        /// state to Dead, at most one kill resolves per creature.
        /// </summary>
        protected virtual void OnTriggerEnter2D(Collider2D collider) {
            JoggernautsPlayableCharacter pq = collider.GetComponent<JoggernautsPlayableCharacter>();
            if (pq == null || _character == null) {
                return;
            }
            if (pq.CharacterType != Character.CharacterTypes.Player) {
                return;
            }
            if (_character.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead || pq.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead) {
                return;
            }
            _collidingPlayer = pq;
            RainbowShield rs = pq.GetComponent<RainbowShield>(); 


            // UseShield is called only when the colours differ, because of the short-circuit.
            if (pq.pnum == ((JoggernautsCharacter)_character).pnum || (rs != null && rs.UseShield())) {
                Die();
                pq.PlayerRumble.Play(killWormRumble);
            } else {
                // An invincible wrong-colour player passes through, and neither side dies.
                if (!pq.Invincible) {
                    pq.Controller.CastRaysForEnemies();
                    pq.Kill();
                    Die();
                }
            }
        }

        /// <summary>
        /// The speed is multiplied by 1 + 2·deltaTime each frame, so the mask accelerates roughly
        /// exponentially, by about a factor of e² per second.
        /// </summary>
        protected virtual void MoveDeathMask() {
            if (!deathMask) {
                return;
            }

            Vector3 deathMaskLocalPos = deathMask.transform.localPosition;
            if (!DeathMaskIsDone(deathMaskLocalPos)) {
                deathMaskLocalPos.y += _deathMaskSpeed * Time.deltaTime;
                deathMask.transform.localPosition = deathMaskLocalPos;

                _deathMaskSpeed *= 1 + 2 * Time.deltaTime;
            }
        }

        /// <summary>
        /// The mask moves downward, so it is done once it falls below the stop value.
        /// </summary>
        protected virtual bool DeathMaskIsDone(Vector3 deathMaskPos) {
            return deathMaskPos.y < _deathMaskStop;
        }

        protected virtual void EnableDeathMask() {
            if (deathMask) {
                deathMask.SetActive(true);
                ((JoggernautsController)_controller).Sprite.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            }
        }

        // set deathmask to dead
        protected virtual void Die() {
            // Setting Dead first makes the checks in OnTriggerEnter2D and ProcessAbility see the
            // death straight away.
            _character.ConditionState.ChangeState(CharacterStates.CharacterConditions.Dead);
            EnableDeathMask();
            CreatureGoo cg = GetComponent<CreatureGoo>();
            if (cg)
                cg.GooGo();
            // The character's own death sound plays only when no guest audio is played for this
            // player.
            if (!GuestAudio.PlayGuest(transform, _collidingPlayer, guestAudioType)) {
                JoggernautsCharacter jc = _character as JoggernautsCharacter;
                jc.PlayDeathSfx();
            }
        }
    }
}
