/*
 * Holds one team's progress within a level: orb count, trophy flags in A and B pairs, checkpoint x
 * position, a bonus flag and any unlocked character. The static Teams array keeps two shared
 * sessions; ClearAll resets trophies and the unlock, while ClearPostCheckPoint resets only the B
 * flags and the unlock.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
	[System.Serializable]
	public class TeamPlaySession
	{
		/// <summary>
		/// Two sessions, indices 0 and 1, shared by the whole process.
		/// </summary>
		public static TeamPlaySession[] Teams = new TeamPlaySession[]{new TeamPlaySession(), new TeamPlaySession()};
		
		public int orbsCount = 0;
		
		public bool goldTrophyA = false;
		public bool goldTrophyB = false;
		
		public bool secretTrophyA = false;
		public bool secretTrophyB = false;
		
		public float spawnCheckPointX = 0f;
		
		public bool bonusHack = false;
		
		/// <summary>
		/// orbsCount, spawnCheckPointX and bonusHack keep their values here.
		/// </summary>
		public void ClearAll()
		{
			goldTrophyA = false;
			goldTrophyB = false;
			
			secretTrophyA = false;
			secretTrophyB = false;
			
			unlockedCharacterTeamIndex = -1;
			
			unlockedCharacterID = CharacterID.C_None;
			unlockedCharacterColor = CharacterColor.None;
			unlockedCharacterPrefab = null;
		}
		
		/// <summary>
		/// goldTrophyA and secretTrophyA survive; only the B flags and the unlock data reset.
		/// </summary>
		public void ClearPostCheckPoint()
		{
			goldTrophyB = false;
			
			secretTrophyB = false;
			
			unlockedCharacterTeamIndex = -1;
			
			unlockedCharacterID = CharacterID.C_None;
			unlockedCharacterColor = CharacterColor.None;
			unlockedCharacterPrefab = null;
		}

		public CharacterColor unlockedCharacterColor;
		public JoggernautsPlayableCharacter unlockedCharacterPrefab;
		
		/// <summary>
		/// -1 means no unlock is recorded.
		/// </summary>
		public int unlockedCharacterTeamIndex = -1;
		public CharacterID unlockedCharacterID = CharacterID.C_None;
	}
}
