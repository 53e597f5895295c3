/*
 * Distinguishes pauses by source: User, Coach or Controllers, with User as the default.
 */
namespace DalviBex.Joggernauts
{
	public enum PauseType
	{
		User,
		Coach,
		Controllers,
	}
}
