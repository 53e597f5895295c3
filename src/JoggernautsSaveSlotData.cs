/*
 * One save slot holding story progress, options, character unlocks and modifiers, plus a cached
 * completion percentage. Level results come in through UpdateStoryWithLevelSaveData, which updates
 * the story totals first and then recomputes the percentage from them.
 */
using System;
using UnityEngine;

namespace DalviBex.Joggernauts {
    [Serializable]
    public class JoggernautsSaveSlotData {
	    private const float kLevelCompleteWeight = 1f;
	    private const float kBonusLevelCompleteWeight = 1f;
	    private const float kGoldTrophyWeight = 1f;
	    private const float kSecretTrophyWeight = 1f;

	    public bool hasCreatedSave;
	    public JoggernautsSaveStoryProgressData storyProgress;
	    public JoggernautsSaveOptionData options;
	    public JoggernautsSaveCharacterUnlockData characters;
	    public JoggernautsSaveModifiersData modifiers;
	    public int totalCompletePercent;
		
	    public JoggernautsSaveSlotData() {
		    storyProgress = new JoggernautsSaveStoryProgressData();
		    options = new JoggernautsSaveOptionData();
		    characters = new JoggernautsSaveCharacterUnlockData();
		    modifiers = new JoggernautsSaveModifiersData();
	    }

	    /// <summary>
	    /// Migration step: story data is always reconciled, and saves older than version 202 get
	    /// fresh default modifiers, replacing whatever was stored.
	    /// </summary>
	    public void Sanitize(int currentSaveVer, int expectedSaveVer) {
		    storyProgress.Sanitize(currentSaveVer, expectedSaveVer);

		    if (currentSaveVer < 202) {
			    modifiers = new JoggernautsSaveModifiersData();
		    }
	    }

		public void UpdateStoryWithLevelSaveData(JoggernautsLevelSaveData data) {
			storyProgress._UpdateWithLevelSaveData(data);
			UpdatePercentComplete();
		}
		
		/// <summary>
		/// World 3 is checked first, so a slot with both flags reports 3.
		/// </summary>
		public int GetWorldProgressAsInt() {
			if (storyProgress.hasUnlockedWorld3) {
				return 3;
			}

			if (storyProgress.hasUnlockedWorld2) {
				return 2;
			}

			return 1;
		}

	    protected void UpdatePercentComplete() {
		    // The extra 6 points stand for the six unlockable characters counted below.
		    var stats_total = (kLevelCompleteWeight * (float)JoggernautsStoryInfo.NumberOfLevels) +
		                      (kBonusLevelCompleteWeight * (float)JoggernautsStoryInfo.MaxBonusesInStory) +
		                      (kGoldTrophyWeight * (float)JoggernautsStoryInfo.MaxGoldTrophiesInStory) +
		                      (kSecretTrophyWeight * (float)JoggernautsStoryInfo.MaxSecretTrophiesInStory) +
		                      (6f);

		    var stats_curr = (storyProgress.totalLevelsCompleted) +
		                     (storyProgress.totalLevelBonusesCompleted) +
		                     (storyProgress.totalGoldTrophyCount) +
		                     (storyProgress.totalSecretTrophyCount) +
		                     (this.characters.hasUnlocked_Fish ? 1 : 0) +
		                     (this.characters.hasUnlocked_Gas ? 1 : 0) +
		                     (this.characters.hasUnlocked_Visor ? 1 : 0) +
		                     (this.characters.hasUnlocked_CmdrVideo ? 1 : 0) +
		                     (this.characters.hasUnlocked_EyeKart ? 1 : 0) +
		                     (this.characters.hasUnlocked_Whale ? 1 : 0);

		    // Float division, then truncation; e.g. 30 points of 120 gives 25, and 119 of 120
		    // gives 99, not 100.
		    this.totalCompletePercent = (int)((stats_curr / stats_total) * 100);
	    }
    }
}
