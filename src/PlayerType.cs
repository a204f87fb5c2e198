/// <summary>
/// Index of a fighter in BattleContext.Fighters.
/// </summary>
public enum PlayerType
{
	Player1 = 0,
	Player2 = 1,
}
