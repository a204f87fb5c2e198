/*
 * Shows the inbox as one list panel inside an animated filter group. Initialize must run first,
 * because it creates the list under its anchor and every later refresh fills that list. Each
 * refresh copies the shared inbox service's messages that are not marked for deletion, hands them
 * to the list, and, once the list has built its rows, wires each row's open handler and counts the
 * unread rows. Opening a row creates a message view over the same filtered list, and that view's
 * callback rebuilds the list again.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views.Components;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	public class InboxView : BaseMonoBehaviour, IAnimatablePanelFilterItem
	{
		[Header("Anchors")]
		public RectTransform InboxListPanelAnchor;

		[Header("View Prefabs")]
		public InboxListView					InboxListPrefab;

		[Header("Message View Prefab")]
		public InboxMessageController			MessagePrefab;

		private InboxListView					inboxListView;

		private Action<string>					OnViewUdpdate;

		private InboxMessageController			messagePregabInstance;

		public List< Model.InboxMessageModel > AvailableMsgList {get; private set;}

		public void Initialize()
		{
			inboxListView = Instantiate( InboxListPrefab );
			inboxListView.transform.SetParent( InboxListPanelAnchor, false );
		}

		public void RefreshInboxView()
		{			
			OnInboxUpdated( true );

			// The refresh rebuilds the list first, and only then closes a message view left open
			// from an earlier visit.
			if( messagePregabInstance != null )
			{
				messagePregabInstance.OnClose( false );
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
		}

		private void OnInboxUpdated( bool updated )
		{
			AvailableMsgList = new List<Model.InboxMessageModel>();

			foreach( var data in InboxService.Instance.InboxList )
			{
				if( data.ToDelete == false )
				{
					AvailableMsgList.Add( data );
				}
			}

			// The lambda below captures this counter, so it starts again at zero on every refresh
			// and counts only after the list has built its rows.
			int unreadCount = 0;

			inboxListView.RefreshList( AvailableMsgList, () => 
				{
					for( int index = 0; index < inboxListView.GridItems.Count; index++ )
					{
						inboxListView.GridItems[ index ].OpenMailCallback = OnOpenMail;

						unreadCount = ( inboxListView.GridItems[ index ].messageInfo.IsRead == false ) ? unreadCount + 1 : unreadCount;
					}
					if( OnViewUdpdate != null )
					{
						OnViewUdpdate( ( unreadCount <= 0 ) ? string.Empty : unreadCount.ToString() );
					}
				} );
		}

		private void OnOpenMail( InboxListElement msgElement )
		{
			messagePregabInstance = Instantiate( MessagePrefab );
			messagePregabInstance.transform.SetParent( this.transform, false );
			// The message view receives the whole filtered list and the position of the clicked
			// message in it, so it can step through neighbouring messages; its callback refreshes
			// this inbox.
			messagePregabInstance.Initialize( AvailableMsgList,
				AvailableMsgList.IndexOf( msgElement.messageInfo ),
				() => 
				{
					OnInboxUpdated( true );
				});		
		}

		public int FilterType { get; set; }

		public Jalrivia.Shared.Views.Components.AnimatablePanel AnimatablePanel { get; set; }

		public void InitializeItem()
		{
		}

		public void Activated()
		{
			RefreshInboxView();
		}

		public void Deactivated()
		{
		}

		public void Animate( int state )
		{
			// The panel is selected when the filter's state equals its own FilterType, and
			// AnimatablePanel.Animate receives the negation of that test.
			bool animationDone = ( state == FilterType );
			if( animationDone )
			{
				Activated();
			}
			else
			{
				Deactivated();
			}

			AnimatablePanel.Animate( !animationDone );
		}
	}
}
