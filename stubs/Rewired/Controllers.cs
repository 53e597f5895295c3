// Stand-in for Rewired (not the real library): players, controllers and buttons kept in memory.
using System.Collections.Generic;

namespace Rewired
{
	public enum ControllerType
	{
		Keyboard,
		Joystick,
		Custom
	}

	public abstract class Controller
	{
		public int id { get; }
		public string name { get; }
		public ControllerType type { get; }

		protected Controller(int id, string name, ControllerType type)
		{
			this.id = id;
			this.name = name;
			this.type = type;
		}
	}

	/// <summary>A pad. Vibration levels are kept per motor (0 left, 1 right) for tests to read.</summary>
	public class Joystick : Controller
	{
		public readonly float[] vibrationLevels = new float[2];

		internal Joystick(int id, string name) : base(id, name, ControllerType.Joystick) { }

		public void SetVibration(int motorIndex, float motorLevel, float duration)
		{
			vibrationLevels[motorIndex] = motorLevel;
		}
	}

	/// <summary>A controller fed by code: each named button drives the player's action of the same name.</summary>
	public class CustomController : Controller
	{
		public readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();

		internal CustomController(int id, string name) : base(id, name, ControllerType.Custom) { }

		public void SetButtonValue(string name, bool value) => buttons[name] = value;
	}

	public class ControllerStatusChangedEventArgs : System.EventArgs
	{
		public string name { get; }
		public int controllerId { get; }
		public ControllerType controllerType { get; }

		public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
		{
			this.name = name;
			this.controllerId = controllerId;
			this.controllerType = controllerType;
		}
	}
}
