namespace Jalrivia.GameSystem.UI
{
	/// <summary>
	/// The player a character info view belongs to.
	/// </summary>
	public class Player
	{
	}
}
