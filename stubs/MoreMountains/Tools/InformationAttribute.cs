// Stand-in for MoreMountains.Tools InformationAttribute (not the real library): an inspector note on a field, with no effect.
using System;
using UnityEngine;

namespace MoreMountains.Tools
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class InformationAttribute : PropertyAttribute
	{
		public enum InformationType { Error, Info, None, Warning }

		public InformationAttribute(string message, InformationType type, bool messageAfterProperty)
		{
		}
	}
}
