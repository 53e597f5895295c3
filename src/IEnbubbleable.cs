/*
 * Contract for objects that link to a Bubbleable and can be locked or unlocked.
 */
namespace DalviBex.Joggernauts 
{
	public interface IEnbubbleable
	{
		void LinkToBubbleable(Bubbleable bubbleable);

		void SetLocked(bool locked);
	}
}
