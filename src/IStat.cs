/*
 * Contract for a stat identified by the string key GetKey returns.
 */
namespace DalviBex.Joggernauts
{
	public interface IStat
	{
		string GetKey();
	}
}
