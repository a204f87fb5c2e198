/*
 * Shared string labels: two "keys_" direction tags and three labels naming where items came from.
 */
namespace Jalrivia.GameSystem
{
	public class ClydeConstants
	{
		public const string keys_in = "keys_in";
		public const string keys_out = "keys_out";

		public const string FromReward = "Reward";
		public const string FromFighterExchange = "Fighter_Exchange";
		public const string FromInitialDeck = "InitialDeck";
	}
}
