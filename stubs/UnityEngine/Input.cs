// Stand-in for UnityEngine's Input and Cursor (not the real engine): keys are up unless a test presses them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
	}

	public static class Cursor
	{
		public static bool visible = true;
	}

	public static class Input
	{
		// Held keys by Unity key name, with the frame each was pressed in.
		static readonly Dictionary<string, int> _down = new Dictionary<string, int>();

		static string Name(KeyCode k)
		{
			if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return ((int)(k - KeyCode.Alpha0)).ToString();
			switch (k)
			{
				case KeyCode.UpArrow: return "up";
				case KeyCode.DownArrow: return "down";
				case KeyCode.LeftArrow: return "left";
				case KeyCode.RightArrow: return "right";
				default: return k.ToString().ToLowerInvariant();
			}
		}

		// Test side: press or release a key from this frame on.
		public static void SetKey(string name, bool held)
		{
			if (!held) _down.Remove(name);
			else if (!_down.ContainsKey(name)) _down[name] = Time.frameCount;
		}
		public static void SetKey(KeyCode key, bool held) => SetKey(Name(key), held);

		public static bool GetKey(string name) => _down.ContainsKey(name);
		public static bool GetKeyDown(string name) => _down.TryGetValue(name, out int f) && f == Time.frameCount;
		public static bool GetKey(KeyCode key) => GetKey(Name(key));
		public static bool GetKeyDown(KeyCode key) => GetKeyDown(Name(key));
	}
}
