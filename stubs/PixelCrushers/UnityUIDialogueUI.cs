// Stand-in for the Pixel Crushers Dialogue System's Unity UI dialogue UI: UnityUIDialogueUI (subtitle text,
// response buttons made from a template, continue button), UnityUIResponseButton, Response, FormattedText,
// Subtitle and ConversationState.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace PixelCrushers.DialogueSystem
{
	/// <summary>
	/// Only [var=X] markup is replaced in this stub; other markup that the real Dialogue System
	/// parses, such as [lua(...)] and [em#] tags, stays in the text as written.
	/// </summary>
	public class FormattedText
	{
		public string text;
		// [var=X] markup shows the Lua variable's value.
		public FormattedText(string text) { this.text = Regex.Replace(text ?? string.Empty, @"\[var=([^\]]+)\]", m => DialogueLua.GetVariable(m.Groups[1].Value).AsString); }
	}

	public class Response
	{
		public FormattedText formattedText;
		public DialogueEntry destinationEntry;
		public bool enabled = true;

		public Response(FormattedText formattedText, DialogueEntry destinationEntry)
		{
			this.formattedText = formattedText;
			this.destinationEntry = destinationEntry;
		}
	}

	public class Subtitle
	{
		public DialogueEntry dialogueEntry;
		public FormattedText formattedText;
		public string sequence;
		public Actor speaker;

		public Subtitle(DialogueEntry entry, Actor speaker)
		{
			dialogueEntry = entry;
			this.speaker = speaker;
			formattedText = new FormattedText(entry.SubtitleText);
			sequence = entry.Sequence;
		}
	}

	public class ConversationState
	{
		public Subtitle subtitle;
		public Response[] pcResponses;

		public ConversationState(Subtitle subtitle, Response[] pcResponses)
		{
			this.subtitle = subtitle;
			this.pcResponses = pcResponses;
		}
	}

	public class UnityUIResponseButton : MonoBehaviour
	{
		public Button button;
		public Text label;
		public Response response { get; set; }

		public void OnClick() { DialogueManager.OnResponseChosen(response); }
	}

	public class UnityUIDialogueUI : MonoBehaviour
	{
		public GameObject dialoguePanel;                 // optional: shown while a conversation runs
		public Text subtitleText;                        // NPC line
		public Text npcNameText;                         // optional: speaker's Name
		public UnityUIResponseButton responseButtonTemplate;
		public Transform responsePanel;                  // parent of the buttons; the template's parent when null
		public Button continueButton;                    // optional: shown while a line waits; else a timer moves on

		readonly List<GameObject> _buttons = new List<GameObject>();
		bool _continueHooked;

		public virtual void Open()
		{
			if (dialoguePanel != null) dialoguePanel.SetActive(true);
			if (responseButtonTemplate != null) responseButtonTemplate.gameObject.SetActive(false);
			ShowContinueButton(false);
		}

		public virtual void Close()
		{
			HideResponses();
			ShowContinueButton(false);
			if (dialoguePanel != null) dialoguePanel.SetActive(false);
		}

		public virtual void ShowSubtitle(Subtitle subtitle)
		{
			if (subtitleText != null) subtitleText.text = subtitle.formattedText.text;
			if (npcNameText != null) npcNameText.text = subtitle.speaker != null ? DialogueLua.GetLocalizedActorField(subtitle.speaker.Name, "Name").AsString : string.Empty;
		}

		public virtual void ShowResponses(Subtitle subtitle, Response[] responses)
		{
			HideResponses();
			if (responseButtonTemplate == null)
			{
				Debug.LogWarning("Dialogue System: " + name + " has no response button template");
				return;
			}
			responseButtonTemplate.gameObject.SetActive(false);
			Transform parent = responsePanel != null ? responsePanel : responseButtonTemplate.transform.parent;
			foreach (Response r in responses)
			{
				GameObject go = Instantiate(responseButtonTemplate.gameObject, parent);
				UnityUIResponseButton b = go.GetComponent<UnityUIResponseButton>();
				b.response = r;
				Transform lt = go.transform.Find("Label");
				Text t = b.label != null ? b.label : (lt != null ? lt.GetComponent<Text>() : null);
				if (t != null) t.text = r.formattedText.text;
				Button btn = b.button != null ? b.button : go.GetComponent<Button>();
				if (btn != null)
				{
					btn.interactable = r.enabled;
					// A template wired in the scene (persistent calls) keeps its own click handling.
					if (btn.onClick.GetPersistentEventCount() == 0) btn.onClick.AddListener(b.OnClick);
				}
				go.SetActive(true);
				_buttons.Add(go);
			}
		}

		public virtual void HideResponses()
		{
			foreach (GameObject go in _buttons)
			{
				if (go == null) continue;
				go.SetActive(false);
				Destroy(go);
			}
			_buttons.Clear();
		}

		internal void ShowContinueButton(bool show)
		{
			if (continueButton == null) return;
			if (!_continueHooked) continueButton.onClick.AddListener(OnContinue);
			_continueHooked = true;
			continueButton.gameObject.SetActive(show);
		}

		public void OnContinue() { DialogueManager.ContinueLine(); }
	}
}
