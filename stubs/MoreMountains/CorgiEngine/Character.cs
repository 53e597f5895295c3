// Stand-in for the Corgi Engine's Character (not the real library): states, facing, animator parameters, and its abilities run every frame.
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class Character : MonoBehaviour
	{
		public enum CharacterTypes { Player, AI }
		public enum FacingDirections { Left, Right }

		public CharacterTypes CharacterType = CharacterTypes.AI;
		public string PlayerID = "";
		public Animator CharacterAnimator;
		public bool UseDefaultMecanim = true;

		public MMStateMachine<CharacterStates.MovementStates> MovementState;
		public MMStateMachine<CharacterStates.CharacterConditions> ConditionState;
		public bool IsFacingRight { get; set; } = true;

		/// names of the animator parameters registered by the character and its abilities
		public List<string> _animatorParameters { get; set; }

		protected CorgiController _controller;
		protected Animator _animator;

		protected virtual void Awake()
		{
			Initialization();
		}

		protected virtual void Initialization()
		{
			MovementState = new MMStateMachine<CharacterStates.MovementStates>();
			ConditionState = new MMStateMachine<CharacterStates.CharacterConditions>();
			_controller = GetComponent<CorgiController>();
			GetInputManager();
			AssignAnimator();
		}

		/// <summary>
		/// Empty in this stub, so SetPlayerID only stores the ID. Corgi's own looks up here the
		/// InputManager whose PlayerID matches.
		/// </summary>
		protected virtual void GetInputManager()
		{
		}

		public virtual void SetPlayerID(string newPlayerID)
		{
			PlayerID = newPlayerID;
			GetInputManager();
		}

		protected virtual void AssignAnimator()
		{
			_animator = CharacterAnimator != null ? CharacterAnimator : GetComponent<Animator>();
			_animatorParameters = new List<string>();
			if (_animator != null)
			{
				InitializeAnimatorParameters();
			}
		}

		protected virtual void InitializeAnimatorParameters()
		{
			if (!UseDefaultMecanim)
			{
				return;
			}
			MMAnimator.AddAnimatorParamaterIfExists(_animator, "Grounded", AnimatorControllerParameterType.Bool, _animatorParameters);
			MMAnimator.AddAnimatorParamaterIfExists(_animator, "Alive", AnimatorControllerParameterType.Bool, _animatorParameters);
			MMAnimator.AddAnimatorParamaterIfExists(_animator, "xSpeed", AnimatorControllerParameterType.Float, _animatorParameters);
			MMAnimator.AddAnimatorParamaterIfExists(_animator, "ySpeed", AnimatorControllerParameterType.Float, _animatorParameters);
		}

		/// the abilities on this object, looked up each frame so added or removed ones count
		protected virtual CharacterAbility[] Abilities => GetComponents<CharacterAbility>();

		protected virtual void Update()
		{
			EveryFrame();
		}

		/// Corgi's cycle: status, then input and early processing, processing, late processing, animators.
		protected virtual void EveryFrame()
		{
			HandleCharacterStatus();
			CharacterAbility[] abilities = Abilities;
			foreach (CharacterAbility ability in abilities)
			{
				if (ability.enabled)
				{
					ability.EarlyProcessAbility();
				}
			}
			// as in Corgi, input is read while paused but abilities only run while time flows
			if (Time.timeScale != 0f)
			{
				foreach (CharacterAbility ability in abilities)
				{
					if (ability.enabled)
					{
						ability.ProcessAbility();
					}
				}
				foreach (CharacterAbility ability in abilities)
				{
					if (ability.enabled)
					{
						ability.LateProcessAbility();
					}
				}
			}
			UpdateAnimators();
		}

		/// <summary>
		/// Empty in this stub. Corgi's own acts here each frame on the dead and frozen conditions
		/// before the abilities run.
		/// </summary>
		protected virtual void HandleCharacterStatus()
		{
		}

		protected virtual void UpdateAnimators()
		{
			if (_animator == null)
			{
				return;
			}
			if (UseDefaultMecanim)
			{
				MMAnimator.UpdateAnimatorBool(_animator, "Grounded", _controller != null && _controller.State.IsGrounded, _animatorParameters);
				MMAnimator.UpdateAnimatorBool(_animator, "Alive", ConditionState.CurrentState != CharacterStates.CharacterConditions.Dead, _animatorParameters);
				if (_controller != null)
				{
					MMAnimator.UpdateAnimatorFloat(_animator, "xSpeed", _controller.Speed.x, _animatorParameters);
					MMAnimator.UpdateAnimatorFloat(_animator, "ySpeed", _controller.Speed.y, _animatorParameters);
				}
			}
			foreach (CharacterAbility ability in Abilities)
			{
				if (ability.enabled)
				{
					ability.UpdateAnimator();
				}
			}
		}

		public virtual void Flip()
		{
			IsFacingRight = !IsFacingRight;
			Vector3 scale = transform.localScale;
			scale.x = -scale.x;
			transform.localScale = scale;
		}

		public virtual void Face(FacingDirections facingDirection)
		{
			if ((facingDirection == FacingDirections.Right) != IsFacingRight)
			{
				Flip();
			}
		}

		public virtual void Freeze()
		{
			_controller.GravityActive(false);
			_controller.SetForce(Vector2.zero);
			ConditionState.ChangeState(CharacterStates.CharacterConditions.Frozen);
		}

		public virtual void UnFreeze()
		{
			_controller.GravityActive(true);
			ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
		}

		/// Activates the character at the spawn point, alive, facing the given way, without forces.
		public virtual void RespawnAt(Transform spawnPoint, FacingDirections facingDirection)
		{
			// Unlike Corgi's own RespawnAt, this stub neither resets the character's health nor
			// turns its collisions back on.
			if (!gameObject.activeInHierarchy)
			{
				gameObject.SetActive(true);
			}
			Face(facingDirection);
			ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
			MovementState.ChangeState(CharacterStates.MovementStates.Idle);
			transform.position = spawnPoint.position;
			if (_controller != null)
			{
				_controller.SetForce(Vector2.zero);
			}
		}
	}
}
