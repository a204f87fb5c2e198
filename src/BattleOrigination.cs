/// <summary>
/// Where a fight comes from, as BattleContext.Origin holds it; Invalid for a fight of no game mode.
/// </summary>
public enum BattleOrigination
{
	Invalid = -1,
	Story = 0,
	Dojo,
	LiveEvent,
}
