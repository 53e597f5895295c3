/*
 * Identifies scenes by a number whose hundreds digit groups them: menus below 100, shared scenes
 * in the 100s, story scenes in the 200s, and None at 999.
 */
namespace DalviBex.Joggernauts
{
	public enum SceneName
	{
		/// <summary>
		/// Each value equals the number written inside the member's name.
		/// </summary>
		Menu005_main = 5,
		Menu015_title = 15,
		Menu020_saveSelect = 20,
		Menu030_modeSelect = 30,
		Menu040_options = 40,
		Menu050_credits = 50,
		Menu060_trophies = 60,

		Shared110_controllers = 110,
		Shared120_characters = 120,
		Shared125_controllerMode = 125,
		Shared130_modifiers = 130,
		Shared140_deck = 140,

		Story210_intro = 210,
		Story220_worldSelect = 220,
		Story230_overmap = 230,
		Story231_overmap_DEMO = 231,
		Story232_overmap_pods = 232,
		Story240_postlevel = 240,
		Story260_trophiesIncomplete = 260,
		Story270_trophiesAllGold = 270,
		Story280_trophiesAllSecret = 280,

		None = 999,
	}
}
