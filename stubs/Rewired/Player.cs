// Stand-in for Rewired (not the real library): players, controllers and buttons kept in memory.
using System.Collections.Generic;

namespace Rewired
{
	/// <summary>A player: action values sampled once per frame from what the host set (held values,
	/// one-frame presses) and from the named buttons of its custom controllers.</summary>
	public class Player
	{
		public int id { get; }
		public string name { get; }
		public ControllerHelper controllers { get; }

		Dictionary<int, float> _cur = new Dictionary<int, float>(), _prev = new Dictionary<int, float>();
		readonly Dictionary<int, float> _held = new Dictionary<int, float>(), _taps = new Dictionary<int, float>();

		internal Player(int id, string name)
		{
			this.id = id;
			this.name = name;
			controllers = new ControllerHelper();
		}

		float Value(int action, bool previous = false)
		{
			ReInput.Sync();
			return (previous ? _prev : _cur).TryGetValue(action, out float v) ? v : 0f;
		}

		public bool GetButton(int action) => Value(action) > 0f;
		public bool GetButton(string action) => GetButton(ReInput.ActionId(action));
		public bool GetButtonDown(int action) => Value(action) > 0f && Value(action, true) <= 0f;
		public bool GetButtonDown(string action) => GetButtonDown(ReInput.ActionId(action));
		public bool GetNegativeButtonDown(int action) => Value(action) < 0f && Value(action, true) >= 0f;
		public float GetAxis(int action) => Value(action);
		public float GetAxis(string action) => GetAxis(ReInput.ActionId(action));

		public void SetVibration(int motorIndex, float motorLevel, float duration)
		{
			foreach (Joystick j in controllers.Joysticks)
				j.SetVibration(motorIndex, motorLevel, duration);
		}

		/// <summary>For tests: the action is pressed (value, default 1; -1 for the negative side) in the
		/// next frame only, so GetButtonDown is true in that frame.</summary>
		public void PressButton(int action, float value = 1f) => _taps[action] = value;
		public void PressButton(string action, float value = 1f) => PressButton(ReInput.ActionId(action), value);
		/// <summary>For tests: holds (or releases) the action from the next frame on.</summary>
		public void SetButton(int action, bool down) => SetAxis(action, down ? 1f : 0f);
		public void SetButton(string action, bool down) => SetButton(ReInput.ActionId(action), down);
		public void SetAxis(int action, float value) => _held[action] = value;
		public void SetAxis(string action, float value) => SetAxis(ReInput.ActionId(action), value);

		internal void Sample()
		{
			(_prev, _cur) = (_cur, _prev);
			_cur.Clear();
			foreach (KeyValuePair<int, float> kv in _held)
				_cur[kv.Key] = kv.Value;
			foreach (KeyValuePair<int, float> kv in _taps)
				_cur[kv.Key] = kv.Value;
			_taps.Clear();
			foreach (CustomController c in controllers.CustomControllers)
				foreach (KeyValuePair<string, bool> b in c.buttons)
					if (b.Value)
						_cur[ReInput.ActionId(b.Key)] = 1f;
		}

		internal void ResetState()
		{
			_cur.Clear();
			_prev.Clear();
			_held.Clear();
			_taps.Clear();
			controllers.Joysticks.Clear();
			foreach (CustomController c in controllers.CustomControllers)
				c.buttons.Clear();
		}

		public class ControllerHelper
		{
			public IList<Joystick> Joysticks { get; } = new List<Joystick>();
			public IList<CustomController> CustomControllers { get; } = new List<CustomController>();
			public int joystickCount => Joysticks.Count;
			public MapHelper maps { get; } = new MapHelper();

			public void AddController(Controller controller, bool removeFromOtherPlayers)
			{
				if (removeFromOtherPlayers)
					foreach (Player p in ReInput.players.AllPlayers)
						p.controllers.RemoveController(controller);
				if (controller is Joystick j && !Joysticks.Contains(j))
					Joysticks.Add(j);
				else if (controller is CustomController c && !CustomControllers.Contains(c))
					CustomControllers.Add(c);
			}

			public void RemoveController(Controller controller)
			{
				if (controller is Joystick j)
					Joysticks.Remove(j);
				else if (controller is CustomController c)
					CustomControllers.Remove(c);
			}

			/// <summary>Controller maps: every action is always mapped, so switching maps changes nothing.</summary>
			public class MapHelper
			{
				public void SetMapsEnabled(bool state, string categoryName)
				{
				}

				public void SetMapsEnabled(bool state, string categoryName, string layoutName)
				{
				}
			}
		}
	}
}
