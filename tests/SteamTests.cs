/*
 * Checks that achievements and stats are read from SteamUserStats when Steam starts, that later
 * changes are written back with one store per frame, and that completed-level counts are only ever
 * raised.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using Xunit;

namespace DalviBex.Joggernauts.Tests
{
	public class SteamTests : EngineTest
	{
		[Fact]
		public void UnlocksAndStatsReachSteamOnceStatsAreReceived()
		{
			SteamUserStats.StoredAchievements.Add("ach_beat_tutorial");
			SteamUserStats.StoredStats["num_gold_trophies"] = 3;
			// Stats are received on start, so values stored earlier are visible right away.
			StartSteam();
			Assert.Equal(3, Stats.GetInt(StatName.num_gold_trophies));
			Assert.True(Achievements.achievements[AchName.ach_beat_tutorial].achieved);

			Achievements.Unlock(AchName.ach_two_player);
			Achievements.Unlock(AchName.ach_beat_tutorial); // already achieved: not set again
			Stats.SetInt(StatName.num_levels_complete, 5);
			// Two frames let the pending changes reach Steam.
			EngineLoop.Frames(2);

			Assert.Equal(new List<string> { "ach_two_player" }, SteamUserStats.SetAchievementCalls);
			Assert.Contains("ach_two_player", SteamUserStats.StoredAchievements);
			Assert.Equal(5, SteamUserStats.StoredStats["num_levels_complete"]);
			Assert.Equal(3, SteamUserStats.StoredStats["num_gold_trophies"]);
			Assert.Equal(1, SteamUserStats.StoreCount); // changes in one frame are stored together
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void CompletedLevelsRaiseSteamStatsButNeverLowerThem()
		{
			new GameObject("JoggernautsStoryInfo").AddComponent<JoggernautsStoryInfo>();
			SteamUserStats.StoredStats["num_levels_complete"] = 10;
			StartSteam();

			MenuPersistentData data = MenuPersistentData.Instance;
			data.SetupForSaveSlotAtIndex(0);
			data.SetupLevelSaveDataForLevel(LevelID.W1_0100);
			// Completing W1_0100 is expected to add one to the bonus count and leave the stored
			// level count of 10 as it is, since the lower local count is not written.
			data.CompleteCurrentLevelSave(true, 0, false, false, false, false, CharacterID.C_None);
			EngineLoop.Frames(2);

			Assert.Equal(10, SteamUserStats.StoredStats["num_levels_complete"]);
			Assert.Equal(1, SteamUserStats.StoredStats["num_bonus_complete"]);
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
