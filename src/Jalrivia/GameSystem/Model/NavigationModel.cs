/*
 * Empty model for the navigation screen; it has no data of its own.
 */
namespace Jalrivia.GameSystem.Model
{
	public class NavigationModel : BaseModel
	{
		public NavigationModel()
		{
		}
	}
}
