namespace Jalrivia.GameSystem.UI
{
	/// <summary>
	/// A reward that fills one cell of the summary shown after a pack opens.
	/// </summary>
	public interface IRewardSummary
	{
		void InitializeSummaryItem(RewardSummaryItem itemView);
	}
}
