using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	/// Plays the one background music event (FMOD) that menus and levels ask for.
	public class MusicManAger : PersistentSingleton<MusicManAger>
	{
		public static MusicManAger JogInstance { get { return Instance; } }

		/// Whether the playing music fades out when stopped.
		public bool AllowFadeout { get; set; }

		protected string _currentEvent;
		protected FMOD.Studio.EventInstance _music;

		/// The same event keeps playing; another one replaces it.
		public virtual void StartBackgroundMusicEvent(string fmodEvent)
		{
			if (fmodEvent == _currentEvent && _music.isValid())
			{
				return;
			}
			StopBackgroundMusic();
			if (string.IsNullOrEmpty(fmodEvent))
			{
				return;
			}
			_currentEvent = fmodEvent;
			_music = FMODUnity.RuntimeManager.CreateInstance(fmodEvent);
			_music.start();
		}

		public virtual void SetMusicParameter(string name, float value)
		{
			if (_music.isValid())
			{
				_music.setParameterValue(name, value);
			}
		}

		public virtual void StopBackgroundMusic()
		{
			_currentEvent = null;
			if (!_music.isValid())
			{
				return;
			}
			_music.stop(AllowFadeout ? FMOD.Studio.STOP_MODE.ALLOWFADEOUT : FMOD.Studio.STOP_MODE.IMMEDIATE);
			_music.release();
			_music.clearHandle();
		}
	}
}
