// Stand-in for the FMOD Unity integration (not the real library): no sound; what is played is listed.
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class EventRefAttribute : System.Attribute
	{
	}

	public class StudioEventEmitter : MonoBehaviour
	{
	}

	/// <summary>Tests read OneShots (event paths played, in order), Instances (every created
	/// instance) and buses through GetBus(path).getVolume; Reset clears them.</summary>
	public static class RuntimeManager
	{
		public static readonly List<string> OneShots = new List<string>();
		public static readonly List<EventInstance> Instances = new List<EventInstance>();
		static readonly Dictionary<string, float[]> _buses = new Dictionary<string, float[]>();

		public static void PlayOneShot(string path, Vector3 position = default)
		{
			OneShots.Add(path);
		}

		public static EventInstance CreateInstance(string path)
		{
			EventInstance instance = new EventInstance(path);
			Instances.Add(instance);
			return instance;
		}

		public static Bus GetBus(string path)
		{
			if (!_buses.TryGetValue(path, out float[] volume))
				_buses[path] = volume = new float[] { 1f };
			return new Bus(volume);
		}

		public static void Reset()
		{
			OneShots.Clear();
			Instances.Clear();
			_buses.Clear();
		}
	}
}
