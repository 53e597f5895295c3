using UnityEngine.UI;

namespace DalviBex.Joggernauts
{
	public static class ButtonUtility
	{
		// A button with navigation mode None can't be reached by joystick or keyboard navigation.
		public static void TurnOffNavForButton(Button button)
		{
			Navigation nav = button.navigation;
			nav.mode = Navigation.Mode.None;
			button.navigation = nav;
		}
	}
}
