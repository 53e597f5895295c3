// Stand-in for MoreMountains.Tools MMEventManager (not the real library): typed events dispatched to listeners in memory.
using System;
using System.Collections.Generic;

namespace MoreMountains.Tools
{
	public interface MMEventListener<T>
	{
		void OnMMEvent(T eventType);
	}

	public static class MMEventManager
	{
		static readonly Dictionary<Type, List<object>> _subscribers = new Dictionary<Type, List<object>>();

		public static void AddListener<T>(MMEventListener<T> listener) where T : struct
		{
			if (!_subscribers.TryGetValue(typeof(T), out var list))
			{
				_subscribers[typeof(T)] = list = new List<object>();
			}
			if (!list.Contains(listener))
			{
				list.Add(listener);
			}
		}

		public static void RemoveListener<T>(MMEventListener<T> listener) where T : struct
		{
			if (_subscribers.TryGetValue(typeof(T), out var list))
			{
				list.Remove(listener);
			}
		}

		public static void TriggerEvent<T>(T newEvent) where T : struct
		{
			if (!_subscribers.TryGetValue(typeof(T), out var list))
			{
				return;
			}
			// a copy, so listeners may (un)subscribe while the event is dispatched
			foreach (MMEventListener<T> listener in list.ToArray())
			{
				listener.OnMMEvent(newEvent);
			}
		}
	}
}
