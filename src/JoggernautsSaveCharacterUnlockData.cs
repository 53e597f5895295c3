/*
 * Serializable per-slot flags for the six characters that must be unlocked. It answers whether a
 * character is unlocked and sets its flag on unlock.
 */
using UnityEngine;


namespace DalviBex.Joggernauts
{
	[System.Serializable]
	public class JoggernautsSaveCharacterUnlockData {
		public bool hasUnlocked_Fish;
		public bool hasUnlocked_Gas;
		public bool hasUnlocked_Visor;
		public bool hasUnlocked_EyeKart;
		public bool hasUnlocked_Whale;
		public bool hasUnlocked_CmdrVideo;

		/// <summary>
		/// Characters without a flag here, such as the starting team, count as unlocked.
		/// </summary>
		public bool HasUnlockedCharacter(CharacterID characterID) {
			switch (characterID) {
				case CharacterID.C_Fish:
					return hasUnlocked_Fish;
				case CharacterID.C_Gas:
					return hasUnlocked_Gas;
				case CharacterID.C_Visor:
					return hasUnlocked_Visor;
				case CharacterID.C_EyeKart:
					return hasUnlocked_EyeKart;
				case CharacterID.C_Whale:
					return hasUnlocked_Whale;
				case CharacterID.C_CmdrVideo:
					return hasUnlocked_CmdrVideo;
				default:
					return true;
			}
		}

		/// <summary>
		/// Unlocking is one-way: nothing in this class clears a flag, and IDs without a flag are
		/// ignored.
		/// </summary>
		public void UnlockCharacter(CharacterID characterID) {
			switch (characterID) {
				case CharacterID.C_Gas:
					hasUnlocked_Gas = true;
					break;
				case CharacterID.C_Fish:
					hasUnlocked_Fish = true;
					break;
				case CharacterID.C_Visor:
					hasUnlocked_Visor = true;
					break;
				case CharacterID.C_EyeKart:
					hasUnlocked_EyeKart = true;
					break;
				case CharacterID.C_Whale:
					hasUnlocked_Whale = true;
					break;
				case CharacterID.C_CmdrVideo:
					hasUnlocked_CmdrVideo = true;
					break;
			}
		}
	}
}
