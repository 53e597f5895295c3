/*
 * Keeps each achievement's unlock state in one shared static dictionary keyed by name. Unlock
 * marks an entry achieved once and, if a store is set, passes it to that store.
 */
using System.Collections.Generic;

namespace DalviBex.Joggernauts
{
	public class Achievement
	{
		public AchName achName;
		public bool achieved;

		public Achievement(AchName achName, bool achieved = false)
		{
			this.achName = achName;
			this.achieved = achieved;
		}
	}

	public static class Achievements
	{
		public static IAchievementStore achievementStore;

		public static void Unlock(AchName achName)
		{
			Achievement achievement;
			// Names missing from the dictionary are ignored, so entries must be added before
			// Unlock has any effect.
			if (achievements.TryGetValue(achName, out achievement))
			{
				if(achievement.achieved)
				{
					// already unlocked! so don't do anything!
					return;
				}
				achievement.achieved = true;
				if(achievementStore != null)
				{
					achievementStore.SaveUnlock(achievement.achName);
				}
			}
		}

		public static Dictionary<AchName, Achievement> achievements = new Dictionary<AchName, Achievement>();

	}


} // end namespace
