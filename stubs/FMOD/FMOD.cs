// Stand-in for FMOD Studio (not the real library): no sound; event instances and buses keep their state.
using System.Collections.Generic;

namespace FMOD
{
	public enum RESULT
	{
		OK,
		ERR_INVALID_HANDLE
	}
}

namespace FMOD.Studio
{
	public enum PLAYBACK_STATE
	{
		PLAYING,
		STOPPED
	}

	public enum STOP_MODE
	{
		ALLOWFADEOUT,
		IMMEDIATE
	}

	/// <summary>What one event instance is doing; tests read it through EventInstance.State.</summary>
	public class EventState
	{
		public string path;
		public PLAYBACK_STATE playbackState = PLAYBACK_STATE.STOPPED;
		public int startCount;
		public bool released;
		public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
	}

	/// <summary>A handle: the default value is invalid, as in FMOD.</summary>
	public struct EventInstance
	{
		public EventState State { get; private set; }

		internal EventInstance(string path)
		{
			State = new EventState { path = path };
		}

		public bool isValid() => State != null && !State.released;

		RESULT Do(System.Action<EventState> action)
		{
			if (!isValid())
				return RESULT.ERR_INVALID_HANDLE;
			action(State);
			return RESULT.OK;
		}

		public RESULT start() => Do(s => { s.playbackState = PLAYBACK_STATE.PLAYING; s.startCount++; });
		public RESULT stop(STOP_MODE mode) => Do(s => s.playbackState = PLAYBACK_STATE.STOPPED);
		public RESULT release() => Do(s => s.released = true);
		public RESULT setParameterValue(string name, float value) => Do(s => s.parameters[name] = value);
		public void clearHandle() => State = null;

		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			state = isValid() ? State.playbackState : PLAYBACK_STATE.STOPPED;
			return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}
	}

	public struct Bus
	{
		readonly float[] _volume;

		internal Bus(float[] volume)
		{
			_volume = volume;
		}

		public RESULT setVolume(float volume)
		{
			_volume[0] = volume;
			return RESULT.OK;
		}

		public RESULT getVolume(out float volume, out float finalvolume)
		{
			volume = finalvolume = _volume[0];
			return RESULT.OK;
		}
	}
}
