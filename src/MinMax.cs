/*
 * Integer pair holding a particle burst's minimum and maximum counts.
 */
namespace DalviBex.Joggernauts {
	public struct MinMax {
		public int min;
		public int max;

		public MinMax(int minny, int maxxy) {
			min = minny;
			max = maxxy;
		}
	}
}
