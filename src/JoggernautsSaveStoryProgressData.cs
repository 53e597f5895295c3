/*
 * Story progress for one slot: flags, orb count, overall and per-world totals, and one save record
 * per level known to JoggernautsStoryInfo, with only W1_0100 unlocked at the start.
 * _UpdateWithLevelSaveData stores a level result, applies its unlocks, recounts level, bonus and
 * trophy totals and raises Stats. Sanitize reconciles loaded records with the current level list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalviBex.Joggernauts {
	[Serializable]
	public class JoggernautsSaveStoryProgressData {
		public int orbs;

		public LevelID lastPlayedLevel = LevelID.None;
		public bool hasSeenIntro;
		public bool hasSeenOutro;
		public bool hasSeenCoachModifiersTip;
		public bool needsToShowModifiersAlert;

		public bool hasUnlockedWorld2;
		public bool hasUnlockedWorld3;
		public bool hasUnlockedSecretTrophies;

		public bool hasHeardHalfTrophiesJoke;

		public int totalGoldTrophyCount;
		public int totalSecretTrophyCount;

		public int totalLevelsCompleted;
		public int totalLevelBonusesCompleted;

		public int world1GoldTrophyCount;
		public int world1SecretTrophyCount;
		public int world2GoldTrophyCount;
		public int world2SecretTrophyCount;
		public int world3GoldTrophyCount;
		public int world3SecretTrophyCount;

		public JoggernautsLevelSaveData[] levelSaves;

		public JoggernautsSaveStoryProgressData() {
			// Each new progress object gets one record per known level, in AllLevelIDs order.
			levelSaves = DefaultLevelSaves();
		}

		private JoggernautsLevelSaveData[] DefaultLevelSaves() {
			var identifiers = JoggernautsStoryInfo.AllLevelIDs();

			var ret_val = new JoggernautsLevelSaveData[identifiers.Length];
			for (var i = 0; i < identifiers.Length; i++) {
				ret_val[i] = new JoggernautsLevelSaveData();
				ret_val[i].identifier = identifiers[i];

				if (ret_val[i].identifier == LevelID.W1_0100) {
					ret_val[i].didUnlockLevel = true;
				}
			}

			return ret_val;
		}

		public bool HasAllGoldTrophies { get {
			// Exact equality, so this stays false until every gold trophy is counted.
			return (totalGoldTrophyCount == JoggernautsStoryInfo.MaxGoldTrophiesInStory);
		} }

		public bool HasAllSecretTrophies { get {
			// Also needs the unlock flag; the count alone is not enough.
			return hasUnlockedSecretTrophies && (totalSecretTrophyCount == JoggernautsStoryInfo.MaxSecretTrophiesInStory);
		} }

		public void Sanitize(int currentSaveVer, int expectedSaveVer) {
			// Builds a fresh record list in the current level order, then copies in each loaded
			// record with a matching identifier. Levels new to the list keep defaults, records for
			// levels no longer listed are dropped, and if loaded records share an identifier the
			// last one wins.
			var defaultData = DefaultLevelSaves();
			if (levelSaves == null) {
				// A missing array gets defaults and returns before the version check below runs.
				levelSaves = defaultData;
				return;
			}

			// We clamp any new level data here....
			for (var i = 0; i < defaultData.Length; i++) {
				for (var j = 0; j < levelSaves.Length; j++) {
					if (defaultData[i].identifier == levelSaves[j].identifier) {
						defaultData[i] = levelSaves[j];
					}
				}
			}
			
			// Saves older than version 203 restart lastPlayedLevel at W1_0100.
			if (currentSaveVer < 203) {
				lastPlayedLevel = LevelID.W1_0100;
			}

			levelSaves = defaultData;
		}

		/// <summary>
		/// Gathers the unlock lists of every completed level and marks those levels unlocked; it
		/// never relocks a level, and duplicates in the list do no harm.
		/// </summary>
		public void CheckLevelUnlocks() {
			var unlocksList = new List<LevelID>();

			for (var i = 0; i < levelSaves.Length; i++) {
				if (levelSaves[i].didCompleteLevel == true) {
					var unlocked = JoggernautsStoryInfo.LevelLookup[levelSaves[i].identifier].unlocksOnComplete;
					unlocksList.AddRange(unlocked);
				}
			}

			for (var i = 0; i < levelSaves.Length; i++) {
				if (levelSaves[i].didUnlockLevel == false) {
					if (unlocksList.Contains(levelSaves[i].identifier)) {
						levelSaves[i].didUnlockLevel = true;
					}
				}
			}
		}

		/// <summary>
		/// Linear search by identifier; when no record matches, it logs an error and returns null.
		/// </summary>
		public JoggernautsLevelSaveData GetSaveDataForLevel(LevelID level) {
			JoggernautsLevelSaveData ret_val = null;

			for (var i = 0; i < levelSaves.Length; i++) {
				if (levelSaves[i].identifier == level) {
					ret_val = levelSaves[i];
					break;
				}
			}

			if (ret_val == null) {
				Debug.LogError("data not found in GetSaveDataForLevel()");
			}

			return ret_val;
		}

		public void _UpdateWithLevelSaveData(JoggernautsLevelSaveData data) {
			// Totals are reset here and recounted over every record in the same pass that stores
			// data and applies unlocks.
			totalLevelsCompleted = 0;
			totalLevelBonusesCompleted = 0;

			// Unlocks come from the incoming level's own list, whether or not data marks it
			// completed.
			var unlocks = JoggernautsStoryInfo.LevelLookup[data.identifier].unlocksOnComplete;

			for (var i = 0; i < levelSaves.Length; i++) {
				if (levelSaves[i].identifier == data.identifier) {
					// The matching record becomes the passed object itself, not a copy; other
					// records named in the unlock list are marked unlocked.
					levelSaves[i] = data;
				} else if (unlocks.Contains(levelSaves[i].identifier)) {
					levelSaves[i].didUnlockLevel = true;
				}

				if (levelSaves[i].didCompleteLevel == true) {
					totalLevelsCompleted += 1;
				}

				if (levelSaves[i].didCompleteBonusLevel == true) {
					totalLevelBonusesCompleted += 1;
				}
			}

			// World flags are set only when this level's unlock list names the first level of
			// world 2 or 3, and they are never cleared here.
			var world2 = JoggernautsStoryInfo.WorldLookup[WorldID.World2].GetFirstLevel();
			var world3 = JoggernautsStoryInfo.WorldLookup[WorldID.World3].GetFirstLevel();
			for (var i = 0; i < unlocks.Count; i++) {
				if (unlocks[i] == world2.identifier) {
					hasUnlockedWorld2 = true;
				} else if (unlocks[i] == world3.identifier) {
					hasUnlockedWorld3 = true;
				}
			}

			// Trophy counts are recounted before HasAllGoldTrophies is read, since that property
			// uses the total.
			UpdateTrophyCounts();

			if (HasAllGoldTrophies == true) {
				hasUnlockedSecretTrophies = true;
			}

			// Runs last so Stats sees the final totals.
			CheckLevelBasedStats();
		}

		/// <summary>
		/// Each level has two gold and two secret flags, so it adds 0 to 2 to each count; e.g. gold
		/// 1 and secret 2 set adds one gold and one secret to its world and to the totals.
		/// </summary>
		protected void UpdateTrophyCounts() {
			this.world1GoldTrophyCount = 0;
			this.world1SecretTrophyCount = 0;
			this.world2GoldTrophyCount = 0;
			this.world2SecretTrophyCount = 0;
			this.world3GoldTrophyCount = 0;
			this.world3SecretTrophyCount = 0;
			this.totalGoldTrophyCount = 0;
			this.totalSecretTrophyCount = 0;

			for (var i = 0; i < levelSaves.Length; i++) {
				var curLevelGold = 0;
				var curLevelSecret = 0;

				if (levelSaves[i].didCompleteWithGoldTrophy1 == true) {
					curLevelGold += 1;
				}
				if (levelSaves[i].didCompleteWithGoldTrophy2 == true) {
					curLevelGold += 1;
				}

				if (levelSaves[i].didCompleteWithSecretTrophy1 == true) {
					curLevelSecret += 1;
				}
				if (levelSaves[i].didCompleteWithSecretTrophy2 == true) {
					curLevelSecret += 1;
				}

				totalGoldTrophyCount += curLevelGold;
				totalSecretTrophyCount += curLevelSecret;

				var curLevel = JoggernautsStoryInfo.LevelLookup[levelSaves[i].identifier];
				// A level whose world is not 1, 2 or 3 still counts toward the totals but toward
				// no world.
				switch (curLevel.worldIdentifier) {
					case WorldID.World1:
						this.world1GoldTrophyCount += curLevelGold;
						this.world1SecretTrophyCount += curLevelSecret;
						break;
					case WorldID.World2:
						this.world2GoldTrophyCount += curLevelGold;
						this.world2SecretTrophyCount += curLevelSecret;
						break;
					case WorldID.World3:
						this.world3GoldTrophyCount += curLevelGold;
						this.world3SecretTrophyCount += curLevelSecret;
						break;
				}
			}
		}

		/// <summary>
		/// Each stat only rises: a stored value is replaced only when the total exceeds it, and a
		/// stat with no stored value stays unset. Secret trophies go to num_glow_trophies.
		/// </summary>
		protected void CheckLevelBasedStats() {
			var levelsCompleteStored = Stats.GetInt(StatName.num_levels_complete);
			if ((levelsCompleteStored.HasValue) && (totalLevelsCompleted > levelsCompleteStored.Value)) {
				Stats.SetInt(StatName.num_levels_complete, totalLevelsCompleted);
			}

			var bonusCompletedStored = Stats.GetInt(StatName.num_bonus_complete);
			if ((bonusCompletedStored.HasValue) && (totalLevelBonusesCompleted > bonusCompletedStored.Value)) {
				Stats.SetInt(StatName.num_bonus_complete, totalLevelBonusesCompleted);
			}

			var goldTrophyStored = Stats.GetInt(StatName.num_gold_trophies);
			if ((goldTrophyStored.HasValue) && (totalGoldTrophyCount > goldTrophyStored.Value)) {
				Stats.SetInt(StatName.num_gold_trophies, totalGoldTrophyCount);
			}

			var secretTrophyStored = Stats.GetInt(StatName.num_glow_trophies);
			if ((secretTrophyStored.HasValue) && (totalSecretTrophyCount > secretTrophyStored.Value)) {
				Stats.SetInt(StatName.num_glow_trophies, totalSecretTrophyCount);
			}
		}
	}

	/// <summary>
	/// Per-level record; identifier links it to JoggernautsStoryInfo, and Sanitize and the lookups
	/// match on it.
	/// </summary>
	[Serializable]
	public class JoggernautsLevelSaveData {
		public bool didUnlockLevel;
		public bool didCompleteLevel;
		public bool didCompleteWithoutTeamDeath;
		public bool didCompleteWithGoldTrophy1;
		public bool didCompleteWithGoldTrophy2;
		public bool didCompleteWithSecretTrophy1;
		public bool didCompleteWithSecretTrophy2;
		public bool didCompleteBonusLevel;

		public int totalNumberOfTeamDeaths;

		public LevelID identifier = LevelID.None;
	}
}
