// Stand-in for UnityEngine (not the real engine): Instantiate's copy of a GameObject tree and its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Copies a tree as Unity's serializer would: public and [SerializeField] fields of the game's scripts
	/// (every field of the stand-ins' own components), references inside the tree pointing at the copies.
	/// </summary>
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = CreateShells(source, null, map);
			foreach (var pair in map.ToList())
			{
				if (pair.Key is Component c) { CopyFields(c, pair.Value, map, 0); }
			}
			return copy;
		}

		static GameObject CreateShells(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, _activeSelf = src._activeSelf, _wasActive = false };
			if (src.transform is RectTransform) { go.AddComponent(typeof(RectTransform)); }
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (parent != null)
			{
				go.transform._parent = parent;
				parent._children.Add(go.transform);
			}
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src._components)
			{
				if (c is Transform || c._destroyed) { continue; }
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n._go = go;
				go._components.Add(n);
				if (c is Behaviour b) { ((Behaviour)n)._enabled = b._enabled; }
				if (n is MonoBehaviour mb) { EngineLoop.Register(mb); }
				map[c] = n;
			}
			foreach (Transform child in src.transform._children) { CreateShells(child.gameObject, go.transform, map); }
			return go;
		}

		static bool IsCore(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
			|| t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(ValueType);

		static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly;

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && !IsCore(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) { continue; }
					if (!IsStandIn(t) && !IsSerialized(f)) { continue; }
					f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
			=> (f.IsPublic || f.GetCustomAttributes().Any(a => a.GetType().Name == "SerializeField")) && IsSerializable(f.FieldType);

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) { return true; }
			if (t.IsArray) { return IsSerializable(t.GetElementType()); }
			if (t.IsGenericType) { return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]); }
			if (t.Namespace != null && t.Namespace.StartsWith("System")) { return false; }
			return IsStandIn(t) || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) { return v; }
			if (v is Object o) { return map.TryGetValue(o, out object mapped) ? mapped : o; }
			Type type = v.GetType();
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { copy.SetValue(CopyValue(a.GetValue(i), map, depth), i); }
				return copy;
			}
			if (v is IList list && type.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(type);
				if (typeof(Delegate).IsAssignableFrom(type.GetGenericArguments()[0])) { return copy; }
				foreach (object item in list) { copy.Add(CopyValue(item, map, depth)); }
				return copy;
			}
			if (v is IDictionary dict)
			{
				var copy = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in dict) { copy[e.Key] = CopyValue(e.Value, map, depth); }
				return copy;
			}
			// Beyond nesting depth 7, the source and the copy share the original nested object
			// instead of each getting a copy, whereas Unity's Instantiate never shares a plain
			// serialized class instance between the original and the clone.
			if (depth > 7 || (type.Namespace != null && type.Namespace.StartsWith("System"))) { return v; }
			object result = type.IsValueType ? v
				: type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(v, result, map, depth + 1);
			return result;
		}
	}
}
