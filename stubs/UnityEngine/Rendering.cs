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
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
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
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f, fieldOfView = 60f;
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
	}
}
