using System;
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    [Serializable]
    public class World 
    {
		// serializable but not intended to be editted at runtime
        public string name;
		
        public string abbr;
        public WorldID identifier = WorldID.None; //we can nix the ordering of the worlds, since it's not guaranteed, and it'd be better just to give each world its own unique identifier.

		public Level[] levels;


		public World
			(
			WorldID iD,
			string abbr, 
			string name, 
			Level[] levels
			)
		{
			this.identifier = iD;
			this.abbr = abbr;
			this.name = name;
			this.levels = levels;
			
			int trophyStoryLevelCountInWorld = 0;
			for (int i = 0; i < levels.Length; i++)
			{
				if(levels[i].trophyStoryLevel)
					trophyStoryLevelCountInWorld++;
			}
			MaxGoldTrophiesInWorld = trophyStoryLevelCountInWorld*2;
			MaxSecretTrophiesInWorld = trophyStoryLevelCountInWorld * 2;
			MaxBonusesInWorld = trophyStoryLevelCountInWorld;
		}

		public int MaxGoldTrophiesInWorld { get; protected set; }
		public int MaxSecretTrophiesInWorld { get; protected set; }
		public int MaxBonusesInWorld { get; protected set; }

		// Will return the first level in this world
		public Level GetFirstLevel()
		{
			return levels[0];
		}

		// Will return the last level in this world
		public Level GetLastLevel()
		{
			return levels[levels.Length-1];
		}
	}
}
