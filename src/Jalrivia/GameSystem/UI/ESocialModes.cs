/*
 * Declares an enumeration whose only value is DEFAULT.
 */
namespace Jalrivia.GameSystem.UI
{
	public enum ESocialModes
	{
		DEFAULT
	}
}
