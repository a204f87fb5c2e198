/*
 * Holds the inspector-assigned anchors and prefabs from which the social panel controller creates
 * its inbox, friends, leaderboard and account sub-panels, each under its paired anchor.
 */
using UnityEngine;
using Jalrivia.Shared.MVC.Views;

namespace Jalrivia.GameSystem.UI 
{
	public class SocialPanelView : BaseUIView 
	{
		[Header("Anchors")]
		public RectTransform InboxViewAnchor;
		public RectTransform FriendsViewAnchor;
		public RectTransform LeaderboardViewAnchor;
		public RectTransform AccountViewAnchor;

		[Header("View Prefabs")]
		public InboxView InboxViewPrefab;
		public FriendsView FriendsViewPrefab;
		public LeaderboardController LeaderboardViewPrefab;
		public UserAccountPanelController AccountViewPrefab;
	}
}
