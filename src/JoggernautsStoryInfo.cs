using System.Collections.Generic;
using System;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Object = UnityEngine.Object;
using MoreMountains.Tools;


namespace DalviBex.Joggernauts
{
	public class JoggernautsStoryInfo : PersistentSingleton<JoggernautsStoryInfo> 
	{
		/*  PUBLIC VARIABLES ***/

		[Information("WORLDS WILL BE OVERWRITTEN -- The worlds and their levels are defined in code, but the data is serializable so it can be edited in play mode. We could choose to stop defining it in code and do it in the editor, too, if we wanted.", InformationAttribute.InformationType.Warning, true)]
		public bool heyListen = true;
		public World[] worlds;

		/**  Lookups for convenience and easy translation  ***/

		public static Dictionary<WorldID, World> WorldLookup { get; protected set; }

		// this will be especially useful for "unlocking all levels!"   and cleaning your save file.
		public static Dictionary<LevelID, Level> LevelLookup { get; protected set; }

		// Haha, when is a dictionary lookup dumb?!  if ur lazy :D
		public static int NumberOfWorlds { get; protected set; }
		public static int NumberOfLevels { get; protected set; }
		public static int MaxGoldTrophiesInStory { get; protected set; }
		public static int MaxSecretTrophiesInStory { get; protected set; }
		public static int MaxBonusesInStory { get; protected set; }

		public static List<Level> AllLevels  { get; protected set; }


		/*  INITIALIZE  ***/
		protected override void Awake()
		{
			base.Awake();

			if (this == _instance)
			{
				DefineWorldAndLevelData();
				SetupWorldAndLevelData();
			}

		}

      



		/*  CREATION  ***/

		//This method has got to be much cleaner than it is at the moment
		//some of this stuff would probably be better suited to a scriptable object we build in the editor (Worlds of course, but maybe also title list, etc).
		protected virtual void DefineWorldAndLevelData()
		{
			// Define the Levels

			// World 1: Splizorp
			Level[] levelsWorld1 = new Level[] 
			{
				//Tutorial Level     World1-0
				new Level (LevelID.W1_0100, "0100-Tutorial", "level_name_w1_0100", "1-1" ,WorldID.World1, new List<LevelID> {LevelID.W1_0111 }, 0, true, CharacterID.C_None),

				// Sal Plains  	World1-1
				new Level (LevelID.W1_0111, "0111-Plains", "level_name_w1_0111", "1-2", WorldID.World1, new List<LevelID> { LevelID.W1_0101, LevelID.W1_01P1, LevelID.W1_0102  }, 0, true, CharacterID.C_None),
				new Level (LevelID.W1_01P1, "01p1-MoreWagglers-Art", "level_name_w1_01p1", "P-1", WorldID.World1 , null, 0, false, CharacterID.C_CmdrVideo),
				new Level (LevelID.W1_0101, "0101-Wagglers", "level_name_w1_0101", "1-3", WorldID.World1, new List<LevelID> { LevelID.W1_0102  }, 0, true, CharacterID.C_None),

				new Level (LevelID.W1_0102, "0102-NightPlains", "level_name_w1_0102", "1-4", WorldID.World1, new List<LevelID> { LevelID.W1_0107, LevelID.W1_01P2, LevelID.W1_0171  }, 0, true, CharacterID.C_None),

				new Level (LevelID.W1_01P2, "01p2-LakeEdge-Art", "level_name_w1_01p2", "P-2", WorldID.World1, null, 0, false, CharacterID.C_Whale),

				new Level (LevelID.W1_0107, "0107-WaterTemple", "level_name_w1_0107", "1-5", WorldID.World1, new List<LevelID> { LevelID.W1_0173}, 0, true, CharacterID.C_None),
				new Level (LevelID.W1_0171, "0171-Monster-Patch1", "level_name_w1_0171", "1-6", WorldID.World1, new List<LevelID> { LevelID.W1_0173}, 0, true, CharacterID.C_Fish),
				// Last level of World 1
				new Level (LevelID.W1_0173, "0173-Cave-Patch1", "level_name_w1_0173", "1-7", WorldID.World1, new List<LevelID> { LevelID.W2_0201}, 8, true, CharacterID.C_None)

			};

			// World 2: Plazlip
			Level[] levelsWorld2 = new Level[]
			{
				new Level (LevelID.W2_0201, "0201-DayCanopy", "level_name_w2_0201", "2-1", WorldID.World2, new List<LevelID> { LevelID.W2_0202  }, 0, true, CharacterID.C_None),
				new Level (LevelID.W2_0202, "0202-DayGround", "level_name_w2_0202", "2-2", WorldID.World2, new List<LevelID> { LevelID.W2_0203  }, 0, true, CharacterID.C_None),

				new Level (LevelID.W2_0203, "0203-NightCanopy", "level_name_w2_0203", "2-3", WorldID.World2, new List<LevelID> { LevelID.W2_0261, LevelID.W2_02P3, LevelID.W2_0205 }, 0, true, CharacterID.C_Gas),

				new Level (LevelID.W2_0205, "0205-RainVines", "level_name_w2_0205", "2-4", WorldID.World2, new List<LevelID> { LevelID.W2_0271  }, 0, true, CharacterID.C_None),
				new Level (LevelID.W2_02P3, "02p3-MoreMushrooms-Art", "level_name_w2_02p3", "P-3", WorldID.World2 , null, 0, false, CharacterID.C_EyeKart),


				new Level (LevelID.W2_0261, "0261-Treetops", "level_name_w2_0261", "2-5", WorldID.World2, new List<LevelID> { LevelID.W2_0206  }, 0, true, CharacterID.C_None),
				new Level (LevelID.W2_0271, "0271-Swamp", "level_name_w2_0271", "2-6", WorldID.World2, new List<LevelID> { LevelID.W2_0206  }, 0, true, CharacterID.C_None),
				new Level (LevelID.W2_0206, "0206-NightFloor", "level_name_w2_0206", "2-7", WorldID.World2, new List<LevelID> { LevelID.W3_0301  }, 18, true, CharacterID.C_None),


			};

			// World 3: Zlopari
			Level[] levelsWorld3 = new Level[]
			{
				new Level (LevelID.W3_0301, "0301-IndoorOutdoor", "level_name_w3_0301", "3-1", WorldID.World3, new List<LevelID> {LevelID.W3_0302  }, 0, true, CharacterID.C_Visor),

				new Level (LevelID.W3_0302, "0302-Art-BigWindows", "level_name_w3_0302", "3-2", WorldID.World3, new List<LevelID> {  LevelID.W3_0305, LevelID.W3_0303}, 0, true, CharacterID.C_None),
				new Level (LevelID.W3_0305, "0305-Art-Canyon", "level_name_w3_0305", "3-3", WorldID.World3, new List<LevelID> {  LevelID.W3_0307}, 0, true, CharacterID.C_None),
				new Level (LevelID.W3_0307, "0307-Art-LongJump", "level_name_w3_0307", "3-5", WorldID.World3, new List<LevelID> {  LevelID.W3_0306}, 0, true, CharacterID.C_None),
				new Level (LevelID.W3_0303, "0303-Art-ConveyorBelt", "level_name_w3_0303", "3-4", WorldID.World3, new List<LevelID> { LevelID.W3_0311}, 0, true, CharacterID.C_None),
				new Level (LevelID.W3_0311, "0311-Art-ShippingYard", "level_name_w3_0311", "3-6", WorldID.World3, new List<LevelID> { LevelID.W3_0306}, 0, true, CharacterID.C_None),
				//last level of the game
				new Level (LevelID.W3_0306, "0306-Art-LavaCorridor", "level_name_w3_0306", "3-7", WorldID.World3, new List<LevelID> { LevelID.None }, 30, true, CharacterID.C_None),
};


			// Define the World
			worlds = new World[]
			{
				new World(WorldID.World1, "W-1", "Splizorp", levelsWorld1),
				new World(WorldID.World2, "W-2", "Plazlip", levelsWorld2),
				new World(WorldID.World3, "W-3", "Zlopari", levelsWorld3),
			};
		}


		// This must be run after Defining worlds and levels
		// It will define maximum possible gold trophies in the system as a whole 
		// This is nice because it avoids a lot of hard coded magic numbers and makes it easier to change the game
		protected virtual void SetupWorldAndLevelData()
		{

			WorldLookup = new Dictionary<WorldID, World>();
			LevelLookup = new Dictionary<LevelID, Level>();

			// Going through each world
			for (int i = 0; i < worlds.Length; i++)
			{
				// Going through each level and settting some info
				for (int j = 0; j < worlds[i].levels.Length; j++)
				{
					worlds[i].levels[j].worldIdentifier = worlds[i].identifier;
					LevelLookup[worlds[i].levels[j].identifier] = worlds[i].levels[j]; // in case we want to access level directly
				}

				WorldLookup[worlds[i].identifier] = worlds[i]; //in case we want to easily access the worlds
			}

			AllLevels = new List<Level>(LevelLookup.Values);

			// This must be reinitialized in case AllLevelIDs is called before AllWorldIDs
			_allLevelIDs = null;
			_allWorldIDs = null;

			// some other good stat initialization

			NumberOfWorlds = worlds.Length;
			NumberOfLevels = AllLevels.Count;



			// max trophy collecting
			MaxGoldTrophiesInStory = 0;
			MaxSecretTrophiesInStory = 0;
			MaxBonusesInStory = 0;

			// Setting the gold trophies in story
			for (int i = 0; i < worlds.Length; i++)
			{
				MaxGoldTrophiesInStory += worlds[i].MaxGoldTrophiesInWorld;
				MaxSecretTrophiesInStory += worlds[i].MaxSecretTrophiesInWorld;
				MaxBonusesInStory += worlds[i].MaxBonusesInWorld;
			}

		}

		protected static LevelID[] _allLevelIDs;
		public static LevelID[] AllLevelIDs()
		{
			if (_allLevelIDs == null)
			{
				List<LevelID> levelIDs = new List<LevelID>((LevelID[])Enum.GetValues(typeof(LevelID)));
				levelIDs.RemoveAt(levelIDs.IndexOf(LevelID.None));
				_allLevelIDs = levelIDs.ToArray();
			}
			return _allLevelIDs;
		}

		protected static WorldID[] _allWorldIDs;
		public static WorldID[] AllWorldIDs()
		{
			if (_allWorldIDs == null)
			{
				List<WorldID> worldIDs = new List<WorldID>((WorldID[])Enum.GetValues(typeof(WorldID)));
				worldIDs.RemoveAt(worldIDs.IndexOf(WorldID.None));
				_allWorldIDs = worldIDs.ToArray();
			}
			return _allWorldIDs;
		}
	}
}
