// Stand-in for MoreMountains.Tools InformationAttribute (not the real library): an inspector note on a field, kept as text.
using System;
using UnityEngine;

namespace MoreMountains.Tools
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class InformationAttribute : PropertyAttribute
	{
		public enum InformationType { Error, Info, None, Warning }

		public string Message;
		public InformationType Type;
		public bool MessageAfterProperty;

		public InformationAttribute(string message, InformationType type, bool messageAfterProperty)
		{
			Message = message;
			Type = type;
			MessageAfterProperty = messageAfterProperty;
		}
	}
}
