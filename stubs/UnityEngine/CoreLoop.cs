// Stand-in for UnityEngine (not the real engine): the frame loop, Unity messages by name, coroutines, Invoke and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// Each frame lasts exactly this long in this stub, whereas Unity measures deltaTime and
		/// unscaledDeltaTime from real time.
		/// </summary>
		public const float Step = 1f / 60f;
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get; internal set; } = Step;
		public static float unscaledDeltaTime { get; internal set; } = Step;
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	/// <summary>
	/// The stand-in's engine: whoever plays the engine's part (host/, tests) calls Frame() once a frame.
	/// Order: scene loads, Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame, destroys.
	/// </summary>
	public static class EngineLoop
	{
		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour mb, string name, float time)> _invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object obj, float time)> _destroys = new List<(Object, float)>();

		/// <summary>Raised at the start of each frame, before any Update (input devices refresh here).</summary>
		public static event Action BeforeUpdate;
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }
		/// <summary>Exceptions thrown by the game's code inside Unity messages (logged and swallowed as Unity does).</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		internal static IEnumerable<GameObject> AllGameObjects() => _objects.Where(g => !g._destroyed).ToList();
		internal static void Register(GameObject go) => _objects.Add(go);
		internal static void Register(MonoBehaviour mb) => _behaviours.Add(mb);

		public static void Frames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++) { Frame(); }
		}

		/// <summary>Runs frames until the condition holds (or maxFrames pass); returns whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 600)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) { return true; }
				Frame();
			}
			return condition();
		}

		public static void Frame()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = Time.Step;
			Time.deltaTime = Time.Step * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += Time.Step;
			SceneManager.ProcessPending();
			BeforeUpdate?.Invoke();
			RunStarts();
			// FixedUpdate runs exactly once per frame here, whatever the time scale, whereas Unity
			// runs it zero or more times per frame, depending on fixedDeltaTime and timeScale, and
			// not at all while timeScale is 0.
			Broadcast("FixedUpdate");
			Broadcast("Update");
			RunInvokes();
			RunCoroutines(false);
			Broadcast("LateUpdate");
			RunCoroutines(true);
			RunDestroys();
		}

		/// <summary>Drops every object, scene and pending call and sets time back, for a fresh run in the same process.</summary>
		public static void Reset()
		{
			foreach (GameObject go in _objects) { go._destroyed = true; foreach (Component c in go._components) { c._destroyed = true; } }
			_objects.Clear(); _behaviours.Clear(); _pendingStart.Clear(); _coroutines.Clear(); _invokes.Clear(); _destroys.Clear();
			Errors.Clear();
			QuitRequested = false;
			Time.timeScale = 1f; Time.time = 0; Time.unscaledTime = 0; Time.frameCount = 0;
			SceneManager.Reset();
		}

		static void RunStarts()
		{
			for (int guard = 0; guard < 10 && _pendingStart.Count > 0; guard++)
			{
				var list = _pendingStart.ToList();
				_pendingStart.Clear();
				foreach (MonoBehaviour mb in list)
				{
					if (mb._destroyed || mb._started) { continue; }
					if (!mb.isActiveAndEnabled) { continue; }
					mb._started = true;
					Messages.Call(mb, "Start");
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in _behaviours.ToArray())
			{
				if (!mb._destroyed && mb._started && mb.isActiveAndEnabled) { Messages.Call(mb, message); }
			}
		}

		// ---- activation ------------------------------------------------------------------------

		internal static void Wake(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb._awoken || mb._destroyed) { return; }
			mb._awoken = true;
			Messages.Call(mb, "Awake");
			if (mb._enabled && !mb._destroyed && mb._go.activeInHierarchy) { SetEnabledState(mb, true); }
		}

		internal static void SetEnabledState(MonoBehaviour mb, bool on)
		{
			if (mb._onEnableCalled == on) { return; }
			mb._onEnableCalled = on;
			if (on && !mb._started) { _pendingStart.Add(mb); }
			Messages.Call(mb, on ? "OnEnable" : "OnDisable");
		}

		/// <summary>Brings the life cycle of a GameObject tree in line with its active state.</summary>
		internal static void Activate(GameObject root)
		{
			foreach (GameObject g in root.transform.Subtree().ToList())
			{
				if (g._destroyed) { continue; }
				bool now = g.activeInHierarchy;
				if (now == g._wasActive) { continue; }
				g._wasActive = now;
				foreach (Component c in g._components.ToArray())
				{
					if (!(c is MonoBehaviour mb)) { continue; }
					if (now) { if (!mb._awoken) { Wake(mb); } else if (mb._enabled) { SetEnabledState(mb, true); } }
					else
					{
						if (mb._onEnableCalled) { SetEnabledState(mb, false); }
						StopCoroutines(mb);
					}
				}
			}
		}

		// ---- destroy ---------------------------------------------------------------------------

		internal static void ScheduleDestroy(Object obj, float time) => _destroys.Add((obj, time));

		static void RunDestroys()
		{
			var due = _destroys.Where(d => d.time <= Time.time).ToList();
			_destroys.RemoveAll(d => due.Contains(d));
			foreach (var d in due) { DestroyNow(d.obj); }
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) { return; }
			if (obj is GameObject go)
			{
				var tree = go.transform.Subtree().ToList();
				foreach (GameObject g in tree)
				{
					foreach (Component c in g._components.ToArray()) { if (c is MonoBehaviour mb && mb._onEnableCalled) { SetEnabledState(mb, false); } }
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g._components.ToArray()) { DestroyComponent(c); }
					g._destroyed = true;
					_objects.Remove(g);
				}
				go.transform._parent?._children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb && mb._onEnableCalled) { SetEnabledState(mb, false); }
				DestroyComponent(c);
				c._go._components.Remove(c);
			}
			else { obj._destroyed = true; }
		}

		static void DestroyComponent(Component c)
		{
			if (c._destroyed) { return; }
			if (c is MonoBehaviour mb)
			{
				if (mb._awoken) { Messages.Call(mb, "OnDestroy"); }
				StopCoroutines(mb);
				_invokes.RemoveAll(i => i.mb == (object)mb);
				_behaviours.Remove(mb);
			}
			c._destroyed = true;
		}

		// ---- Invoke ----------------------------------------------------------------------------

		internal static void AddInvoke(MonoBehaviour mb, string name, float delay) => _invokes.Add((mb, name, Time.time + delay));

		static void RunInvokes()
		{
			foreach (var inv in _invokes.ToList())
			{
				if (inv.time > Time.time || !_invokes.Contains(inv)) { continue; }
				_invokes.Remove(inv);
				if (inv.mb._destroyed) { continue; }
				Messages.Call(inv.mb, inv.name);
			}
		}

		// ---- coroutines ------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { _owner = owner };
			co._stack.Push(routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co._done = true;
				return co;
			}
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in _coroutines.Where(c => c._owner == (object)owner).ToList())
			{
				co._done = true;
				_coroutines.Remove(co);
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in _coroutines.ToList())
			{
				if (co._done || co._owner._destroyed) { _coroutines.Remove(co); continue; }
				if (co._endOfFrame != endOfFrame) { continue; }
				if (!endOfFrame && co._lastStep == Time.frameCount) { continue; }
				if (co._ready != null && !co._ready()) { continue; }
				Step(co);
			}
		}

		static void Step(Coroutine co)
		{
			co._lastStep = Time.frameCount;
			co._endOfFrame = false;
			co._ready = null;
			while (co._stack.Count > 0)
			{
				IEnumerator top = co._stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Errors.Add(e); co._stack.Clear(); break; }
				if (!more) { co._stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co._stack.Push(nested); continue; }
				// custom yield instructions (WaitUntil, WaitForSecondsRealtime) are IEnumerators, stepped above
				float now = Time.time;
				switch (y)
				{
					case WaitForSeconds w: co._ready = () => Time.time >= now + w._seconds; break;
					// This code resumes right after LateUpdate, whereas Unity resumes
					// WaitForEndOfFrame after the frame is rendered.
					case WaitForEndOfFrame _: co._endOfFrame = true; break;
					case Coroutine other: co._ready = () => other._done; break;
					case AsyncOperation op: co._ready = () => op.isDone; break;
				}
				return;
			}
			co._done = true;
			_coroutines.Remove(co);
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal Func<bool> _ready;
		internal bool _endOfFrame, _done;
		internal int _lastStep;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float _waitTime;
		float _until = -1f;
		public WaitForSecondsRealtime(float time) { _waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (_until < 0) { _until = Time.unscaledTime + _waitTime; }
				return Time.unscaledTime < _until;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting => !_predicate();
	}

	/// <summary>Unity messages: found by name on the most-derived type, any access level.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> _cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int maxParams)
		{
			if (_cache.TryGetValue((type, name, maxParams), out MethodInfo found)) { return found; }
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= maxParams && !m.IsGenericMethodDefinition)
					.OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
			}
			return _cache[(type, name, maxParams)] = found;
		}

		internal static bool Call(MonoBehaviour mb, string name) => Send(mb, name, null, false);

		internal static bool Send(MonoBehaviour mb, string name, object arg, bool withArg)
		{
			MethodInfo m = Find(mb.GetType(), name, withArg ? 1 : 0);
			if (m == null) { return false; }
			object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
			try
			{
				object result = m.Invoke(mb, args);
				// A coroutine is started for any message that returns an IEnumerator, Update and
				// LateUpdate included, whereas Unity only allows messages such as Start to be
				// coroutines and rejects Update with an error.
				if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) { EngineLoop.StartCoroutine(mb, routine); }
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				EngineLoop.Errors.Add(e.InnerException);
			}
			return true;
		}
	}
}
