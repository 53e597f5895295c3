// Stand-in for UnityEngine's renderers, sprites, meshes and cameras (not the real engine): nothing is drawn, values are kept.
using System;

namespace UnityEngine
{
	public class Sprite : Object
	{
		public Rect rect;
		public Vector2 pivot;
		public float pixelsPerUnit = 100f;
		// Local box of the sprite in world units, around its pivot.
		public Bounds bounds => new Bounds((rect.size / 2f - pivot) / pixelsPerUnit, rect.size / pixelsPerUnit);
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
		public SpriteMaskInteraction maskInteraction;
		// World box: the sprite's box scaled and placed at the transform.
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return new Bounds(transform.position, Vector3.zero);
				Bounds b = sprite.bounds;
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position + Vector3.Scale(b.center, s), new Vector3(Math.Abs(b.size.x * s.x), Math.Abs(b.size.y * s.y), 0f));
			}
		}
	}

	public class SpriteMask : Renderer
	{
		public Sprite sprite;
		public bool isCustomRangeActive;
		public int frontSortingOrder, backSortingOrder;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];
		public int vertexCount => vertices.Length;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f, fieldOfView = 60f;
		public Color backgroundColor = Color.black;
		public Rect rect = new Rect(0, 0, 1, 1);
		float? _aspect;
		// The camera tagged MainCamera that is active and enabled.
		public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
		public int pixelWidth => (int)(Screen.width * rect.width);
		public int pixelHeight => (int)(Screen.height * rect.height);
		public float aspect
		{
			get => _aspect ?? (pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 16f / 9f);
			set => _aspect = value;
		}
		public void ResetAspect() { _aspect = null; }

		// Viewport (0..1) to world, for an unrotated camera looking down +z.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = orthographic ? orthographicSize : Math.Abs(v.z) * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f), w = h * aspect;
			Vector3 p = transform.position;
			return new Vector3(p.x + (v.x * 2f - 1f) * w, p.y + (v.y * 2f - 1f) * h, p.z + v.z);
		}
	}
}
