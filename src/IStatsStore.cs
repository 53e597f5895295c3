/*
 * Contract for a stats store that loads stats, commits them and requests that they be saved.
 */
namespace DalviBex.Joggernauts
{
	public interface IStatsStore
	{
		void GetStats();
		void CommitStats();
		void RequestSaveStats();
	}
}
