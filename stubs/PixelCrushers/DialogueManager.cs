// Stand-in for the Pixel Crushers Dialogue System's DialogueManager: a singleton that puts the databases
// into Lua and runs one conversation at a time through the dialogue UI in use.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MoonSharp.Interpreter;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
	/// <summary>
	/// Only KeepAllLoaded exists in this stub; the real Dialogue System enum also has
	/// RevertToDefault, which resets to the initial database alone.
	/// </summary>
	public enum DatabaseResetOptions { KeepAllLoaded }

	public class DialogueManager : MonoBehaviour
	{
		public DialogueDatabase initialDatabase;
		public bool dontDestroyOnLoad = true;
		public float minSubtitleSeconds = 2f;          // a line without responses or continue button shows this long at least
		public float subtitleCharsPerSecond = 30f;

		enum Phase { Sequence, Continue, Response }

		class Run
		{
			public Transform actor, conversant;
			public DialogueEntry entry, next;
			public ConversationState state;
			public Phase phase;
			public string waitMessage;
			public bool showsLine, waited;
			public float continueAt = -1;
		}

		static DialogueManager _instance;
		static readonly List<DialogueDatabase> _databases = new List<DialogueDatabase>();
		static DialogueDatabase _master;
		static UnityUIDialogueUI _ui;
		static Run _run;
		static int _depth;

		public static DialogueManager Instance { get { return _instance; } }

		void Awake()
		{
			if (_instance != null && !ReferenceEquals(_instance, this))
			{
				Destroy(gameObject);
				return;
			}
			_instance = this;
			if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
			if (initialDatabase != null) AddDatabase(initialDatabase);
		}

		void OnDestroy()
		{
			if (!ReferenceEquals(_instance, this)) return;
			_instance = null;
			_run = null;
		}

		void Update()
		{
			Run r = _run;
			if (r != null && r.phase == Phase.Continue && r.continueAt >= 0 && Time.time >= r.continueAt) ContinueLine();
			// A sequencer message received since the last frame ends its wait here, as the sequencer runs in the frame.
			else if (r != null && r.phase == Phase.Sequence && r.waited && r.waitMessage == null) TryAdvance(r);
		}

		// Host reset: forget databases, UI and conversation (the Lua state is Lua.Reset's).
		public static void ResetStatics()
		{
			_databases.Clear();
			_master = null;
			_ui = null;
			_run = null;
		}

		public static void AddDatabase(DialogueDatabase database)
		{
			if (database == null || _databases.Contains(database)) return;
			_databases.Add(database);
			_master = null;
			LoadIntoLua(database, false);
		}

		public static void RemoveDatabase(DialogueDatabase database)
		{
			if (_databases.Remove(database)) _master = null;
		}

		// Variables back to their initial values, actors and items to their database fields.
		public static void ResetDatabase(DatabaseResetOptions databaseResetOptions = DatabaseResetOptions.KeepAllLoaded)
		{
			_master = null;
			Lua.ResetTables();
			foreach (DialogueDatabase db in _databases) LoadIntoLua(db, true);
		}

		static void LoadIntoLua(DialogueDatabase db, bool overwrite)
		{
			Table vars = Lua.Globals.Get("Variable").Table;
			foreach (Variable v in db.variables)
			{
				string k = Lua.Key(v.Name);
				if (v.Name != null && (overwrite || vars.Get(k).IsNil())) vars.Set(k, Lua.ParseValue(v.InitialValue));
			}
			foreach (Actor a in db.actors) AssetIntoLua("Actor", a.Name, a, overwrite);
			foreach (Item i in db.items) AssetIntoLua("Item", i.Name, i, overwrite);
			foreach (Conversation c in db.conversations) AssetIntoLua("Conversation", c.id, c, overwrite);
		}

		static void AssetIntoLua(string table, object key, Asset asset, bool overwrite)
		{
			if (key == null) return;
			Table t = Lua.Globals.Get(table).Table;
			DynValue k = key is string ? DynValue.NewString(Lua.Key((string)key)) : DynValue.NewNumber((int)key);
			if (!overwrite && !t.Get(k).IsNil()) return;
			Table fields = new Table(Lua.Environment);
			foreach (Field f in asset.fields)
				if (f.title != null) fields.Set(Lua.Key(f.title), Lua.ParseValue(f.value));
			t.Set(k, DynValue.NewTable(fields));
		}

		public static void UseDialogueUI(GameObject gameObject)
		{
			UnityUIDialogueUI ui = gameObject == null ? null : gameObject.GetComponent<UnityUIDialogueUI>();
			if (ui == null)
			{
				Debug.LogWarning("Dialogue System: UseDialogueUI: no dialogue UI on " + (gameObject == null ? "null" : gameObject.name));
				return;
			}
			if (ui == _ui) return;
			Run r = _run;
			if (r != null && _ui != null) _ui.Close();
			_ui = ui;
			if (r == null) return;
			ui.Open();
			if (r.showsLine) ui.ShowSubtitle(r.state.subtitle);
			if (r.phase == Phase.Response) ui.ShowResponses(r.state.subtitle, r.state.pcResponses);
			ui.ShowContinueButton(r.phase == Phase.Continue);
		}

		public static void StartConversation(string title, Transform actor = null, Transform conversant = null, int initialDialogueEntryID = -1)
		{
			Begin(FindConversation(c => c.Title == title), title, actor, conversant, initialDialogueEntryID);
		}

		static Conversation FindConversation(Predicate<Conversation> match)
		{
			foreach (DialogueDatabase db in _databases)
			{
				Conversation c = db.conversations.Find(match);
				if (c != null) return c;
			}
			return null;
		}

		static DialogueEntry FindEntry(int conversationID, int entryID)
		{
			Conversation c = FindConversation(x => x.id == conversationID);
			return c == null ? null : c.GetDialogueEntry(entryID);
		}

		static Actor FindActor(int id)
		{
			foreach (DialogueDatabase db in _databases)
			{
				Actor a = db.GetActor(id);
				if (a != null) return a;
			}
			return null;
		}

		static bool IsPlayerEntry(DialogueEntry e)
		{
			Actor a = FindActor(e.ActorID);
			return a != null && a.IsPlayer;
		}

		static void Begin(Conversation conv, string what, Transform actor, Transform conversant, int entryID)
		{
			if (conv == null)
			{
				Debug.LogWarning("Dialogue System: conversation '" + what + "' not found");
				return;
			}
			if (_instance == null)
			{
				Debug.LogError("Dialogue System: no DialogueManager to run conversation '" + what + "'");
				return;
			}
			DialogueEntry start = conv.GetDialogueEntry(entryID >= 0 ? entryID : 0);
			if (start == null) start = conv.dialogueEntries.Find(e => e.isRoot);
			if (start == null)
			{
				Debug.LogWarning("Dialogue System: conversation '" + what + "' has no entry " + entryID);
				return;
			}
			StopConversation();
			Run r = new Run { actor = actor, conversant = conversant };
			_run = r;
			Send(r, "OnConversationStart", actor != null ? actor : _instance.transform);
			if (_run != r) return;
			if (_ui != null) _ui.Open();
			Enter(r, start);
		}

		public static void StopConversation()
		{
			Run r = _run;
			if (r == null) return;
			_run = null;
			if (_ui != null) _ui.Close();
			if (_instance != null) Send(r, "OnConversationEnd", r.actor != null ? r.actor : _instance.transform);
		}

		static void Send(Run r, string message, object arg)
		{
			if (_instance == null) return;
			_instance.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (r.actor != null && r.actor.gameObject != _instance.gameObject)
				r.actor.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (r.conversant != null && r.conversant != r.actor && r.conversant.gameObject != _instance.gameObject)
				r.conversant.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		// Reach an entry: run its script, announce the line, start its sequence, show an NPC line.
		static void Enter(Run r, DialogueEntry entry)
		{
			if (++_depth > 500)
			{
				_depth = 0;
				Debug.LogError("Dialogue System: entries loop without a stop at entry " + entry.conversationID + ":" + entry.id);
				StopConversation();
				return;
			}
			try
			{
				r.entry = entry;
				r.next = null;
				r.phase = Phase.Sequence;
				r.waitMessage = null;
				r.waited = false;
				r.continueAt = -1;
				if (!string.IsNullOrWhiteSpace(entry.userScript)) Lua.Run(entry.userScript);
				if (_run != r) return;
				bool player = IsPlayerEntry(entry);
				Subtitle sub = new Subtitle(entry, FindActor(entry.ActorID));
				r.state = new ConversationState(sub, null);
				Send(r, "OnConversationLine", sub);
				if (_run != r) return;
				RunSequence(r, entry.Sequence);
				if (_run != r) return;
				// Player lines are never shown as subtitles in this stub; the real manager can
				// also show player subtitles, depending on its subtitle settings.
				r.showsLine = !player && !string.IsNullOrEmpty(sub.formattedText.text);
				if (r.showsLine && _ui != null) _ui.ShowSubtitle(sub);
				TryAdvance(r);
			}
			finally { _depth = Math.Max(0, _depth - 1); }
		}

		static readonly Regex _command = new Regex(@"^(\w+)\s*\((.*)\)\s*(@.*)?$");

		// Sequence commands: WaitForMessage(X); SendMessage(method[, arg[, GameObject name]]). Others are ignored.
		static void RunSequence(Run r, string sequence)
		{
			// Only WaitForMessage and SendMessage do anything in this stub; the real sequencer
			// runs its full command set and honours an @ start time, which the pattern here
			// accepts but ignores, so each command runs at once.
			foreach (string part in sequence.Split(';'))
			{
				Match m = _command.Match(part.Trim());
				if (!m.Success) continue;
				string[] args = m.Groups[2].Value.Split(',');
				for (int i = 0; i < args.Length; i++) args[i] = args[i].Trim();
				if (m.Groups[1].Value == "WaitForMessage") { r.waitMessage = args[0]; r.waited = true; }
				else if (m.Groups[1].Value == "SendMessage" && args[0].Length > 0)
				{
					// With no third argument, the message goes to the manager's own GameObject,
					// and a given name is only looked up with GameObject.Find; the real
					// SendMessage command sends to the speaker by default and also takes speaker
					// and listener as subjects.
					GameObject target = args.Length > 2 && args[2].Length > 0 ? GameObject.Find(args[2]) : _instance.gameObject;
					if (target == null) Debug.LogWarning("Dialogue System: SendMessage: no GameObject " + args[2]);
					else if (args.Length > 1 && args[1].Length > 0) target.SendMessage(args[0], args[1], SendMessageOptions.DontRequireReceiver);
					else target.SendMessage(args[0], SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		static bool ConditionsHold(DialogueEntry e)
		{
			return string.IsNullOrWhiteSpace(e.conditionsString) || Lua.Run(e.conditionsString).IsTrue;
		}

		// After the sequence: offer the player's responses, else wait out the line (a received message
		// already ended it), else go on or end.
		static void TryAdvance(Run r)
		{
			if (_run != r || r.phase != Phase.Sequence || r.waitMessage != null) return;
			List<Response> responses = new List<Response>();
			foreach (Link link in r.entry.outgoingLinks)
			{
				DialogueEntry dest = FindEntry(link.destinationConversationID, link.destinationDialogueID);
				if (dest == null || !ConditionsHold(dest)) continue;
				if (IsPlayerEntry(dest)) responses.Add(new Response(new FormattedText(dest.ResponseButtonText), dest));
				else if (r.next == null) r.next = dest;
			}
			if (_run != r) return;
			if (responses.Count > 0)
			{
				r.phase = Phase.Response;
				r.state = new ConversationState(r.state.subtitle, responses.ToArray());
				if (_ui != null) _ui.ShowResponses(r.state.subtitle, r.state.pcResponses);
				else Debug.LogWarning("Dialogue System: no dialogue UI to show responses");
				return;
			}
			if (r.showsLine && !r.waited)
			{
				r.phase = Phase.Continue;
				if (_ui != null && _ui.continueButton != null) _ui.ShowContinueButton(true);
				else r.continueAt = Time.time + Mathf.Max(_instance.minSubtitleSeconds, r.state.subtitle.formattedText.text.Length / Mathf.Max(1f, _instance.subtitleCharsPerSecond));
				return;
			}
			Next(r);
		}

		static void Next(Run r)
		{
			if (r.next != null) Enter(r, r.next);
			else StopConversation();
		}

		// The line on screen is done (continue button or its time is up).
		public static void ContinueLine()
		{
			Run r = _run;
			if (r == null || r.phase != Phase.Continue) return;
			if (_ui != null) _ui.ShowContinueButton(false);
			Next(r);
		}

		internal static void OnResponseChosen(Response response)
		{
			Run r = _run;
			if (r == null || r.phase != Phase.Response || response == null || Array.IndexOf(r.state.pcResponses, response) < 0) return;
			if (_ui != null) _ui.HideResponses();
			Enter(r, response.destinationEntry);
		}

		void OnSequencerMessage(string message)
		{
			Run r = _run;
			if (r == null || r.phase != Phase.Sequence || r.waitMessage != message) return;
			r.waitMessage = null;
		}
	}
}
