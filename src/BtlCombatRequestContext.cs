/// <summary>
/// The origins a combat request gives BattleContext.Origin.
/// </summary>
public static class BtlCombatRequestContext
{
	public static class Origins
	{
		public const int LIVE_EVENTS = (int)BattleOrigination.LiveEvent;
	}
}
