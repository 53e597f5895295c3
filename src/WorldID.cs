/*
 * Lists the three worlds and None, which comes last with value 3.
 */
namespace DalviBex.Joggernauts
{
	public enum WorldID
	{
		World1,
		World2,
		World3,

		None,
	}
}
