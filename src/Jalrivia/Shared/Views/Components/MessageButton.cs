/*
 * Awake finds the Button on this object and the first Text below it, so a dialog can relabel and
 * wire up the button.
 */
using System;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.Shared.Views.Components
{
	[Serializable]
	[RequireComponent( typeof( Button ) )]
	public class MessageButton : BaseMonoBehaviour
	{
		public Text ButtonLabel { get; private set; }
		public Button Button { get; private set; }

		private void Awake()
		{
			if ( Button == null )
			{
				Button = GetComponent<Button>();
			}

			if ( ButtonLabel == null )
			{
				ButtonLabel = GetComponentInChildren<Text>();
			}
		}
	}
}
