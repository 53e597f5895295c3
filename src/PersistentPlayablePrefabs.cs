/*
 * Keeps one persistent array of playable character prefabs and returns the first one whose
 * character ID matches, or null when none does.
 */
using System;
using MoreMountains.Tools;
using UnityEngine;

namespace DalviBex.Joggernauts
{
	public class PersistentPlayablePrefabs : PersistentSingleton<PersistentPlayablePrefabs>
	{
		public JoggernautsPlayableCharacter[] allPlayablePrefabs;

		public static Boolean HasInstance {
			get {
				// Checks the stored instance field directly rather than going through Instance.
				return PersistentPlayablePrefabs._instance != null;
			}
		}

		public virtual JoggernautsPlayableCharacter PrefabForCharacterId(CharacterID characterID)
		{
			for(Int32 i = 0; i < allPlayablePrefabs.Length; ++i) {
				if(allPlayablePrefabs[i].joggernautsCharacterID == characterID) {
					return allPlayablePrefabs[i];
				}
			}

			return null;
		}
	}
}
