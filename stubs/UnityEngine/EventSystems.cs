// Stand-in for UnityEngine.EventSystems (not the real engine): the current EventSystem, selection and handler calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public interface IEventSystemHandler { }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public class BaseEventData
	{
		readonly EventSystem _eventSystem;
		public BaseEventData(EventSystem eventSystem) { _eventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public InputButton button;
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
		public static EventFunction<ISelectHandler> selectHandler => (h, d) => h.OnSelect(d);
		public static EventFunction<IDeselectHandler> deselectHandler => (h, d) => h.OnDeselect(d);
		public static EventFunction<ISubmitHandler> submitHandler => (h, d) => h.OnSubmit(d);

		// Calls the handler on every active, enabled component of the object that implements T.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null) return false;
			bool any = false;
			foreach (Component c in target.GetComponents<Component>())
			{
				if (!(c is T handler) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
				any = true;
				// Unity catches an exception thrown by a handler, logs it and goes on to the
				// remaining components. This stub lets the exception escape, so later handlers on
				// the object are skipped. A failing deselect also leaves the old selection in
				// place.
				functor(handler, eventData);
			}
			return any;
		}
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> _systems = new List<EventSystem>();
		public GameObject firstSelectedGameObject;
		public bool sendNavigationEvents = true;
		GameObject _selected;
		bool _selecting;

		// The first enabled EventSystem, as in Unity.
		public static EventSystem current
		{
			get => _systems.Count > 0 ? _systems[0] : null;
			set { int i = _systems.IndexOf(value); if (i > 0) { _systems.RemoveAt(i); _systems.Insert(0, value); } }
		}
		public GameObject currentSelectedGameObject => _selected;
		public bool alreadySelecting => _selecting;

		protected override void OnEnable() { base.OnEnable(); if (!_systems.Contains(this)) _systems.Add(this); }
		protected override void OnDisable() { _systems.Remove(this); base.OnDisable(); }
		protected override void Start() { base.Start(); if (_selected == null && firstSelectedGameObject != null) SetSelectedGameObject(firstSelectedGameObject); }

		public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
		// Deselects the previous object (IDeselectHandler) and selects the new one (ISelectHandler).
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (_selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
			_selecting = true;
			try
			{
				if (selected == _selected) return;
				ExecuteEvents.Execute(_selected, pointer, ExecuteEvents.deselectHandler);
				_selected = selected;
				ExecuteEvents.Execute(_selected, pointer, ExecuteEvents.selectHandler);
			}
			finally { _selecting = false; }
		}
		// Not Unity: forget every EventSystem (tests, between runs).
		public static void ResetAll() => _systems.Clear();
	}
}
