// Stand-in for the Unity engine: Selectable, Button, Toggle, ToggleGroup, Slider and Scrollbar (values and events).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public partial class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

		// Interactable unless a CanvasGroup above turns interaction off (up to one that ignores its parents).
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				var g = t.GetComponent<CanvasGroup>();
				if (g == null || !g.enabled) continue;
				if (!g.interactable) return false;
				if (g.ignoreParentGroups) break;
			}
			return true;
		}

		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }

		public virtual void Select()
		{
			// Unity also returns early while the event system is already selecting something; this
			// stub has no such check.
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public partial class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); } set { m_OnClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// A null event counts as a left click here, whereas Unity reads the button straight
			// away and throws.
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}
	}

	public partial class Toggle : Selectable, IPointerClickHandler
	{
		public enum ToggleTransition { None = 0, Fade = 1 }
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] private bool m_IsOn;
		// Typed as the abstract base so that a prefab's blank placeholders never invent a group.
		[SerializeField] private UIBehaviour m_Group;
		[SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();
		public ToggleTransition toggleTransition = ToggleTransition.Fade;

		public ToggleEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new ToggleEvent()); } set { m_OnValueChanged = value; } }

		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		public ToggleGroup group
		{
			get { return m_Group as ToggleGroup; }
			set
			{
				if (group != null) group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null && IsActive()) Register();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (group != null) Register();
		}

		protected override void OnDisable()
		{
			if (group != null) group.UnregisterToggle(this);
			base.OnDisable();
		}

		private void Register()
		{
			group.RegisterToggle(this);
			// The group keeps one on: a toggle that joins on turns the others off.
			if (m_IsOn) group.NotifyToggleOn(this, true);
		}

		private void Set(bool value, bool sendCallback)
		{
			// In a group that may not be all off, the last toggle on stays on.
			var g = group;
			if (!value && m_IsOn && g != null && !g.allowSwitchOff && IsActive() && !g.ActiveToggles().Any(t => t != this))
				return;
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_IsOn && g != null && IsActive()) g.NotifyToggleOn(this, sendCallback);
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public partial class ToggleGroup : UIBehaviour
	{
		[SerializeField] private bool m_AllowSwitchOff;
		private readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

		// Turns every other toggle of the group off.
		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			// There is no check that the toggle belongs to the group, unlike Unity, which throws
			// ArgumentException for one that does not.
			foreach (var t in m_Toggles.ToArray())
			{
				if (t == toggle || !t.isOn) continue;
				if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
			}
		}

		public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.Where(t => t.isOn).ToList(); }
		public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }
	}

	public partial class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new SliderEvent()); } set { m_OnValueChanged = value; } }

		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }

		public virtual float value { get { return m_Value; } set { Set(value, true); } }

		public float normalizedValue
		{
			get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}

		protected virtual void Set(float input, bool sendCallback)
		{
			// Ordering the bounds lets a reversed range (min 1, max 0) still clamp into 0..1;
			// Unity's slider clamps with them as given.
			float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (m_WholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			if (sendCallback) onValueChanged.Invoke(v);
		}
	}
}
