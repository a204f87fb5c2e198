namespace Jalrivia.GameSystem.UI
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A game mode's view on the map (story, dojo challenge, live event) that a MapViewFilter shows.
	/// </summary>
	public interface IMapViewFilter
	{
		RewardInfo RewardInfo { get; set; }
		ZalviDor.Common.BattleResults BattleResults { get; set; }
		Action<bool> SubScreenActivated { get; set; }
		void InitializeView();
		void UpdateFilter();
		void Activated();
		List<FighterInfo> GetLockedAttackers();
		void AbandonMode(Action onSuccess, Action<string> onFail);
	}
}
