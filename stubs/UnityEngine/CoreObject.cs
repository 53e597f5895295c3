// Stand-in for UnityEngine (not the real engine): plain objects, components, transforms and their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum Space { World, Self }

	public partial class Object
	{
		static int _nextId;
		readonly int _id = ++_nextId;
		string _name = "";
		internal bool _destroyed;

		public virtual string name { get => _name; set => _name = value; }
		public int GetInstanceID() => _id;
		public override string ToString() => name + " (" + GetType().Name + ")";
		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
		public override int GetHashCode() => _id;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) { return IsNull(a) && IsNull(b); }
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj)) { EngineLoop.ScheduleDestroy(obj, Time.time + t); }
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Any object in a hierarchy marks its root as kept across loads, whereas Unity applies
			// DontDestroyOnLoad only to root objects and warns for the others.
			if (go != null) { go.transform.root.gameObject._sceneHandle = SceneManager.DontDestroyOnLoadHandle; }
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, position, rotation);

		static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// An object that is neither a GameObject nor a Component is copied member by member,
			// so the copy keeps the original's instance ID and hash code, whereas Unity gives
			// every clone a new instance ID.
			if (source == null) { return (Object)original.MemberwiseClone(); }
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Cloner.CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			Transform t = copy.transform;
			if (parent != null)
			{
				t._parent = parent;
				parent._children.Add(t);
			}
			if (position.HasValue) { t.position = position.Value; t.rotation = rotation; }
			else if (parent == null) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
			EngineLoop.Activate(copy);
			return original is GameObject ? copy : (Object)map[original];
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				if (!go.activeInHierarchy) { continue; }
				if (type.IsInstanceOfType(go)) { found.Add(go); }
				foreach (Component c in go._components) { if (type.IsInstanceOfType(c)) { found.Add(c); } }
			}
			return found.ToArray();
		}
	}

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		internal bool _wasActive;
		internal int _sceneHandle;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_sceneHandle = SceneManager.ActiveHandle;
			_transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			_transform._go = this;
			_components.Add(_transform);
			EngineLoop.Register(this);
			_wasActive = true;
			foreach (Type c in components) { if (!typeof(Transform).IsAssignableFrom(c)) { AddComponent(c); } }
		}

		public GameObject gameObject => this;
		public Transform transform => _transform;
		/// <summary>
		/// Any string is accepted as a tag here, whereas Unity rejects tags that are not defined in
		/// the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => _activeSelf && (_transform._parent == null || _transform._parent._go.activeInHierarchy);
		public Scene scene => new Scene(_transform.root._go._sceneHandle);
		/// <summary>
		/// This is a plain string comparison, so an undefined tag just gives false, where Unity
		/// reports an error.
		/// </summary>
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (_activeSelf == value) { return; }
			_activeSelf = value;
			EngineLoop.Activate(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && !(_transform is RectTransform))
			{
				var rt = new RectTransform();
				rt.CopyFrom(_transform);
				_components[0] = _transform = rt;
				return rt;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c._go = this;
			_components.Add(c);
			if (c is MonoBehaviour mb) { EngineLoop.Register(mb); }
			if (activeInHierarchy) { EngineLoop.Wake(c); }
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
		public T[] GetComponents<T>() => _components.Where(c => !c._destroyed && c is T).Cast<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			foreach (GameObject g in _transform.Subtree())
			{
				if (includeInactive || g.activeInHierarchy) { list.AddRange(g.GetComponents<T>()); }
			}
			return list.ToArray();
		}
		public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (Transform t = _transform; t != null; t = t._parent)
			{
				if (includeInactive || t._go.activeInHierarchy) { list.AddRange(t._go.GetComponents<T>()); }
			}
			return list.ToArray();
		}

		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (Component c in _components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb._destroyed) { received |= Messages.Send(mb, methodName, value, true); }
			}
			if (!received)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.TrimStart('/').Split('/', 2);
				return EngineLoop.AllGameObjects().Where(g => g.activeInHierarchy && g.transform.parent == null && g.name == parts[0])
					.Select(g => g.transform.Find(parts[1])).FirstOrDefault(t => t != null)?.gameObject;
			}
			return EngineLoop.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}
		/// <summary>
		/// An undefined tag yields an empty array here, whereas Unity throws for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => EngineLoop.AllGameObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}

	public partial class Component : Object
	{
		internal GameObject _go;
		public GameObject gameObject => _go;
		public Transform transform => _go?._transform;
		public override string name { get => _go.name; set => _go.name = value; }
		public string tag { get => _go.tag; set => _go.tag = value; }
		public bool CompareTag(string t) => _go.CompareTag(t);

		public T GetComponent<T>() => _go.GetComponent<T>();
		public Component GetComponent(Type type) => _go.GetComponent(type);
		public T[] GetComponents<T>() => _go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>(bool includeInactive = false) => _go.GetComponentInParent<T>(includeInactive);
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => _go.GetComponentsInParent<T>(includeInactive);
		public void SendMessage(string methodName, object value = null) => _go.SendMessage(methodName, value);
	}

	public partial class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) { return; }
				_enabled = value;
				if (this is MonoBehaviour mb && _go.activeInHierarchy && mb._awoken) { EngineLoop.SetEnabledState(mb, value); }
			}
		}
		public bool isActiveAndEnabled => _enabled && _go.activeInHierarchy;
	}

	public partial class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started, _onEnableCalled;

		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
		public void StopAllCoroutines() => EngineLoop.StopCoroutines(this);

		public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time);
	}

	public partial class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition = Vector3.zero;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		internal void CopyFrom(Transform other)
		{
			_go = other._go; _parent = other._parent;
			_children.AddRange(other._children);
			foreach (Transform c in _children) { c._parent = this; }
			if (_parent != null) { _parent._children[_parent._children.IndexOf(other)] = this; }
			_localPosition = other._localPosition; _localRotation = other._localRotation; _localScale = other._localScale;
		}

		public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
		public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
		public Vector3 localScale { get => _localScale; set => _localScale = value; }
		public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
		public Vector3 position
		{
			get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
			set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
			set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}
		public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 d = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
		}
		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
			=> position += relativeTo == Space.World ? translation : rotation * translation;
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
		public void Rotate(float x, float y, float z) => _localRotation = _localRotation * Quaternion.Euler(new Vector3(x, y, z));

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public void SetParent(Transform newParent) => SetParent(newParent, true);
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == _parent) { return; }
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			int sceneHandle = root._go._sceneHandle;
			_parent?._children.Remove(this);
			_parent = newParent;
			newParent?._children.Add(this);
			if (_parent == null) { _go._sceneHandle = sceneHandle; }
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = _parent == null ? Vector3.one : _parent.lossyScale;
				_localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
			}
			EngineLoop.Activate(_go);
		}
		public Transform root => _parent == null ? this : _parent.root;
		public int childCount => _children.Count;
		public Transform GetChild(int index) => _children[index];
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t._children.FirstOrDefault(c => c.name == part);
				if (t == null) { return null; }
			}
			return t;
		}
		public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

		internal IEnumerable<GameObject> Subtree()
		{
			yield return _go;
			foreach (Transform c in _children.ToArray())
			{
				foreach (GameObject g in c.Subtree()) { yield return g; }
			}
		}
	}

	public partial class RectTransform : Transform { }
}
