// Stand-in for Unity's engine: JsonUtility (Unity's field rules: public or [SerializeField] fields of [Serializable]
// types, List<T> and arrays, enums as numbers, nested objects; Object references as instanceID).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var sb = new StringBuilder();
			WriteObject(sb, obj, prettyPrint, 0);
			return sb.ToString();
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object o = New(type);
			FromJsonOverwrite(json, o);
			return o;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
			// Malformed JSON throws System.Text.Json's JsonException in this stub, unlike Unity,
			// which throws an ArgumentException.
			using (JsonDocument d = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				ReadInto(d.RootElement, objectToOverwrite);
		}

		static object New(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		static bool Custom(Type t) { return t.Assembly != typeof(object).Assembly && !t.IsPrimitive && !t.IsEnum && t.IsDefined(typeof(SerializableAttribute), false); }
		static Type Elem(Type t) { return t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null; }
		static bool Supported(Type t, bool inList = false)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || Custom(t)) return true;
			Type e = Elem(t);
			return e != null && !inList && Supported(e, true);
		}

		// ---- writing ----
		static void WriteObject(StringBuilder sb, object o, bool pretty, int depth)
		{
			sb.Append('{');
			bool first = true;
			foreach (FieldInfo f in Cloner.Fields(o.GetType(), false))
			{
				if (!Supported(f.FieldType)) continue;
				if (!first) sb.Append(',');
				first = false;
				NewLine(sb, pretty, depth + 1);
				WriteString(sb, f.Name);
				sb.Append(pretty ? ": " : ":");
				WriteValue(sb, f.GetValue(o), f.FieldType, pretty, depth + 1);
			}
			if (!first) NewLine(sb, pretty, depth);
			sb.Append('}');
		}

		static void NewLine(StringBuilder sb, bool pretty, int depth) { if (pretty) sb.Append('\n').Append(' ', depth * 4); }

		static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int depth)
		{
			if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
			if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
			if (t == typeof(float)) { sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
			if (t == typeof(double)) { sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
			if (t == typeof(char)) { sb.Append((int)(char)v); return; }
			if (t.IsEnum) { sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture)); return; }
			if (t.IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
			if (typeof(Object).IsAssignableFrom(t)) { sb.Append("{\"instanceID\":").Append(v is Object uo && uo ? uo.GetInstanceID() : 0).Append('}'); return; }
			Type e = Elem(t);
			if (e != null)
			{
				sb.Append('[');
				int n = 0;
				if (v != null)
					foreach (object x in (IEnumerable)v)
					{
						if (n++ > 0) sb.Append(',');
						NewLine(sb, pretty, depth + 1);
						WriteValue(sb, x, e, pretty, depth + 1);
					}
				if (n > 0) NewLine(sb, pretty, depth);
				sb.Append(']');
				return;
			}
			if (depth > 10) { sb.Append("{}"); return; }
			WriteObject(sb, v ?? New(t), pretty, depth);
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default: if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c); break;
				}
			sb.Append('"');
		}

		// ---- reading ----
		static void ReadInto(JsonElement el, object o)
		{
			if (el.ValueKind != JsonValueKind.Object) return;
			foreach (FieldInfo f in Cloner.Fields(o.GetType(), false))
			{
				if (!Supported(f.FieldType) || !el.TryGetProperty(f.Name, out JsonElement v)) continue;
				object cur = f.GetValue(o);
				object n = Read(v, f.FieldType, cur);
				if (!typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(o, n);
			}
		}

		static object Read(JsonElement v, Type t, object cur)
		{
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? cur : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0) || (v.ValueKind == JsonValueKind.String && v.GetString().ToLowerInvariant() == "true");
			if (t.IsEnum)
			{
				if (v.ValueKind == JsonValueKind.String) return Enum.Parse(t, v.GetString(), true);
				return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, v.GetInt64()) : cur;
			}
			if (t.IsPrimitive)
			{
				if (t == typeof(char)) return v.ValueKind == JsonValueKind.Number ? (char)v.GetInt32() : cur;
				if (v.ValueKind == JsonValueKind.Number) return t == typeof(float) || t == typeof(double) ? Convert.ChangeType(v.GetDouble(), t) : Convert.ChangeType(v.TryGetInt64(out long l) ? l : (long)v.GetDouble(), t);
				if (v.ValueKind == JsonValueKind.String) return Convert.ChangeType(v.GetString(), t, CultureInfo.InvariantCulture);
				return cur;
			}
			if (typeof(Object).IsAssignableFrom(t)) return cur;
			Type e = Elem(t);
			if (e != null)
			{
				if (v.ValueKind != JsonValueKind.Array) return cur;
				var items = new List<object>();
				foreach (JsonElement x in v.EnumerateArray()) items.Add(Read(x, e, Default(e)));
				if (t.IsArray)
				{
					Array a = Array.CreateInstance(e, items.Count);
					for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
					return a;
				}
				var list = (IList)Activator.CreateInstance(t);
				foreach (object x in items) list.Add(x);
				return list;
			}
			if (v.ValueKind != JsonValueKind.Object) return cur;
			object o = cur ?? New(t);
			ReadInto(v, o);
			return o;
		}

		static object Default(Type t)
		{
			if (t == typeof(string)) return "";
			if (t.IsValueType) return Activator.CreateInstance(t);
			return null;
		}
	}
}
