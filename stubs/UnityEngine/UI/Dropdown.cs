// Stand-in for the Unity engine: Dropdown (options, value, shown caption; the open list is an empty object).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class Dropdown : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] private string m_Text;
			[SerializeField] private Sprite m_Image;

			public OptionData() { }
			public OptionData(string text) { m_Text = text; }
			public OptionData(Sprite image) { m_Image = image; }
			public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }

			public string text { get { return m_Text; } set { m_Text = value; } }
			public Sprite image { get { return m_Image; } set { m_Image = value; } }
		}

		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] private Text m_CaptionText;
		[SerializeField] private Image m_CaptionImage;
		[SerializeField] private int m_Value;
		[SerializeField] private List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
		private GameObject m_Dropdown;

		public List<OptionData> options { get { return m_Options ?? (m_Options = new List<OptionData>()); } set { m_Options = value; RefreshShownValue(); } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new DropdownEvent()); } set { m_OnValueChanged = value; } }

		public int value { get { return m_Value; } set { Set(value, true); } }

		private void Set(int input, bool sendCallback)
		{
			int v = options.Count == 0 ? 0 : Mathf.Clamp(input, 0, options.Count - 1);
			if (v == m_Value) return;
			m_Value = v;
			RefreshShownValue();
			if (sendCallback) onValueChanged.Invoke(v);
		}

		public void RefreshShownValue()
		{
			var data = m_Value >= 0 && m_Value < options.Count ? options[m_Value] : null;
			// Unity also enables the caption image only when it has a sprite; this stub leaves the
			// enabled flag alone.
			if (m_CaptionText != null) m_CaptionText.text = data != null && data.text != null ? data.text : string.Empty;
			if (m_CaptionImage != null) m_CaptionImage.sprite = data != null ? data.image : null;
		}

		public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }

		public void AddOptions(List<string> options)
		{
			foreach (var o in options) this.options.Add(new OptionData(o));
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}

		// The open list is an empty child object until Hide.
		public void Show()
		{
			if (!IsActive() || !IsInteractable() || m_Dropdown != null) return;
			// This makes an empty child with no items, unlike Unity, which clones the template and
			// adds an item per option.
			m_Dropdown = new GameObject("Dropdown List");
			m_Dropdown.transform.SetParent(transform, false);
		}

		protected virtual void DestroyDropdownList(GameObject dropdownList) { Destroy(dropdownList); }

		public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
	}
}
