/*
 * Lists the achievement identifiers that IAchievementStore.SaveUnlock takes. Blank lines split
 * them into groups.
 */
namespace DalviBex.Joggernauts
{
	public enum AchName
	{
		/// <summary>
		/// Members number from 0 in declaration order, so inserting or reordering one changes the
		/// value of every later member.
		/// </summary>
		ach_beat_tutorial,

		ach_single_player,
		ach_two_player,
		ach_three_player,
		ach_four_player,

		ach_ship_flooper,
		ach_ship_gofast,
		ach_ship_dingle,

		ach_bonus7,
		ach_bonus14,
		ach_bonus_pizza,

		ach_gold14,
		ach_gold28,
		ach_gold_all,

		ach_glow14,
		ach_glow28,
		ach_glow_all,

		ach_fish, 
		ach_smoke,
		ach_visor,
		ach_whale,
		ach_eyekart,
		ach_cmdrvideo,

		ach_speed_half,
		ach_speed_2x,
		ach_hearts_one,
		ach_zachmode,
		ach_risky,
	}
}
