/*
 * Gives a two-valued enable or disable choice; Enable is 0 and thus the default.
 */
namespace DalviBex.Joggernauts
{
	public enum EnableState
	{
		Enable,
		Disable,
	}
}
