/*
 * Copies translations between the I2 Localization source and the Dialogue System databases of
 * cases FirstCaseToSync through LastCaseToSync. Each synced text has a term key built from the
 * case, a prefix and ids. A missing term is created from the database text. An existing term
 * overwrites the database fields, with English going to the base field and each other language
 * going to a field named after it. SyncDialogueSystemWithI2 must run first, because it sets the
 * shared source, language codes and language names that every sync method reads. SyncCaseDB then
 * loads the shared db that the per-category methods use.
 */
using I2.Loc;
using PixelCrushers.DialogueSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationHandler : MonoBehaviour {

	DialogueDatabase db;
	LanguageSource ls;

	string[] langCodes;
	List<string> langs;

	/// <summary>
	/// Inclusive range, so the defaults sync only case 2.
	/// </summary>
	public int FirstCaseToSync = 2;
	public int LastCaseToSync = 2;

	[Space(10)]
	[Header("Spreadsheet prefixes")]
	public string dialogueEntryPrefix = "D-E";
	public string itemPrefix = "ITEM";
	public string actorPrefix = "ACTOR";

	void Start ()
	{
	}
	
	private bool SyncCaseDB(int caseID)
	{
		// Loads "Case<N>/CaseDB" from Resources into the shared db used by the three sync methods
		// that follow.
		db = Resources.Load("Case" + caseID + "/CaseDB") as DialogueDatabase;
		bool tempSync = false;
		bool didSync = false;

		// Sync Dialogue Entries in each case.
		didSync = SyncCaseDialogueEntries(caseID);
		tempSync = tempSync || didSync;
		
		// Sync Items
		didSync = SyncCaseQuests(caseID);
		tempSync = tempSync || didSync;

		didSync = SyncCaseActors(caseID);
		tempSync = tempSync || didSync;

		return tempSync;
	}

	private bool SyncCaseActors(int caseID)
	{
		bool tempSync = false;
		bool didSync = false;

		string caseLabel = "case" + caseID;

		foreach (Actor actor in db.actors)
		{
			// Produces keys such as "case2_ACTOR_5_Name" for actor 5 in case 2.
			string dbPath = caseLabel + "_" + actorPrefix + "_" + actor.id;
			List<Field> fields = actor.fields;
			
			didSync = SyncField("Name", fields, dbPath + "_Name");
			tempSync = tempSync || didSync;

			didSync = SyncField("Description", fields, dbPath + "_Description");
			tempSync = tempSync || didSync;

			didSync = SyncField("short", fields, dbPath + "_short");
			tempSync = tempSync || didSync;
		}

		return tempSync;
	}

	/// <summary>
	/// Returns true only when a new term was created. A field with no matching title is skipped.
	/// Language slot i of the term is assumed to line up with langCodes[i] and langs[i].
	/// </summary>
	private bool SyncField(string fieldTitle, List<Field> fields, string termKey)
	{
		bool tempSync = false;

		Field nameField = fields.Find(x => x.title == fieldTitle);

		if (nameField != null)
		{
			TermData nameTerm = ls.GetTermData(termKey);
			// Term does not exist
			if (nameTerm == null)
			{
				nameTerm = ls.AddTerm(termKey);
				// A new term gets only its first language slot, filled from the database text.
				nameTerm.Languages[0] = nameField.value;

				tempSync = true;
			}
			else
			{
				for (int langKeyID = 0; langKeyID < nameTerm.Languages.Length; langKeyID++)
				{
					string termText = nameTerm.Languages[langKeyID];

					// First, set the english from I2, if any
					if (langCodes[langKeyID] == "en")
					{
						nameField.value = termText;
					}
					// Set only the other languages translation, because the first one is English.
					else
					{
						// Non-English text goes to a field titled like "Name Spanish", which must
						// exist in the database.
						Field langField = fields.Find(x => x.title == fieldTitle + " " + langs[langKeyID]);
						langField.value = termText;
					}
				}
			}
		}

		return tempSync;
	}

	private bool SyncCaseDialogueEntries(int caseID)
	{
		string caseLabel = "case" + caseID;
		List<Conversation> conversations = db.conversations;

		bool tempSync = false;

		for (int conversationIndex = 0; conversationIndex < db.conversations.Count; conversationIndex++)
		{
			List<DialogueEntry> entries = conversations[conversationIndex].dialogueEntries;
			for (int dialogueEntryIndex = 0; dialogueEntryIndex < entries.Count; dialogueEntryIndex++)
			{
				// Keys look like "case2_D-E_<conversation id>_<entry id>".
				string dbPath = caseLabel + "_" + dialogueEntryPrefix + "_" + conversations[conversationIndex].id + "_" + entries[dialogueEntryIndex].id;

				TermData entryTerm = ls.GetTermData(dbPath);
				// Term does not exist
				if (entryTerm == null)
				{
					entryTerm = ls.AddTerm(dbPath);
					entryTerm.Languages[0] = entries[dialogueEntryIndex].DefaultDialogueText;

					tempSync = true;
				}
				else
				{
					for (int langKeyID = 0; langKeyID < entryTerm.Languages.Length; langKeyID++)
					{
						string termText = entryTerm.Languages[langKeyID];

						// First, set the english from the case_chapter_vignette_cutscene_line because its a Master term.
						if (langCodes[langKeyID] == "en")
						{
							entries[dialogueEntryIndex].DefaultDialogueText = termText;
						}
						// Set only the other languages translation, because the first one is English.
						else
						{
							// Non-English dialogue text goes to the entry field titled with the
							// language name alone, e.g. "French".
							Field langField = entries[dialogueEntryIndex].fields.Find(x => x.title == langs[langKeyID]);
							langField.value = termText;
						}
					}
				}
			}
		}

		return tempSync;
	}

	private bool SyncCaseQuests(int caseID)
	{
		bool tempSync = false;
		bool didSync = false;

		string caseLabel = "case" + caseID;

		foreach (Item quest in db.items)
		{
			List<Field> fields = quest.fields;

			// Every item must have an "Entry Count" field holding an integer; entries are numbered
			// from 1 up to it.
			int entryCount = System.Convert.ToInt32(fields.Find(x => x.title == "Entry Count").value);
			for (int entryIndex = 1; entryIndex <= entryCount; entryIndex++)
			{
				string dbPath = caseLabel + "_" + itemPrefix + "_" + quest.id + "_Entry-" + entryIndex;

				didSync = SyncField("Entry " + entryIndex, fields, dbPath);
				tempSync = tempSync || didSync;

				// Entry descriptions are synced only for the item whose id is 4.
				if (quest.id == 4)
				{
					didSync = SyncField("Entry " + entryIndex + " Description", fields, dbPath + "_Description");
					tempSync = tempSync || didSync;
				}
			}
		}

		return tempSync;
	}

	public void SyncDialogueSystemWithI2()
	{
		// Uses the first I2 language source.
		ls = LocalizationManager.Sources[0];

		langCodes = StartScreen.Instance.LanguageCodes;
		langs = new List<string>();

		// langs is indexed like langCodes, so it stays aligned only when every code is one of the
		// five handled here.
		for(int i = 0; i < langCodes.Length; i++)
		{
			switch(langCodes[i])
			{
				case "en":
					langs.Add("English");
					break;
				case "es":
					langs.Add("Spanish");
					break;
				case "de":
					langs.Add("German");
					break;
				case "fr":
					langs.Add("French");
					break;
				case "it":
					langs.Add("Italian");
					break;
				default:
					break;
			}
		}

		bool tempSync = false;

		for(int caseID = FirstCaseToSync; caseID <= LastCaseToSync; caseID++)
		{
			bool didSync = SyncCaseDB(caseID);
			tempSync = tempSync || didSync;
		}
	}

	/// <summary>
	/// Waits for the request to finish and only logs an error if there is one.
	/// </summary>
	private IEnumerator ExportI2(WWW www)
	{
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			//Error if cannot connect to spreadsheet.
			Debug.Log("Error synchronising localization spreadsheet: " + www.error);
		}

		yield break;
	}
}
