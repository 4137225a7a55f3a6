// Stand-in for the Pixel Crushers Dialogue System's Lua data access: DialogueLua, QuestLog, QuestState,
// Localization and PersistentDataManager (the Lua state as a save string).
using System;
using System.Text;
using MoonSharp.Interpreter;

namespace PixelCrushers.DialogueSystem
{
	public static class Localization
	{
		public static string Language = string.Empty;
	}

	public static class DialogueLua
	{
		static Table T(string name)
		{
			DynValue t = Lua.Globals.Get(name);
			if (t.Type == DataType.Table) return t.Table;
			Table n = new Table(Lua.Environment);
			Lua.Globals.Set(name, DynValue.NewTable(n));
			if (name == "Item") Lua.Globals.Set("Quest", DynValue.NewTable(n));
			return n;
		}

		public static Lua.Result GetVariable(string variable) { return new Lua.Result(T("Variable").Get(Lua.Key(variable))); }
		public static void SetVariable(string variable, object value) { T("Variable").Set(Lua.Key(variable), Lua.ToDyn(value)); }
		public static bool DoesVariableExist(string variable) { return !T("Variable").Get(Lua.Key(variable)).IsNil(); }

		public static Lua.Result GetQuestField(string questName, string fieldName) { return GetField("Item", questName, fieldName); }
		public static void SetQuestField(string questName, string fieldName, object value) { SetField("Item", questName, fieldName, value); }
		public static Lua.Result GetLocalizedQuestField(string questName, string fieldName) { return GetLocalizedField("Item", questName, fieldName); }
		public static Lua.Result GetActorField(string actorName, string fieldName) { return GetField("Actor", actorName, fieldName); }
		public static Lua.Result GetLocalizedActorField(string actorName, string fieldName) { return GetLocalizedField("Actor", actorName, fieldName); }

		static Lua.Result GetField(string table, string element, string field)
		{
			DynValue e = T(table).Get(Lua.Key(element));
			return new Lua.Result(e.Type == DataType.Table ? e.Table.Get(Lua.Key(field)) : DynValue.Nil);
		}

		static void SetField(string table, string element, string field, object value)
		{
			Table t = T(table);
			DynValue e = t.Get(Lua.Key(element));
			if (e.Type != DataType.Table)
			{
				e = DynValue.NewTable(Lua.Environment);
				t.Set(Lua.Key(element), e);
			}
			e.Table.Set(Lua.Key(field), Lua.ToDyn(value));
		}

		// "<field> <Localization.Language>" when it holds text, else the field itself.
		static Lua.Result GetLocalizedField(string table, string element, string field)
		{
			if (!string.IsNullOrEmpty(Localization.Language))
			{
				Lua.Result r = GetField(table, element, field + " " + Localization.Language);
				if (r.HasReturnValue && r.AsString.Length > 0) return r;
			}
			return GetField(table, element, field);
		}
	}

	/// <summary>
	/// Only four state names are read back in this stub; any other text, including the real
	/// system's returnToNPC and grantable states, gives Unassigned.
	/// </summary>
	public enum QuestState { Unassigned, Active, Success, Failure, Abandoned }

	public static class QuestLog
	{
		public static QuestState StringToState(string s)
		{
			switch ((s ?? string.Empty).Trim().ToLowerInvariant())
			{
				case "active": return QuestState.Active;
				case "success": return QuestState.Success;
				case "failure": return QuestState.Failure;
				case "abandoned": return QuestState.Abandoned;
				default: return QuestState.Unassigned;
			}
		}

		public static QuestState GetQuestEntryState(string questName, int entryNumber)
		{
			return StringToState(DialogueLua.GetQuestField(questName, "Entry " + entryNumber + " State").AsString);
		}

		public static void SetQuestEntryState(string questName, int entryNumber, string state)
		{
			DialogueLua.SetQuestField(questName, "Entry " + entryNumber + " State", state);
		}

		public static string GetQuestEntry(string questName, int entryNumber)
		{
			Lua.Result r = DialogueLua.GetLocalizedQuestField(questName, "Entry " + entryNumber);
			return r.HasReturnValue ? r.AsString : string.Empty;
		}

		public static int GetQuestEntryCount(string questName)
		{
			return DialogueLua.GetQuestField(questName, "Entry Count").AsInt;
		}
	}

	public static class PersistentDataManager
	{
		static readonly string[] _saved = { "Variable", "Actor", "Item" };

		// Lua source "return {Variable={...},Actor={...},Item={...}}".
		public static string GetSaveData()
		{
			StringBuilder sb = new StringBuilder("return {");
			foreach (string n in _saved)
			{
				sb.Append(n).Append('=');
				Lua.Serialize(sb, Lua.Globals.Get(n));
				sb.Append(',');
			}
			return sb.Append('}').ToString();
		}

		// Each saved variable, actor and item replaces the current one; the rest stay as loaded.
		public static void ApplySaveData(string saveData)
		{
			if (string.IsNullOrEmpty(saveData)) return;
			DynValue data;
			try { data = Lua.Environment.DoString(saveData); }
			catch (Exception e)
			{
				UnityEngine.Debug.LogError("Dialogue System: bad save data: " + e.Message);
				return;
			}
			if (data.Type != DataType.Table) return;
			foreach (string n in _saved)
			{
				DynValue saved = data.Table.Get(n);
				if (saved.Type != DataType.Table) continue;
				DynValue cur = Lua.Globals.Get(n);
				if (cur.Type != DataType.Table)
				{
					cur = DynValue.NewTable(Lua.Environment);
					Lua.Globals.Set(n, cur);
					if (n == "Item") Lua.Globals.Set("Quest", cur);
				}
				foreach (TablePair p in saved.Table.Pairs) cur.Table.Set(p.Key, p.Value);
			}
		}
	}
}
