/*
 * Pairs a stat name with an integer value; GetKey uses the name's enum text as the key.
 */
namespace DalviBex.Joggernauts
{
	public class IntStat : IStat {
		public StatName statName;
		public int value;

		public IntStat(StatName statName, int value = 0) {
			this.statName = statName;
			this.value = value;
		}

		public string GetKey() {
			return statName.ToString ();
		}
	}
}
