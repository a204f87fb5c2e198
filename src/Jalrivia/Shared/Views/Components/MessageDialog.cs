/*
 * Sets up a dialog from a MessageDialogConfig. SetConfig writes the title and message, then shows
 * either the single OK button at index 2 or the Yes/No pair at indices 0 and 1. Empty labels are
 * filled with defaults, and click listeners are added. The OK button calls the Yes callback.
 * Dismiss removes the listeners before the base dismissal.
 */
using System;
using Jalrivia.Shared.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Base;
using System.Collections.Generic;

namespace Jalrivia.Shared.Views.Components
{
	public class MessageDialog : Dialog
	{
		public Text title;
		public Text message;
		public List<MessageButton> buttons;
		public const int BUTTON_YESNO = 0;
		public const int BUTTON_OK = 1;

		private MessageDialogConfig config;
		private bool optionChosen;

		/// <summary>
		/// Needs at least three buttons. A buttonType other than the two constants changes only the
		/// title and message text.
		/// </summary>
		public void SetConfig(MessageDialogConfig c)
		{
			config = c;
			title.text = c.title;
			message.text = c.message;
			optionChosen = false;

			if (c.buttonType == BUTTON_OK)
			{
				if (c.okButton.Equals(String.Empty))
				{
					c.okButton = "Ok";
				}

				buttons[2].ButtonLabel.text = c.okButton;
				buttons[0].Button.gameObject.SetActiveSafe(false);
				buttons[1].Button.gameObject.SetActiveSafe(false);
				buttons[2].Button.gameObject.SetActiveSafe(true);
				buttons[2].Button.onClick.AddListener(DidClickYes);
			}
			else if (c.buttonType == BUTTON_YESNO)
			{
				if (c.yesButton.Equals(String.Empty))
				{
					c.yesButton = "Yes";
				}

				if (c.noButton.Equals(String.Empty))
				{
					c.noButton = "No";
				}

				buttons[2].Button.gameObject.SetActiveSafe(false);
				buttons[0].ButtonLabel.text = c.yesButton;
				buttons[1].ButtonLabel.text = c.noButton;
				buttons[0].Button.gameObject.SetActiveSafe(true);
				buttons[1].Button.gameObject.SetActiveSafe(true);
				buttons[0].Button.onClick.AddListener(DidClickYes);
				buttons[1].Button.onClick.AddListener(DidClickNo);
			}
		}

		private void DidClickYes()
		{
			// optionChosen is set only after a callback runs. A click with no callback configured
			// therefore leaves the other choice open.
			if (config.onClickYes != null && !optionChosen)
			{
				config.onClickYes(this);
				optionChosen = true;
			}
		}

		private void DidClickNo()
		{
			if (config.onClickNo != null && !optionChosen)
			{
				config.onClickNo(this);
				optionChosen = true;
			}
		}

		public override void Dismiss()
		{
			buttons[0].Button.onClick.RemoveListener(DidClickYes);
			buttons[2].Button.onClick.RemoveListener(DidClickYes);
			buttons[1].Button.onClick.RemoveListener(DidClickNo);

			base.Dismiss();
		}
	}
}
