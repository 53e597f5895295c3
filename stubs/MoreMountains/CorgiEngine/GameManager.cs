// Stand-in for the Corgi Engine's GameManager (not the real library): pause state and a time scale that is saved and restored.
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class GameManager : PersistentSingleton<GameManager>
	{
		public bool Paused { get; set; }

		/// the time scale that ResetTimeScale goes back to
		protected float _savedTimeScale = 1f;

		/// Saves the current time scale, then sets the new one.
		public virtual void SetTimeScale(float newTimeScale)
		{
			_savedTimeScale = Time.timeScale;
			Time.timeScale = newTimeScale;
		}

		public virtual void ResetTimeScale()
		{
			Time.timeScale = _savedTimeScale;
		}

		public virtual void Pause() { }

		public virtual void UnPause() { }
	}
}
