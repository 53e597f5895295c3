/*
 * Gives each T one static instance. The getter finds an existing T in the scene, or else creates a
 * new GameObject with T added. Awake claims the slot only if it is still empty.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
	public class FirstSingleton<T> : MonoBehaviour where T : Component
	{
		protected static T _instance;
		
		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = GameObject.FindObjectOfType<T> ();
					if (_instance == null)
					{
						GameObject obj = new GameObject();
						_instance = obj.AddComponent<T>();
					}
				}
				return _instance;
			}
		}

		protected virtual void Awake()
		{
			if (!Application.isPlaying)
			{
				return;
			}
			if (_instance == null)
			{
				_instance = this as T;
			}
		}
	}
}
