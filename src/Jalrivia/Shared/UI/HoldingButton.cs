using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalrivia.Shared.UI
{
	[AddComponentMenu( "Jalrivia/UI/HoldingButton" )]
	public class HoldingButton : Button
	{
		/// <summary>
		/// Event delegates triggered on click.
		/// </summary>
		[Serializable]
		public class ButtonDownEvent : UnityEvent { }

		[Serializable]
		public class ButtonUpEvent : UnityEvent { }

		[SerializeField]
		private ButtonDownEvent _onDown;

		[SerializeField]
		private ButtonUpEvent _onUp;

		protected HoldingButton() { }

		public ButtonDownEvent OnDown
		{
			get { return _onDown; }
			set { _onDown = value; }
		}

		public ButtonUpEvent OnUp
		{
			get { return _onUp; }
			set { _onUp = value; }
		}

		/// <summary>
		/// Invoked on every left-button pointer down while the button is active and interactable,
		/// after the base Button updates its visual state; onClick
		/// still fires separately on release.
		/// </summary>
		public override void OnPointerDown( PointerEventData eventData )
		{
			base.OnPointerDown( eventData );
			if ( eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable() )
				return;
			_onDown.Invoke();
		}

		/// <summary>
		/// Fires on release even when the pointer has left the button.
		/// </summary>
		public override void OnPointerUp( PointerEventData eventData )
		{
			base.OnPointerUp( eventData );
			_onUp.Invoke();
		}
	}
}
