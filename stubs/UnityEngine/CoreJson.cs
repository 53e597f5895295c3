// Stand-in for UnityEngine.JsonUtility (not the real engine): public and [SerializeField] fields only, no properties,
// enums as numbers, nested [Serializable] classes, arrays and lists; FromJson calls the parameterless constructor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// Type.GetFields does not return private fields inherited from base classes, so a private
		/// [SerializeField] in a base class is skipped, whereas Unity serializes it. Fields are
		/// also not filtered by type, so a field whose type is not serializable is still written,
		/// whereas Unity leaves it out.
		/// </summary>
		static IEnumerable<FieldInfo> SerializedFields(Type t)
			=> t.GetFields(Fields).Where(f => !f.IsInitOnly && !f.IsNotSerialized && !f.IsLiteral
				&& (f.IsPublic || f.GetCustomAttributes().Any(a => a.GetType().Name == "SerializeField"))
				&& !typeof(Delegate).IsAssignableFrom(f.FieldType));

		public static string ToJson(object obj)
		{
			if (obj == null) { return ""; }
			var stream = new MemoryStream();
			using (var writer = new Utf8JsonWriter(stream))
			{
				WriteObject(writer, obj);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static void WriteObject(Utf8JsonWriter w, object obj)
		{
			w.WriteStartObject();
			foreach (FieldInfo f in SerializedFields(obj.GetType()))
			{
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(obj), f.FieldType);
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t)
		{
			if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); }
			else if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); }
			else if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); }
			else if (t == typeof(float)) { w.WriteNumberValue((float)v); }
			else if (t == typeof(double)) { w.WriteNumberValue((double)v); }
			else if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToDecimal(v, CultureInfo.InvariantCulture)); }
			else if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject(); }
			else if (t.IsArray || typeof(IList).IsAssignableFrom(t))
			{
				Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) { foreach (object item in (IEnumerable)v) { WriteValue(w, item, element); } }
				w.WriteEndArray();
			}
			else { WriteObject(w, v ?? Activator.CreateInstance(t, true)); }
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) { return null; }
			// Any type is constructed here, including MonoBehaviour and ScriptableObject types,
			// whereas Unity's FromJson throws for those types.
			object obj = Activator.CreateInstance(type, true);
			using (JsonDocument doc = JsonDocument.Parse(json)) { ReadObject(doc.RootElement, obj); }
			return obj;
		}

		static void ReadObject(JsonElement e, object obj)
		{
			if (e.ValueKind != JsonValueKind.Object) { return; }
			foreach (FieldInfo f in SerializedFields(obj.GetType()))
			{
				if (e.TryGetProperty(f.Name, out JsonElement value) && !typeof(Object).IsAssignableFrom(f.FieldType))
				{
					f.SetValue(obj, ReadValue(value, f.FieldType, f.GetValue(obj)));
				}
			}
		}

		static object ReadValue(JsonElement e, Type t, object current)
		{
			if (t.IsEnum) { return Enum.ToObject(t, e.GetInt64()); }
			if (t == typeof(bool)) { return e.GetBoolean(); }
			if (t == typeof(string)) { return e.ValueKind == JsonValueKind.Null ? null : e.GetString(); }
			if (t.IsPrimitive) { return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture); }
			if (t.IsArray || typeof(IList).IsAssignableFrom(t))
			{
				Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = e.EnumerateArray().Select(x => ReadValue(x, element, null)).ToList();
				if (t.IsArray)
				{
					Array a = Array.CreateInstance(element, items.Count);
					for (int i = 0; i < items.Count; i++) { a.SetValue(items[i], i); }
					return a;
				}
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in items) { list.Add(item); }
				return list;
			}
			object obj = current ?? Activator.CreateInstance(t, true);
			ReadObject(e, obj);
			return obj;
		}
	}
}
