/*
 * Covers the save file in the persistent data path: the menu's persistent data starting with fresh
 * slots, saving with a "saving" overlay shown, writing only when SaveToFs is told it comes from
 * the save coroutine, and migrating files with older version numbers when they are loaded.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace DalviBex.Joggernauts.Tests
{
	public class SaveDataTests : EngineTest
	{
		/// <summary>
		/// Location of the save file inside the test's data path.
		/// </summary>
		string SaveFile => Path.Combine(DataPath, "JoggernautsSaveData");

		[Fact]
		public void PersistentDataStartsWithFreshSlotsAndSavesWhatItChanged()
		{
			GameObject saving = new GameObject("Saving");
			// The persistent data shows this object while saving, and the test watches it.
			new GameObject("Overlays").AddComponent<PersistentOverlayCanvasManager>().saving = saving;
			MenuPersistentData data = MenuPersistentData.Instance;
			Assert.Equal(4, data.FullSaveFile.slots.Length);
			Assert.All(data.FullSaveFile.slots, s => Assert.False(s.hasCreatedSave));
			Assert.False(File.Exists(SaveFile));

			// Slot 1 is marked created in memory only; deleting slot 2 below is what starts a
			// save.
			data.FullSaveFile.slots[1].hasCreatedSave = true;
			data.SaveModifierData(new JoggernautsSaveModifiersData { currentType = JoggernautsModifierType.Risky }); // no slot chosen: not saved
			data.DeleteSaveSlotAtIndex(2);
			// The file appears within 30 frames while the overlay is on, and the overlay goes off
			// within 150 more.
			Assert.True(EngineLoop.RunUntil(() => File.Exists(SaveFile), 30));
			Assert.True(saving.activeSelf);
			EngineLoop.Frames(150);
			Assert.False(saving.activeSelf);

			JoggernautsSaveData loaded = JoggernautsSaveData.LoadFromFs();
			// Round trip: the JSON of the loaded file equals the in-memory save.
			Assert.Equal(JsonUtility.ToJson(data.FullSaveFile), JsonUtility.ToJson(loaded));
			Assert.True(loaded.slots[1].hasCreatedSave);
			Assert.Equal(JoggernautsModifierType.Normal, loaded.slots[1].modifiers.currentType);
			Assert.Empty(EngineLoop.Errors);

			EngineLoop.Reset(); // next start: Awake reads the file
			Assert.Equal(JsonUtility.ToJson(loaded), JsonUtility.ToJson(MenuPersistentData.Instance.FullSaveFile));
		}

		[Fact]
		public void SaveToFsOnlyWritesWhenCalledFromTheSaveCoroutine()
		{
			JoggernautsSaveData save = new JoggernautsSaveData();
			save.slots[0].storyProgress.orbs = 42;
			// Without the flag nothing is written.
			save.SaveToFs();
			Assert.False(File.Exists(SaveFile));

			save.SaveToFs(true);
			JoggernautsSaveData loaded = JoggernautsSaveData.LoadFromFs();
			Assert.Equal(42, loaded.slots[0].storyProgress.orbs);
			Assert.Equal(JsonUtility.ToJson(save), JsonUtility.ToJson(loaded));
		}

		/// <summary>
		/// Per old version: 201 resets the modifiers and the last played level, 202 keeps only the
		/// modifiers, and 203 keeps both; all three load as 204.
		/// </summary>
		[Theory]
		[InlineData(201, false, false)]
		[InlineData(202, true, false)]
		[InlineData(203, true, true)]
		public void OlderFileIsMigratedBySanitize(int version, bool keepsModifiers, bool keepsLastLevel)
		{
			JoggernautsSaveData old = new JoggernautsSaveData();
			old.saveDataVersionNumber = version;
			JoggernautsSaveSlotData slot = old.slots[2];
			slot.modifiers.currentType = JoggernautsModifierType.Risky;
			slot.storyProgress.lastPlayedLevel = LevelID.W2_0201;
			JoggernautsLevelSaveData kept = slot.storyProgress.GetSaveDataForLevel(LevelID.W1_0101);
			kept.didCompleteLevel = true;
			slot.storyProgress.levelSaves = new[] { kept }; // levels added since are missing from the file
			old.SaveToFs(true);

			JoggernautsSaveData loaded = JoggernautsSaveData.LoadFromFs();
			JoggernautsSaveSlotData s = loaded.slots[2];
			Assert.Equal(204, loaded.saveDataVersionNumber);
			Assert.Equal(keepsModifiers ? JoggernautsModifierType.Risky : JoggernautsModifierType.Normal, s.modifiers.currentType);
			Assert.Equal(keepsLastLevel ? LevelID.W2_0201 : LevelID.W1_0100, s.storyProgress.lastPlayedLevel);
			// Sanitize pads levelSaves to one entry per known level, keeps the completion of the
			// existing entry and unlocks the first level.
			Assert.Equal(JoggernautsStoryInfo.AllLevelIDs().Length, s.storyProgress.levelSaves.Length);
			Assert.True(s.storyProgress.GetSaveDataForLevel(LevelID.W1_0101).didCompleteLevel);
			Assert.True(s.storyProgress.GetSaveDataForLevel(LevelID.W1_0100).didUnlockLevel);
		}
	}
}
