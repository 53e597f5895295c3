// Stand-in for MoreMountains.Tools (not the real library): Singleton and PersistentSingleton, found or created on first use.
using UnityEngine;

namespace MoreMountains.Tools
{
	/// <summary>One instance a type: Instance finds one in the loaded scenes or creates it; Awake claims the slot.</summary>
	public class Singleton<T> : MonoBehaviour where T : Component
	{
		protected static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null) { _instance = SingletonLookup.FindOrCreate<T>(); }
				return _instance;
			}
		}

		protected virtual void Awake()
		{
			_instance = this as T;
		}
	}

	/// <summary>Like Singleton, but the first instance survives scene loads and later duplicates destroy themselves.</summary>
	public class PersistentSingleton<T> : MonoBehaviour where T : Component
	{
		protected static T _instance;
		protected bool _enabled;

		public static T Instance
		{
			get
			{
				if (_instance == null) { _instance = SingletonLookup.FindOrCreate<T>(); }
				return _instance;
			}
		}

		protected virtual void Awake()
		{
			if (_instance == null)
			{
				_instance = this as T;
				DontDestroyOnLoad(transform.gameObject);
				_enabled = true;
			}
			else if (this != _instance)
			{
				Destroy(gameObject);
			}
		}
	}

	internal static class SingletonLookup
	{
		/// <summary>The T in the loaded scenes, or a new GameObject holding one.</summary>
		internal static T FindOrCreate<T>() where T : Component
		{
			T found = Object.FindObjectOfType<T>();
			return found != null ? found : new GameObject(typeof(T).Name).AddComponent<T>();
		}
	}
}
