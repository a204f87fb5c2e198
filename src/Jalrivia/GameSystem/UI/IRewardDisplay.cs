namespace Jalrivia.GameSystem.UI
{
	/// <summary>
	/// A reward that fills the item info sub view shown while a pack opens.
	/// </summary>
	public interface IRewardDisplay
	{
		void InitializeRewardDisplay(RewardItemInfoSubView display);
	}
}
