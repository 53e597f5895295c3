/*
 * Credits screen whose only behavior is Back: in Story mode it opens the story post-level scene,
 * and in any other mode it returns to mode select.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts {
	public class MenuCreditsManager : ManagedMenu<MenuCreditsManager>, IHandlesJoystickAssertFailure {
		public override void GoBack() {
			base.GoBack();
			
			if (MenuPersistentData.Instance.currentMode == GameMode.Story) {
				JoggernautsSceneManager.OpenStoryPostlevelScene();
			} else {
				JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Menu030_modeSelect);
			}
		}
	}
}
