// Stand-in for the Pixel Crushers Dialogue System's data model: DialogueDatabase (a JSON .asset read by
// JsonUtility), Asset, Actor, Item, Variable, Conversation, DialogueEntry, Link and Field.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
	[Serializable]
	public class Field
	{
		public string title;
		public string value;

		public Field() { }
		public Field(string title, string value) { this.title = title; this.value = value; }

		public static Field Lookup(List<Field> fields, string title) { return fields == null ? null : fields.Find(f => f.title == title); }
		public static string LookupValue(List<Field> fields, string title) { Field f = Lookup(fields, title); return f == null ? null : f.value; }

		public static void SetValue(List<Field> fields, string title, string value)
		{
			Field f = Lookup(fields, title);
			if (f != null) f.value = value;
			else fields.Add(new Field(title, value));
		}
	}

	[Serializable]
	public class Asset
	{
		public int id;
		public List<Field> fields = new List<Field>();

		public string Name { get { return Field.LookupValue(fields, "Name"); } }
	}

	[Serializable]
	public class Actor : Asset
	{
		public bool IsPlayer { get { return string.Equals(Field.LookupValue(fields, "IsPlayer"), "True", StringComparison.OrdinalIgnoreCase); } }
	}

	[Serializable]
	public class Item : Asset { }

	[Serializable]
	public class Variable : Asset
	{
		public string InitialValue { get { return Field.LookupValue(fields, "Initial Value"); } }
	}

	[Serializable]
	public class Link
	{
		public int destinationConversationID;
		public int destinationDialogueID;
	}

	[Serializable]
	public class DialogueEntry
	{
		public int id;
		public int conversationID;
		public bool isRoot;
		public List<Field> fields = new List<Field>();
		public string conditionsString = string.Empty;
		public string userScript = string.Empty;
		public List<Link> outgoingLinks = new List<Link>();

		public string Title { get { return Field.LookupValue(fields, "Title"); } }
		public int ActorID { get { return ToInt(Field.LookupValue(fields, "Actor")); } }
		public string Sequence { get { return Field.LookupValue(fields, "Sequence") ?? string.Empty; } }
		public string DefaultDialogueText
		{
			get { return Field.LookupValue(fields, "Dialogue Text") ?? string.Empty; }
			set { Field.SetValue(fields, "Dialogue Text", value); }
		}

		// The line in Localization.Language (a field named after the language), else Dialogue Text.
		public string SubtitleText { get { return Localized(Localization.Language) ?? DefaultDialogueText; } }

		// Menu Text (localized "Menu Text <language>" first), else the dialogue text.
		public string ResponseButtonText
		{
			get
			{
				string lang = Localization.Language;
				return (string.IsNullOrEmpty(lang) ? null : Localized("Menu Text " + lang)) ?? Localized(lang) ??
					Localized("Menu Text") ?? DefaultDialogueText;
			}
		}

		string Localized(string title)
		{
			if (string.IsNullOrEmpty(title)) return null;
			string v = Field.LookupValue(fields, title);
			return string.IsNullOrEmpty(v) ? null : v;
		}

		/// <summary>
		/// A missing or unparsable Actor field gives -1, so GetActor finds no actor. The Dialogue
		/// System's own integer field lookup gives 0 in that case.
		/// </summary>
		static int ToInt(string s) { int i; return int.TryParse(s, out i) ? i : -1; }
	}

	[Serializable]
	public class Conversation : Asset
	{
		public List<DialogueEntry> dialogueEntries = new List<DialogueEntry>();

		public string Title { get { return Field.LookupValue(fields, "Title"); } }
		public DialogueEntry GetDialogueEntry(int dialogueEntryID) { return dialogueEntries.Find(e => e.id == dialogueEntryID); }
	}

	public class DialogueDatabase : ScriptableObject
	{
		public List<Actor> actors = new List<Actor>();
		public List<Item> items = new List<Item>();
		public List<Variable> variables = new List<Variable>();
		public List<Conversation> conversations = new List<Conversation>();

		public Actor GetActor(int id) { return actors.Find(a => a.id == id); }
		public Conversation GetConversation(int conversationID) { return conversations.Find(c => c.id == conversationID); }
	}
}
