using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	/// The in-level pause menu. The options and modifiers overlays open over it and close back to it.
	public class MenuPause : Singleton<MenuPause>
	{
		public GameObject pauseScreen;

		public virtual void Show()
		{
			pauseScreen.SetActive(true);
		}

		public virtual void Hide()
		{
			pauseScreen.SetActive(false);
		}

		public virtual void ButtonPressedOptions()
		{
			JoggernautsSceneManager.PushOverlaidScene(SceneName.Menu040_options);
		}

		public virtual void ButtonPressedModifiers()
		{
			JoggernautsSceneManager.PushOverlaidScene(SceneName.Shared130_modifiers);
		}

		public virtual void OptionsScreenWantsClose()
		{
			JoggernautsSceneManager.PopAnyOverlaidScene();
		}

		public virtual void ModifiersScreenWantsClose()
		{
			JoggernautsSceneManager.PopAnyOverlaidScene();
		}

		/// The level reloads on a restart, so the pause menu goes away with it.
		public virtual void ModifiersDidClose(bool isRestarting)
		{
			if (isRestarting)
			{
				Hide();
			}
		}
	}
}
