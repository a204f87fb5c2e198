/// <summary>
/// Engine player numbers; PLAYER_NO_NONE is the number a draw reports.
/// </summary>
public enum enPlayerNo
{
	PLAYER_NO_1P = 0,
	PLAYER_NO_2P = 1,
	PLAYER_NO_NONE = 2,
}
