// Stand-in for Rewired (not the real library): players, controllers and buttons kept in memory.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rewired
{
	/// <summary>The input system. Input is sampled once per frame (see Sync); tests press buttons on
	/// a Player (PressButton / SetButton / SetAxis) and plug pads with controllers.ConnectJoystick.</summary>
	public static class ReInput
	{
		public const int SystemPlayerId = 9999999;
		public static bool isReady => true;
		public static PlayerHelper players { get; } = new PlayerHelper();
		public static ControllerHelper controllers { get; } = new ControllerHelper();
		public static event Action InputSourceUpdateEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		static int _lastFrame = int.MinValue;

		static ReInput()
		{
			UnityEngine.EngineLoop.BeforeUpdate += Sync;
		}

		/// <summary>Once per frame (keyed on Time.frameCount): raises InputSourceUpdateEvent, then every
		/// player samples its buttons. Runs from EngineLoop.BeforeUpdate and, failing that, on the first
		/// query of a frame.</summary>
		public static void Sync()
		{
			int frame = UnityEngine.Time.frameCount;
			if (frame == _lastFrame)
				return;
			_lastFrame = frame;
			InputSourceUpdateEvent?.Invoke();
			foreach (Player p in players.AllPlayers)
				p.Sample();
		}

		/// <summary>For tests: releases everything, unplugs every joystick and drops event subscribers.</summary>
		public static void Reset()
		{
			InputSourceUpdateEvent = null;
			ControllerConnectedEvent = ControllerPreDisconnectEvent = ControllerDisconnectedEvent = null;
			foreach (Player p in players.AllPlayers)
				p.ResetState();
			controllers.Joysticks.Clear();
			_lastFrame = int.MinValue;
		}

		internal static void Raise(Action<ControllerStatusChangedEventArgs> e, Controller c)
		{
			e?.Invoke(new ControllerStatusChangedEventArgs(c.name, c.id, c.type));
		}

		// Action ids by name: the [Rewired.Dev.ActionIdFieldInfo] constants the project declares.
		static readonly Dictionary<string, int> _actionIds = new Dictionary<string, int>();
		static int _scannedAssemblies;

		internal static int ActionId(string name)
		{
			if (_actionIds.TryGetValue(name, out int id))
				return id;
			Assembly[] all = AppDomain.CurrentDomain.GetAssemblies();
			if (all.Length != _scannedAssemblies)
			{
				_scannedAssemblies = all.Length;
				foreach (Assembly a in all)
				{
					if (a.IsDynamic || Array.Find(a.GetReferencedAssemblies(), r => r.Name == "Stubs") == null)
						continue;
					foreach (Type t in a.GetTypes())
						foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
							if (f.IsLiteral && f.FieldType == typeof(int) && f.IsDefined(typeof(Dev.ActionIdFieldInfo)))
								_actionIds[f.Name] = (int)f.GetRawConstantValue();
				}
			}
			return _actionIds.TryGetValue(name, out id) ? id : -1;
		}

		public class PlayerHelper
		{
			readonly List<Player> _players = new List<Player>();
			readonly List<Player> _all = new List<Player>();

			internal PlayerHelper()
			{
				_all.Add(SystemPlayer = new Player(SystemPlayerId, "SYSTEM"));
				for (int i = 0; i < 12; i++)
				{
					// 0-7 ordinary players Player1..Player8; 8-11 replay players with a custom controller
					Player p = new Player(i, i < 8 ? "Player" + (i + 1) : "Replay" + (i - 7));
					if (i >= 8)
						p.controllers.AddController(new CustomController(i - 8, "ReplayController" + (i - 7)), false);
					_players.Add(p);
					_all.Add(p);
				}
			}

			public Player SystemPlayer { get; }
			public IList<Player> Players => _players;
			public IList<Player> AllPlayers => _all;
			public int playerCount => _players.Count;
			public int allPlayerCount => _all.Count;
			public Player GetSystemPlayer() => SystemPlayer;
			public Player GetPlayer(int id) => _all.Find(p => p.id == id);
			public Player GetPlayer(string name) => _all.Find(p => p.name == name);
		}

		public class ControllerHelper
		{
			int _nextId;

			public IList<Joystick> Joysticks { get; } = new List<Joystick>();
			public int joystickCount => Joysticks.Count;

			/// <summary>For tests: plugs in a pad. It goes to the given player or else to the first of
			/// players 0-7 without one; ControllerConnectedEvent is raised.</summary>
			public Joystick ConnectJoystick(string name = "Xbox Controller", int playerId = -1)
			{
				Joystick j = new Joystick(_nextId++, name);
				Joysticks.Add(j);
				foreach (Player p in players.Players)
					if (playerId >= 0 ? p.id == playerId : p.id < 8 && p.controllers.joystickCount == 0)
					{
						p.controllers.AddController(j, true);
						break;
					}
				Raise(ControllerConnectedEvent, j);
				return j;
			}

			/// <summary>For tests: unplugs a pad (PreDisconnect, removal from its player, Disconnected).</summary>
			public void DisconnectJoystick(Joystick j)
			{
				Raise(ControllerPreDisconnectEvent, j);
				foreach (Player p in players.AllPlayers)
					p.controllers.RemoveController(j);
				Joysticks.Remove(j);
				Raise(ControllerDisconnectedEvent, j);
			}
		}
	}
}
