/*
 * Empty model the battle UI controller creates and hands to its view.
 */
using Jalrivia.Shared.MVC.Models;

namespace Jalrivia.GameSystem.Model
{
	public class BattleUIModel : BaseModel
	{
		#region Constructors
		
		public BattleUIModel()
		{
		}
		#endregion
	}
}
