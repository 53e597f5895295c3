using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts
{
	/// The level's HUD: hearts, orbs, trophies, level ending and the user pause menu.
	public class JoggernautsGUIManager : GUIManager
	{
		public HeartsHUD heartsHUD;
		public OrbsHUD orbsHUD;
		public TrophiesHUD trophiesHUD;
		public GUILevelEnding GUILevelEnding;
		public CanvasGroup hudGroup;

		public JoggernautsLevelManager LevelManager { get; protected set; }

		protected override void Awake()
		{
			base.Awake();
			// Registers before the level manager's Start uses it.
			LevelManager = JoggernautsLevelManager.GetInstanceInSameSceneAs(gameObject);
			LevelManager.JogGUIManager = this;
		}

		public virtual void ShowUserPause()
		{
			MenuPause.Instance.Show();
		}

		public virtual void HideUserPause()
		{
			MenuPause.Instance.Hide();
		}

		public virtual void FadeOutHUD(float duration)
		{
			StartCoroutine(MMFade.FadeCanvasGroup(hudGroup, duration, 0f));
		}

		public virtual void FadeInHUD(float duration)
		{
			StartCoroutine(MMFade.FadeCanvasGroup(hudGroup, duration, 1f));
		}
	}
}
