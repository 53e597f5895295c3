// Stand-in for UnityEngine's 2D physics (not the real engine): colliders keep their shape, no simulation, casts hit nothing.
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		// World-space box of the shape: transform position + scaled offset, scaled size.
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale, p = transform.position;
				Vector2 size = LocalSize;
				Vector3 c = new Vector3(p.x + offset.x * s.x, p.y + offset.y * s.y, p.z);
				return new Bounds(c, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
			}
		}
		protected virtual Vector2 LocalSize => Vector2.zero;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		protected override Vector2 LocalSize => size;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		protected override Vector2 LocalSize => new Vector2(radius * 2f, radius * 2f);
	}

	// Kept values only; nothing integrates them.
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1f;
		public bool isKinematic, simulated = true;
	}

	public struct RaycastHit2D
	{
		public Vector2 point, normal;
		public float distance, fraction;
		public Collider2D collider;
		public Transform transform => collider != null ? collider.transform : null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	// No simulation: every cast finds nothing.
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;
		public static bool queriesStartInColliders = true;
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => default;
		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => default;
	}
}
