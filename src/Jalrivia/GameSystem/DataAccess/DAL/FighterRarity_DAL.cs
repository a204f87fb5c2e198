/*
 * Holds one rarity row, a knocked-out time, an HP regen rate and a name, and builds a
 * FighterRarityDefinition from it; both Id methods return _id.
 */
using System;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class FighterRarity_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public int knockedOutTime;
		public int hpRegenRate;
		public string rarityName;

		#region implemented members of DALObject

		/// <summary>
		/// Returns the typed definition as object, so code holding only a DALObject can build it.
		/// </summary>
		object DALObject.Instantiate ()
		{
			return Instantiate ();
		}

		object DALObject.Id()
		{
			return _id;
		}

		#endregion
	
		public int Id()
		{
			return _id;
		}
		
		public FighterRarityDefinition Instantiate()
		{
			return new FighterRarityDefinition (this);
		}
	}
}
