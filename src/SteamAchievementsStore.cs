/*
 * Reads and writes Steam achievements. GetAchievements copies the unlocked state of every AchName
 * into Achievements.achievements. SaveUnlock sets one achievement and flags SteamManager to store
 * it on its next Update. Both return early until Steam is initialized and stats have been
 * received.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

namespace DalviBex.Joggernauts
{
	public class SteamAchievementsStore : IAchievementStore {

		public void GetAchievements() {
			if (!SteamManager.Initialized || !SteamManager.Instance.StatsValid)
				return;

			List<AchName> achievementNames = new List<AchName>((AchName[])Enum.GetValues(typeof(AchName)));
			for (int i=0; i<achievementNames.Count; i++) {
				Achievement ach = new Achievement(achievementNames[i]);
				// The enum member name is used as the Steam achievement API name; entries that
				// fail are only logged and keep their old value.
				bool success = SteamUserStats.GetAchievement(ach.achName.ToString(), out ach.achieved);

				if (success) {
					Achievements.achievements[ach.achName] = ach;
				} else {
					Debug.LogWarning("GetAchievements() failed for Achievement " + ach.achName);
				}
			}
		}

		public void SaveUnlock(AchName achName) {
			if (!SteamManager.Initialized || !SteamManager.Instance.StatsValid)
				return;

			SteamUserStats.SetAchievement(achName.ToString());
            SteamManager.Instance.NeedsStoreStats = true;
		}

	}
}
