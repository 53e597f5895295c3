// Stand-in for UnityEngine's 2D physics (not the real engine): colliders keep their shape, no simulation; rays meet collider boxes.
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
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

	public struct RaycastHit2D
	{
		public Vector2 point, normal;
		public float distance, fraction;
		public Collider2D collider;
		public Transform transform => collider != null ? collider.transform : null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	// No simulation. A ray meets the boxes of the active colliders on the mask's layers; no other queries.
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;

		/// The nearest collider box the ray enters within distance (slab test); a ray starting inside a box hits it at 0.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D best = default;
			Vector2 d = direction.normalized;
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) { continue; }
				Bounds b = c.bounds;
				float near = 0f, far = distance;
				int axis = -1;
				for (int i = 0; i < 2 && near <= far; i++)
				{
					float o = i == 0 ? origin.x : origin.y, v = i == 0 ? d.x : d.y, min = i == 0 ? b.min.x : b.min.y, max = i == 0 ? b.max.x : b.max.y;
					if (Math.Abs(v) < 1e-6f) { if (o < min || o > max) { near = float.PositiveInfinity; } continue; }
					float t1 = (min - o) / v, t2 = (max - o) / v;
					if (t1 > t2) { (t1, t2) = (t2, t1); }
					if (t1 > near) { near = t1; axis = i; }
					far = Math.Min(far, t2);
				}
				if (near > far || (best.collider != null && near >= best.distance)) { continue; }
				Vector2 normal = axis == 0 ? new Vector2(-Math.Sign(d.x), 0) : axis == 1 ? new Vector2(0, -Math.Sign(d.y)) : -d;
				best = new RaycastHit2D { point = origin + d * near, normal = normal, distance = near, fraction = float.IsInfinity(distance) ? 0f : near / distance, collider = c };
			}
			return best;
		}
	}
}
