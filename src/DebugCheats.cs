/*
 * Debug-build-only helpers that rewrite the active save slot's story progress so that particular
 * unlock moments can be reached quickly. MajorlyRigSaveSlot walks every level save and marks each
 * one complete, with trophy arguments chosen by its four flags. It then marks the intro as
 * watched, and also the outro unless the last level is left open. SetupToTestWorld2Unlock does the
 * same for World1 levels only. Both do nothing outside a debug build or when the slot has no
 * created save.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	public class DebugCheats : MonoBehaviour
	{

		public static void MajorlyRigSaveSlot(bool needsToCompleteLastGameLevel, bool needsToGetTwoMoreGold, bool needsToGetOneMoreGlowtonium, bool needsToCompleteOneMoreBonus)
		{
			if (!Debug.isDebugBuild)
				return;

			// Flag pairs that the logged messages say cannot happen in play are rejected, and the
			// save is left unchanged.
			if (needsToCompleteLastGameLevel && needsToGetOneMoreGlowtonium)
			{
				Debug.LogError("It is not possible to get any glowtonium trophies before first beating the last level of the game");
				return;
			}
			if (needsToGetTwoMoreGold && needsToGetOneMoreGlowtonium)
			{
				Debug.LogError("It is not possible to get any glowtonium trophies before first getting all gold");
				return;
			}
			if (!MenuPersistentData.Instance.SaveSlotData.hasCreatedSave)
				return;

			JoggernautsSaveStoryProgressData storyProgressData = MenuPersistentData.Instance.SaveSlotData.storyProgress;
			JoggernautsLevelSaveData[] levelSaves = storyProgressData.levelSaves;

			// When needsToCompleteLastGameLevel is false this becomes W1_0101, which only matters
			// in the flag-gated comparisons below. For example, with needsToGetTwoMoreGold set,
			// W1_0101 gets false for the third argument if it has trophyStoryLevel set, while
			// other such levels get true.
			LevelID lastLevelOfGame = needsToCompleteLastGameLevel ? LevelID.W3_0306 : LevelID.W1_0101;

			for (int i = 0; i < levelSaves.Length; i++)
			{
				// Leaves the last level's save untouched, so that level still has to be completed.
				if (needsToCompleteLastGameLevel && levelSaves[i].identifier == lastLevelOfGame) {
					continue;
				}

				Level level = JoggernautsStoryInfo.LevelLookup[levelSaves[i].identifier];
				bool isBonusLevel = level.trophyStoryLevel;
				// CompleteCurrentLevelSave takes no level identifier, so it relies on this call
				// just before it to point at levelSaves[i].
				MenuPersistentData.Instance.SetupLevelSaveDataForLevel(levelSaves[i].identifier);
				MenuPersistentData.Instance.CompleteCurrentLevelSave(
					 isBonusLevel && needsToCompleteOneMoreBonus	? (levelSaves[i].identifier == lastLevelOfGame ? false : true)	: false,
					0,
					(isBonusLevel ? (needsToGetTwoMoreGold			? (levelSaves[i].identifier == lastLevelOfGame ? false : true)	: true) : false)		? true	: false,
					 isBonusLevel																	? true	: false,
					(isBonusLevel && needsToGetOneMoreGlowtonium	? (levelSaves[i].identifier == lastLevelOfGame ? false : true)	: false)	? true	: false,
					 isBonusLevel && needsToGetOneMoreGlowtonium										? true	: false,
					CharacterID.C_None
				);
			}
			MenuPersistentData.Instance.SetIntroWatched();
			// The outro is marked watched only when the last level was completed above.
			if (!needsToCompleteLastGameLevel)
			{
				MenuPersistentData.Instance.SetOutroWatched();
			}
		}

		public static void SetupToTestWorld2Unlock()
		{
			if (!Debug.isDebugBuild)
				return;
			if (!MenuPersistentData.Instance.SaveSlotData.hasCreatedSave)
				return;

			JoggernautsSaveStoryProgressData storyProgressData = MenuPersistentData.Instance.SaveSlotData.storyProgress;
			JoggernautsLevelSaveData[] levelSaves = storyProgressData.levelSaves;

			for (int i = 0; i < levelSaves.Length; i++)
			{
				Level level = JoggernautsStoryInfo.LevelLookup[levelSaves[i].identifier];
				// Every World1 level is completed with fixed arguments, except W1_0173, whose save
				// is left as it was.
				if (level.worldIdentifier == WorldID.World1 && level.identifier != LevelID.W1_0173)
				{
					MenuPersistentData.Instance.SetupLevelSaveDataForLevel(levelSaves[i].identifier);
					MenuPersistentData.Instance.CompleteCurrentLevelSave(
						false,
						0,
						true,
						true,
						false,
						false,
						CharacterID.C_None
					);
				}
			}
			MenuPersistentData.Instance.SetIntroWatched();
		}
	}
}
