/*
 * Lists game modes plus Options, Attract and None; Story, not None, is the default.
 */
namespace DalviBex.Joggernauts
{
	public enum GameMode
	{
		Story,
		Party,
		TeamVersusTeam,

		Options,
		Attract,
		None,
	}
}
