/*
 * Contract for a menu scene that can go back, exit, and react when an overlaid menu is popped.
 */
namespace DalviBex.Joggernauts
{
	public interface IManagedMenu
	{
		SceneName GetSceneName();
		void GoBack();
		void Exit();
		void OnPopOverlaid(IManagedOverlaidMenu overlaidMenu);
	}
}
