using UnityEngine;

namespace DalviBex.Joggernauts
{
	/// The project's debug log.
	public static class JogDebug
	{
		public static void Log(string message)
		{
			Debug.Log(message);
		}
	}
}
