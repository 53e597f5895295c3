/*
 * Deck choice menu: back takes the ship to the characters scene. A deck button stores its index,
 * then loads that deck's current level through the loading screen.
 */
using MoreMountains.Tools;

namespace DalviBex.Joggernauts {
	public class MenuDeckManager : ManagedMenu<MenuDeckManager>, IHandlesJoystickAssertFailure {
		public override void GoBack() {
			base.GoBack();
			
			JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Shared120_characters);
		}
		
		public void ButtonPressedDeck(int index) {
			JoggernautsDeckData.Instance.SelectDeckIndex(index);
			JoggernautsSceneManager.NavigateToLevelWithIdentifier(JoggernautsDeckData.Instance.CurrentLevelID());
		}
	}
}
