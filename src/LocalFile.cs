using System.IO;
using UnityEngine;

namespace DalviBex.Joggernauts
{
	/// Saves objects as JSON files under Application.persistentDataPath and reads them back.
	public static class LocalFile
	{
		public static void SaveJSON(string name, object data)
		{
			File.WriteAllText(Path.Combine(Application.persistentDataPath, name), JsonUtility.ToJson(data));
		}

		/// Returns a new T when there is no file of that name yet.
		public static T LoadAsJSON<T>(string name) where T : new()
		{
			string path = Path.Combine(Application.persistentDataPath, name);
			if (!File.Exists(path))
			{
				return new T();
			}
			return JsonUtility.FromJson<T>(File.ReadAllText(path));
		}
	}
}
