/*
 * Holds stats in a static dictionary keyed by name. GetInt returns null for unknown names, and
 * SetInt changes only existing entries, then asks the store to save.
 */
using System.Collections.Generic;

namespace DalviBex.Joggernauts
{
	public static class Stats
	{
		public static IStatsStore statsStore;

		public static Dictionary<StatName, IStat> stats = new Dictionary<StatName, IStat>();

		public static void Save()
		{
			if(statsStore != null)
			{
				statsStore.RequestSaveStats();
			}
		}

		public static int? GetInt(StatName statName)
		{
			IStat stat;
			if(stats.TryGetValue(statName, out stat))
			{
				// The cast throws if the entry under this name is not an IntStat.
				return ((IntStat)stat).value;
			}
			return null;
		}

		public static void SetInt(StatName statName, int value)
		{
			IStat stat;
			if(stats.TryGetValue(statName, out stat))
			{
				IntStat s = (IntStat)stat;
				s.value = value;
				stats[s.statName] = s;
				Save();
			}
		}

	}

} // end namespace
