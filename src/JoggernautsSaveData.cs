/*
 * Top-level save: a data version number plus four save slots, read from and written to a local
 * JSON file under one key. After loading, each slot is sanitized against the stored version, and
 * the version is then raised to the current value.
 */
using System;
using UnityEngine;

namespace DalviBex.Joggernauts {
    [Serializable]
    public class JoggernautsSaveData {
		private static int _expectedDataVersionNumber = 204;
		private const int kNumberOfSaveSlots = 4;
		
		public int saveDataVersionNumber;
        public JoggernautsSaveSlotData[] slots;

        public JoggernautsSaveData() {
			saveDataVersionNumber = _expectedDataVersionNumber;
            slots = new JoggernautsSaveSlotData[kNumberOfSaveSlots];
            for ( var i = 0; i < kNumberOfSaveSlots; i++ ) {
                slots[i] = new JoggernautsSaveSlotData();
            }
        }

        public static JoggernautsSaveData LoadFromFs() {
			var saveData = LocalFile.LoadAsJSON<JoggernautsSaveData> ("JoggernautsSaveData");
			saveData.SanitizeDeserializedData();
			return saveData;
        }

		public void SaveToFs(bool didCallViaSaveCoroutine = false) {
			// Writing proceeds only when the caller passes true; otherwise it logs an error and
			// returns without saving.
			if (didCallViaSaveCoroutine == false) {
				Debug.LogError("Don't call SaveToFs, call SaveAllData!");
				return;
			}

			LocalFile.SaveJSON("JoggernautsSaveData", this);
        }

		public void SanitizeDeserializedData() {
			// Slots are sanitized before the version is overwritten, because they compare against
			// the version read from disk.
			for (var i = 0; i < slots.Length; i++) {
				slots[i].Sanitize(this.saveDataVersionNumber, _expectedDataVersionNumber);
			}

			this.saveDataVersionNumber = _expectedDataVersionNumber;
		}
	}
}
