// Stand-in for the Corgi Engine's CharacterLevelBounds (not the real library): constrains or kills a character leaving the level bounds.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class CharacterLevelBounds : MonoBehaviour
	{
		public enum BoundsBehavior { None, Constrain, Kill }

		public BoundsBehavior Top = BoundsBehavior.Constrain;
		public BoundsBehavior Bottom = BoundsBehavior.Kill;
		public BoundsBehavior Left = BoundsBehavior.Constrain;
		public BoundsBehavior Right = BoundsBehavior.Constrain;

		protected Character _character;
		protected CorgiController _controller;
		protected BoxCollider2D _boxCollider;
		protected Bounds _bounds;

		public virtual void Start()
		{
			_character = GetComponent<Character>();
			_controller = GetComponent<CorgiController>();
			_boxCollider = GetComponent<BoxCollider2D>();
			_bounds = LevelManager.Instance.LevelBounds;
		}

		public virtual void Update()
		{
			if (_bounds.size == Vector3.zero || _character.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead)
			{
				return;
			}
			if (Top != BoundsBehavior.None && _controller.ColliderTopPosition.y > _bounds.max.y)
			{
				ApplyBoundsBehavior(Top, new Vector2(transform.position.x, _bounds.max.y - _controller.ColliderSize.y / 2));
			}
			if (Bottom != BoundsBehavior.None && _controller.ColliderBottomPosition.y < _bounds.min.y)
			{
				ApplyBoundsBehavior(Bottom, new Vector2(transform.position.x, _bounds.min.y + _controller.ColliderSize.y / 2));
			}
			if (Right != BoundsBehavior.None && _controller.ColliderRightPosition.x > _bounds.max.x)
			{
				ApplyBoundsBehavior(Right, new Vector2(_bounds.max.x - _controller.ColliderSize.x / 2, transform.position.y));
			}
			if (Left != BoundsBehavior.None && _controller.ColliderLeftPosition.x < _bounds.min.x)
			{
				ApplyBoundsBehavior(Left, new Vector2(_bounds.min.x + _controller.ColliderSize.x / 2, transform.position.y));
			}
		}

		/// Kill goes through the LevelManager; Constrain moves the character inside.
		protected virtual void ApplyBoundsBehavior(BoundsBehavior behavior, Vector2 constrainedPosition)
		{
			if (behavior == BoundsBehavior.Kill)
			{
				LevelManager.Instance.KillPlayer(_character);
			}
			else if (behavior == BoundsBehavior.Constrain)
			{
				transform.position = constrainedPosition;
			}
		}
	}
}
