// Stand-in for the Corgi Engine's CharacterLevelBounds (not the real library): the settings and hooks that the game's own bounds check overrides.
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

		public virtual void Start() { }

		public virtual void Update() { }

		protected virtual void ApplyBoundsBehavior(BoundsBehavior behavior, Vector2 constrainedPosition) { }
	}
}
