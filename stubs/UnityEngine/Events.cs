// Stand-in for UnityEngine.Events (not the real engine): events that really call their listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Persistent listeners stand for the ones wired in the inspector; tests add them with AddPersistentListener.
		[NonSerialized] internal readonly List<Delegate> _persistent = new List<Delegate>();
		[NonSerialized] internal readonly List<Delegate> _listeners = new List<Delegate>();
		public int GetPersistentEventCount() => _persistent.Count;
		protected void Add(Delegate d) { if (d != null) _listeners.Add(d); }
		/// <summary>
		/// List.Remove drops only the first equal delegate, so a listener added twice still runs
		/// once after one RemoveListener. Unity removes every runtime listener with the same target
		/// and method.
		/// </summary>
		protected void Remove(Delegate d) => _listeners.Remove(d);
		protected void AddPersistent(Delegate d) { if (d != null) _persistent.Add(d); }
		// Listeners as they are when Invoke starts (persistent ones first).
		protected List<Delegate> Snapshot() { var all = new List<Delegate>(_persistent); all.AddRange(_listeners); return all; }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);
		public void AddPersistentListener(UnityAction call) => AddPersistent(call);
		public void Invoke() { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		public void AddPersistentListener(UnityAction<T0> call) => AddPersistent(call);
		public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
		public void AddPersistentListener(UnityAction<T0, T1> call) => AddPersistent(call);
		public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
		public void AddPersistentListener(UnityAction<T0, T1, T2> call) => AddPersistent(call);
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
	}
}
