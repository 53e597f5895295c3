using System.Collections.Generic;
using Steamworks;
using UnityEngine;

namespace DalviBex.Joggernauts
{
	public class SteamStatsStore : IStatsStore {

		public void GetStats() {
			if (!SteamManager.Initialized || !SteamManager.Instance.StatsValid)
				return;

			// Default all the stat values to Zero so we start fresh.
			Stats.stats[StatName.num_levels_complete] = new IntStat(StatName.num_levels_complete);
			Stats.stats[StatName.num_bonus_complete] = new IntStat(StatName.num_bonus_complete);
			Stats.stats[StatName.num_gold_trophies] = new IntStat(StatName.num_gold_trophies);
			Stats.stats[StatName.num_glow_trophies] = new IntStat(StatName.num_glow_trophies);

			List<IStat> stats = new List<IStat>(Stats.stats.Values);
			for (int i=0; i<stats.Count; i++) {
				if (stats[i].GetType() == typeof(IntStat))
				{
					IntStat intStat = (IntStat)stats[i];
					SteamUserStats.GetStat(intStat.GetKey(), out intStat.value);
					Stats.stats[intStat.statName] = intStat;
				}
			}
		}

		public void CommitStats()
		{
			if (!SteamManager.Initialized || !SteamManager.Instance.StatsValid)
				return;

			List<IStat> stats = new List<IStat>(Stats.stats.Values);
			for (int i = 0; i < stats.Count; i++) {
				if (stats[i].GetType() == typeof(IntStat))
				{
					IntStat intStat = (IntStat)stats[i];
					SteamUserStats.SetStat(intStat.GetKey(), intStat.value);
				}
			}
		}

		public void RequestSaveStats()
		{
			if (!SteamManager.Initialized || !SteamManager.Instance.StatsValid)
				return;

			// Can set the flag which will trigger the save during the SteamManager.Update().
			// This allows us to save stats multiple times in the same frame or in subsequent frames with non-blocking behavior.
			SteamManager.Instance.NeedsStoreStats = true;
		}

	}
}
