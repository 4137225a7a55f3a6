// Stand-in for Unity's UI controls (UnityEngine.UI): Selectable, Button, InputField.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public Graphic targetGraphic;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		/// <summary>
		/// Only the flag is read here, whereas Unity's Selectable also refuses interaction when a
		/// parent CanvasGroup disallows it.
		/// </summary>
		public virtual bool IsInteractable() { return m_Interactable; }
		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); } set { m_OnClick = value; } }

		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left) Press();
		}

		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = "";
		public Text textComponent;
		public Graphic placeholder;
		public int characterLimit;
		public OnValidateInput onValidateInput;
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new OnChangeEvent()); } set { m_OnValueChanged = value; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit ?? (m_OnEndEdit = new SubmitEvent()); } set { m_OnEndEdit = value; } }
		public bool isFocused { get; private set; }

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
				if (m_Text == value) return;
				m_Text = value;
				UpdateLabel();
				onValueChanged.Invoke(m_Text);
			}
		}

		// Focus selects the whole text, so the next typed character replaces it.
		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			// Focus is taken at once in this stub, whereas Unity's InputField becomes focused only
			// on its next update.
			isFocused = true;
			Select();
		}

		public void DeactivateInputField()
		{
			if (!isFocused) return;
			isFocused = false;
			onEndEdit.Invoke(m_Text);
		}

		// One keystroke at the end of the typed string; the validator may drop it by answering '\0'.
		internal string TypeChar(string typed, char c)
		{
			if (onValidateInput != null) c = onValidateInput(typed, typed.Length, c);
			if (c == '\0' || (characterLimit > 0 && typed.Length >= characterLimit)) return typed;
			typed += c;
			text = typed;
			return typed;
		}

		void UpdateLabel()
		{
			if (textComponent != null) textComponent.text = m_Text;
			if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
		}

		protected virtual void OnEnable() { UpdateLabel(); }
		protected virtual void OnDisable() { isFocused = false; }
	}
}
