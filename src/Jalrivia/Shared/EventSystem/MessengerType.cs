namespace Jalrivia.Shared.EventSystem
{
	/// <summary>
	/// Event names broadcast through Messenger; callers use ToString() as the name.
	/// </summary>
	public enum MessengerType
	{
		BackPressedMsg,
		ShowTransitionScreenMsg,
		HideTransitionScreenMsg,
		ShowBGTypeMsg,
		UnlockChestMsg,
		VaultSlotRefreshMsg,
		RewardPanelDismissed
	}
}
