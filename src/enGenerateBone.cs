/// <summary>
/// Where an effect is generated on a fighter: a bone of the engine's skeleton (its index in the
/// transforms the engine gives), the ground under BASE, or none.
/// </summary>
public enum enGenerateBone
{
	NONE = -1,
	BASE = 0,
	GROUND = -2,
}
