/*
 * Shows inbox messages in a grid. Each InboxListElement fills its title, description and date from
 * its InboxMessageModel, tints them by read state, and passes itself to OpenMailCallback when
 * opened. InboxListView refreshes the grid and shows NoMessagesText only when no items result.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Extensions;

using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.UI;
using UI.Services;

namespace Jalrivia.GameSystem.UI
{
	public class InboxListElement : FillableGridItem
	{
		public InboxMessageModel messageInfo;
		public Action<InboxListElement> OpenMailCallback;

		public Button OpenMailButton;
		public Text Title;
		public Text Description;
		public Text Date;

		public override void Initialize()
		{
			base.Initialize();

			// GridObject is expected to be an InboxMessageModel, since the lines below read from
			// messageInfo directly.
			messageInfo = GridObject as InboxMessageModel;

			this.Title.text = messageInfo.Definition.title;
			this.Description.text = messageInfo.Definition.description;
			this.Date.text = messageInfo.ReadableCreationDate;

			SetMessageReadStatus();

			OpenMailButton.onClick.AddListener(OnOpenMessage);
		}

		/// <summary>
		/// Public so the read colors can be applied again after IsRead changes: gray for read,
		/// white for unread.
		/// </summary>
		public void SetMessageReadStatus()
		{
			if(messageInfo.IsRead)
			{
				SetTextAsRead();
			}
			else
			{
				SetTextAsUnread();
			}
		}

		private void SetTextAsRead()
		{
			Title.color = Color.gray;
			Description.color = Color.gray;
			Date.color = Color.gray;
		}

		private void SetTextAsUnread()
		{
			Title.color = Color.white;
			Description.color = Color.white;
			Date.color = Color.white;
		}

		private void OnOpenMessage()
		{
			if(OpenMailCallback != null)
				OpenMailCallback(this);
		}
	}

	public class InboxListView : FillableGrid<InboxListElement>
	{
		public GameObject NoMessagesText;

		public override void RefreshList<ObjectType>(List<ObjectType> objects, Action onRefreshComplete, InboxListElement gridItemPrefab = null, int fillCount = -1, bool clearGrid = true)
		{
			base.RefreshList(objects, onRefreshComplete, gridItemPrefab, fillCount, clearGrid);
			// Checked after the base refresh, so zero messages give zero items and show the text.
			NoMessagesText.SetActiveSafe(GridItems.Count <= 0);
		}
	}

}
