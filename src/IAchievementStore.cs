/*
 * Contract for a store that loads achievements and records an unlock by AchName.
 */
namespace DalviBex.Joggernauts
{
	public interface IAchievementStore
	{
		void GetAchievements();
		void SaveUnlock(AchName achName);
	}
}
