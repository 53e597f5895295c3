/*
 * Lists object lifecycle and 2D trigger events, with None as the default.
 */
namespace DalviBex.Joggernauts
{
	public enum TriggerGameEvent
	{
		None,

		ObjectStart,
		ObjectDestroy,
		TriggerEnter2D,
		TriggerExit2D,
		ObjectEnable,
		ObjectDisable,
	}
}
