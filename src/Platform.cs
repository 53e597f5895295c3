/*
 * Lists target platforms, pc and nintendoSwitch, with none as 9999.
 */
namespace DalviBex.Joggernauts 
{
	public enum Platform
	{
		pc = 100,
		nintendoSwitch = 200,

		none = 9999,
	}
}
