// Stand-in for UnityEngine's inspector and component attributes (not the real engine): markers with no effect.
using System;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public sealed class DisallowMultipleComponent : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }
	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		/// <summary>
		/// These constructors discard their arguments, whereas Unity's Header, Range and Space
		/// attributes keep them in the header, min, max and height fields.
		/// </summary>
		public HeaderAttribute(string header) { }
	}

	public class RangeAttribute : PropertyAttribute
	{
		public RangeAttribute(float min, float max) { }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SpaceAttribute : PropertyAttribute
	{
		public SpaceAttribute(float height) { }
	}

	public class TextAreaAttribute : PropertyAttribute { }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent) { }
	}

	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
