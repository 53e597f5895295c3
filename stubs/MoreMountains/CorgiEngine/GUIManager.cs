// Stand-in for the Corgi Engine's GUIManager (not the real library): the level name text and the fader image.
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace MoreMountains.CorgiEngine
{
	public class GUIManager : Singleton<GUIManager>
	{
		public Image Fader;
		public Text LevelText;

		public virtual void SetLevelName(string name)
		{
			if (LevelText != null)
			{
				LevelText.text = name;
			}
		}

		/// Fades the fader to black (state true) or to clear over duration.
		public virtual void FaderOn(bool state, float duration)
		{
			if (Fader == null)
			{
				return;
			}
			Fader.gameObject.SetActive(true);
			StartCoroutine(MMFade.FadeImage(Fader, duration, state ? new Color(0, 0, 0, 1f) : new Color(0, 0, 0, 0f)));
		}
	}
}
