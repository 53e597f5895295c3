/*
 * Names the counted stats, from completed levels to glow trophies.
 */
namespace DalviBex.Joggernauts
{
	public enum StatName
	{
		num_levels_complete,
		num_bonus_complete,
		num_gold_trophies,
		num_glow_trophies,
	}
}
