/*
 * Empty model the debug UI controller creates and hands to its view.
 */
using Jalrivia.Shared.MVC.Models;

namespace Jalrivia.GameSystem.Model
{
	public class InGameDebugUIModel : BaseModel
	{
		#region Constructors
		
		public InGameDebugUIModel()
		{

		}
		#endregion
	}
}
