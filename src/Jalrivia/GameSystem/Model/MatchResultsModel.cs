/*
 * Holds one match's player info, battle results, battle context, reward and account service for
 * the results screen.
 */
using ZalviDor.Common;
using Jalrivia.GameSystem.Services;

namespace Jalrivia.GameSystem.Model
{
	public class MatchResultsModel : BaseModel
	{
		public MatchResultsModel()
		{
		}

		public PlayerInfo PlayerInfo { get; set; }

		public BattleResults Results { get; set; }

		public BattleContext Context { get; set; }

		public RewardInfo Reward { get; set; }

		public UserAccountService AccountService { get; set; }
	}
}
