using System;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    [Serializable]
	// Serializable but not intended to be edited at runtime
    public class Level 
    {
		// Persistent info
        public LevelID identifier = LevelID.None;
        public string sceneName;
        public string localizationKey;
        public string displayAbbr;
		
		public int requiredTrophies = 0;
				
		public List<LevelID> unlocksOnComplete = new List<LevelID>(new LevelID[] { LevelID.None });
        
		// If this level is a story level and therefore has possible trophies
		public bool trophyStoryLevel = false;

		// The hidden character to be unlocked when this level is completed
		public CharacterID hiddenCharacter;

        public Level
			(
			LevelID iD, 
			string scene, 
			string locKey, 
			string abbr, 
			WorldID worldID,
			List<LevelID> unlocks, 
			int trophies, 
			bool isTrophyStoryLevel, 
			CharacterID character
			)
		{
			identifier = iD;
			sceneName = scene;
			localizationKey = locKey;
			displayAbbr = abbr;
			worldIdentifier = worldID;

			requiredTrophies = trophies;
			trophyStoryLevel = isTrophyStoryLevel;

			hiddenCharacter = character;

			// Edge Case for non story levels
			if (unlocks == null)
				unlocks = new List<LevelID>(new LevelID[] {LevelID.None});

			unlocksOnComplete = unlocks;

		}

        public WorldID worldIdentifier {get; set;}

        public string DisplayName()
        {
            return LocalizationAndPlatform.Instance.LocalizedString(localizationKey);
        }

    }
}
