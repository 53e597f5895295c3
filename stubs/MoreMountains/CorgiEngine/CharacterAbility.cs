// Stand-in for the Corgi Engine's CharacterAbility (not the real library): the hooks a Character calls each frame.
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// Subclasses declare their own Awake/OnDestroy; Start runs Initialization.
	public class CharacterAbility : MonoBehaviour
	{
		public bool AbilityPermitted = true;

		protected Character _character;
		protected CorgiController _controller;
		protected Animator _animator;
		protected CharacterHorizontalMovement _characterBasicMovement;
		protected CameraController _sceneCamera;
		protected MMStateMachine<CharacterStates.MovementStates> _movement;
		protected MMStateMachine<CharacterStates.CharacterConditions> _condition;

		protected virtual void Start()
		{
			Initialization();
		}

		protected virtual void Initialization()
		{
			_character = GetComponent<Character>();
			_controller = GetComponent<CorgiController>();
			_characterBasicMovement = GetComponent<CharacterHorizontalMovement>();
			if (_character != null)
			{
				_movement = _character.MovementState;
				_condition = _character.ConditionState;
				_animator = _character.CharacterAnimator != null ? _character.CharacterAnimator : GetComponent<Animator>();
				if (_animator != null)
				{
					InitializeAnimatorParameters();
				}
			}
		}

		/// Called first each frame: reads input.
		public virtual void EarlyProcessAbility()
		{
			InternalHandleInput();
		}

		protected virtual void InternalHandleInput()
		{
			HandleInput();
		}

		protected virtual void HandleInput()
		{
		}

		public virtual void ProcessAbility()
		{
		}

		public virtual void LateProcessAbility()
		{
		}

		protected virtual void InitializeAnimatorParameters()
		{
		}

		/// Registers an animator parameter in the character's list (the stand-in Animator accepts any name).
		protected virtual void RegisterAnimatorParameter(string parameterName, AnimatorControllerParameterType parameterType)
		{
			if (_animator != null && _character != null)
			{
				MMAnimator.AddAnimatorParamaterIfExists(_animator, parameterName, parameterType, _character._animatorParameters);
			}
		}

		public virtual void UpdateAnimator()
		{
		}

		public virtual void Reset()
		{
		}

		protected virtual void PlayAbilityStartSfx()
		{
		}

		protected virtual void PlayAbilityUsedSfx()
		{
		}

		protected virtual void StopAbilityUsedSfx()
		{
		}

		protected virtual void PlayAbilityStopSfx()
		{
		}
	}
}
