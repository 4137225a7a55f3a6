// Stand-in for the Pixel Crushers Dialogue System's Lua layer (Lua, Lua.Result), running on MoonSharp.
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using MoonSharp.Interpreter;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
	public static class Lua
	{
		public struct Result
		{
			internal DynValue value;

			public Result(DynValue value) { this.value = value; }

			DynValue V { get { return value ?? DynValue.Nil; } }
			internal bool IsTrue { get { return V.CastToBool(); } }
			public bool HasReturnValue { get { return !V.IsNil(); } }

			public string AsString
			{
				get
				{
					switch (V.Type)
					{
						case DataType.Nil: case DataType.Void: return "nil";
						case DataType.String: return V.String;
						case DataType.Number: return NumberText(V.Number);
						case DataType.Boolean: return V.Boolean ? "true" : "false";
						default: return V.ToPrintString();
					}
				}
			}

			public float AsFloat { get { return (float)AsDouble; } }
			public int AsInt { get { double d = AsDouble; return double.IsNaN(d) || double.IsInfinity(d) ? 0 : (int)d; } }

			internal double AsDouble
			{
				get
				{
					double d;
					if (V.Type == DataType.Number) return V.Number;
					if (V.Type == DataType.String && double.TryParse(V.String, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
					return 0;
				}
			}

			public bool AsBool
			{
				get
				{
					bool b;
					if (V.Type == DataType.Boolean) return V.Boolean;
					if (V.Type == DataType.Number) return V.Number != 0;
					return V.Type == DataType.String && bool.TryParse(V.String.Trim(), out b) && b;
				}
			}

			public override string ToString() { return AsString; }
		}

		static Script _script;
		static readonly string[] _tables = { "Variable", "Actor", "Item", "Conversation" };

		internal static Script Environment
		{
			get
			{
				if (_script == null)
				{
					// MoonSharp takes the stand-in UnityEngine types for Unity and reports its Unity loader failing; hush that once.
					System.IO.TextWriter o = Console.Out;
					Console.SetOut(System.IO.TextWriter.Null);
					try { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Script).TypeHandle); }
					finally { Console.SetOut(o); }
					Script.DefaultOptions.ScriptLoader = new MoonSharp.Interpreter.Loaders.FileSystemScriptLoader();
					_script = new Script(CoreModules.Preset_Complete);
					_script.Options.DebugPrint = s => Debug.Log(s);
					ResetTables();
				}
				return _script;
			}
		}

		internal static Table Globals { get { return Environment.Globals; } }

		// Fresh Variable, Actor, Item (= Quest) and Conversation tables; registered functions stay.
		internal static void ResetTables()
		{
			foreach (string t in _tables) Globals.Set(t, DynValue.NewTable(_script));
			Globals.Set("Quest", Globals.Get("Item"));
		}

		// Drops the whole Lua environment, registered functions included (for a host reset).
		public static void Reset() { _script = null; }

		public static Result Run(string luaCode, bool debug = false, bool allowExceptions = false)
		{
			if (string.IsNullOrWhiteSpace(luaCode)) return new Result(DynValue.Nil);
			try
			{
				DynValue fn;
				// Code is first tried as an expression with "return " put in front, so a bare
				// expression such as "Variable['x'] > 1" yields its value; the real Lua.Run needs
				// an explicit return to give back a value.
				try { fn = Environment.LoadString("return " + luaCode); }
				catch (SyntaxErrorException) { fn = Environment.LoadString(luaCode); }
				DynValue r = Environment.Call(fn);
				if (r.Type == DataType.Tuple) r = r.Tuple.Length > 0 ? r.Tuple[0] : DynValue.Nil;
				Result result = new Result(r);
				if (debug) Debug.Log("Dialogue System: Lua(" + luaCode + ") => " + result.AsString);
				return result;
			}
			catch (Exception e)
			{
				if (allowExceptions) throw;
				InterpreterException ie = e as InterpreterException;
				Debug.LogError("Dialogue System: Lua code '" + luaCode + "' threw exception '" + (ie != null && ie.DecoratedMessage != null ? ie.DecoratedMessage : e.Message) + "'");
				return new Result(DynValue.Nil);
			}
		}

		public static void RegisterFunction(string functionName, object target, MethodInfo method)
		{
			if (method == null)
			{
				Debug.LogError("Dialogue System: Can't register Lua function " + functionName + ": no method");
				return;
			}
			ParameterInfo[] ps = method.GetParameters();
			Globals.Set(functionName, DynValue.NewCallback((ctx, args) =>
			{
				object[] a = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
				{
					Type t = ps[i].ParameterType;
					if (i < args.Count) a[i] = ToClr(args[i], t);
					else a[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : (t.IsValueType ? Activator.CreateInstance(t) : null);
				}
				object r;
				try { r = method.Invoke(method.IsStatic ? null : target, a); }
				catch (TargetInvocationException e) { throw new ScriptRuntimeException(functionName + ": " + e.InnerException); }
				return method.ReturnType == typeof(void) ? DynValue.Nil : ToDyn(r);
			}, functionName));
		}

		static object ToClr(DynValue v, Type t)
		{
			Result r = new Result(v);
			if (t == typeof(string)) return v.IsNil() ? null : r.AsString;
			if (t == typeof(double)) return r.AsDouble;
			if (t == typeof(float)) return r.AsFloat;
			if (t == typeof(int)) return r.AsInt;
			if (t == typeof(long)) return (long)r.AsDouble;
			if (t == typeof(bool)) return v.Type == DataType.String ? r.AsBool : v.CastToBool();
			return v.ToObject();
		}

		internal static DynValue ToDyn(object value)
		{
			if (value == null) return DynValue.Nil;
			if (value is DynValue) return (DynValue)value;
			if (value is bool) return DynValue.NewBoolean((bool)value);
			if (value is string) return DynValue.NewString((string)value);
			if (value is IConvertible && !(value is char) && !(value is Enum)) return DynValue.NewNumber(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			return DynValue.NewString(value.ToString());
		}

		static readonly Regex _number = new Regex(@"^-?\d+(\.\d+)?$");

		// A database field or initial value: number, true/false, a quoted string, else the text itself.
		internal static DynValue ParseValue(string s)
		{
			if (s == null) return DynValue.NewString(string.Empty);
			string t = s.Trim();
			if (_number.IsMatch(t)) return DynValue.NewNumber(double.Parse(t, CultureInfo.InvariantCulture));
			if (string.Equals(t, "true", StringComparison.OrdinalIgnoreCase)) return DynValue.True;
			if (string.Equals(t, "false", StringComparison.OrdinalIgnoreCase)) return DynValue.False;
			if (t.Length >= 2 && t[0] == '"' && t[t.Length - 1] == '"') return DynValue.NewString(t.Substring(1, t.Length - 2));
			return DynValue.NewString(s);
		}

		internal static string NumberText(double d)
		{
			return d == Math.Floor(d) && Math.Abs(d) < 1e15 ? ((long)d).ToString(CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture);
		}

		// Table key for an asset or field name, e.g. "Entry 1 State" -> "Entry_1_State".
		internal static string Key(string name)
		{
			return name == null ? string.Empty : name.Replace(' ', '_').Replace('-', '_');
		}

		// Lua source for a value (tables nested; functions become nil).
		internal static void Serialize(StringBuilder sb, DynValue v)
		{
			switch (v.Type)
			{
				case DataType.Boolean: sb.Append(v.Boolean ? "true" : "false"); break;
				case DataType.Number: sb.Append(double.IsNaN(v.Number) || double.IsInfinity(v.Number) ? "0" : NumberText(v.Number)); break;
				case DataType.String:
					sb.Append('"');
					foreach (char c in v.String)
					{
						if (c == '"' || c == '\\') sb.Append('\\').Append(c);
						else if (c < 32) sb.Append('\\').Append(((int)c).ToString("000"));
						else sb.Append(c);
					}
					sb.Append('"');
					break;
				case DataType.Table:
					sb.Append('{');
					foreach (TablePair p in v.Table.Pairs)
					{
						if (p.Value.Type == DataType.Function || p.Value.Type == DataType.ClrFunction) continue;
						sb.Append('[');
						Serialize(sb, p.Key);
						sb.Append("]=");
						Serialize(sb, p.Value);
						sb.Append(',');
					}
					sb.Append('}');
					break;
				default: sb.Append("nil"); break;
			}
		}
	}
}
