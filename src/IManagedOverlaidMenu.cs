/*
 * Contract for a menu overlaid on another; unlike IManagedMenu it has no pop callback.
 */
namespace DalviBex.Joggernauts
{
	public interface IManagedOverlaidMenu
	{
		SceneName GetSceneName();
		void GoBack();
		void Exit();
	}
}
