/*
 * A persistent singleton holding decks, each an ordered array of level IDs, plus the chosen deck
 * and the position within it.
 */
using UnityEngine;

using MoreMountains.Tools;


namespace DalviBex.Joggernauts
{
	[System.Serializable]
	public class JoggernautsDeck {
		public LevelID[] levels;
	}

	/// <summary>
	/// Holds data on decks.
	/// </summary>
	public class JoggernautsDeckData : PersistentSingleton<JoggernautsDeckData> {
		public JoggernautsDeck[] decks;

		public int currentDeckIndex;
		private int currentLevelIndex;

		public void SelectDeckIndex(int index) {
			currentDeckIndex = index;
			// Choosing a deck always restarts at its first level.
			currentLevelIndex = 0;
		}

		public LevelID CurrentLevelID() {
			// An out-of-range deck or level index yields LevelID.None rather than an exception.
			if (decks.Length <= currentDeckIndex) {
				return LevelID.None;
			}

			if (decks[currentDeckIndex].levels.Length <= currentLevelIndex) {
				return LevelID.None;
			}

			return decks[currentDeckIndex].levels[currentLevelIndex];
		}

		public LevelID NextLevelID() {
			currentLevelIndex++;

			// Wraps to the first level after the last; e.g. with three levels the index goes 2, 3,
			// then back to 0.
			if (currentLevelIndex >= decks[currentDeckIndex].levels.Length) {
				currentLevelIndex = 0;
			}

			return CurrentLevelID();
		}
	}
}
