/*
 * Lists suggested friends as a fillable grid of friend rows that can also join an animated panel
 * filter group. Its activation hooks are empty, so a change of filter state only animates it.
 */
using UnityEngine;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI 
{
	public class SuggestedListView : FillableGrid< FriendsListElement >, IAnimatablePanelFilterItem
	{
		public int FilterType { get; set; }
		public AnimatablePanel AnimatablePanel { get; set; }

		public void InitializeItem()
		{
		}

		public void Activated()
		{
		}

		public void Deactivated()
		{
		}

		public void Animate( int state ) 
		{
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
