// Stand-in for the Unity engine: InputField (text, change and end-of-edit events).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public partial class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new OnChangeEvent()); } set { m_OnValueChanged = value; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit ?? (m_OnEndEdit = new SubmitEvent()); } set { m_OnEndEdit = value; } }
		public bool isFocused { get; private set; }

		public string text
		{
			get { return m_Text; }
			set
			{
				// Only the character limit trims text here; Unity also strips line breaks and tabs
				// in a single-line field and applies the content type's validation.
				var v = value ?? string.Empty;
				if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
				if (v == m_Text) return;
				m_Text = v;
				if (m_TextComponent != null) m_TextComponent.text = v;
				onValueChanged.Invoke(v);
			}
		}

		public void ActivateInputField() { if (IsActive() && IsInteractable()) isFocused = true; }

		// Leaving the field ends the edit.
		public void DeactivateInputField()
		{
			if (!isFocused) return;
			isFocused = false;
			onEndEdit.Invoke(m_Text);
		}
	}
}
