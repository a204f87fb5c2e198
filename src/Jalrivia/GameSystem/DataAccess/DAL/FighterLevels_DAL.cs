/*
 * Holds one fighter level row, its cost, three mastery numbers and four float max-HP tiers, and
 * builds a FighterLevelsDefinition from it.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class FighterLevels_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public int cost;
		public int basicAtkMastery;
		public int wazaAtkMastery;
		public int rageDmgMastery;
		public float maxHP_Tier1;
		public float maxHP_Tier2;
		public float maxHP_Tier3;
		public float maxHP_Tier4;

		#region implemented members of DALObject
		
		object DALObject.Instantiate ()
		{
			return Instantiate ();
		}

		/// <summary>
		/// The interface returns the boxed integer _id.
		/// </summary>
		object DALObject.Id()
		{
			return _id;
		}

		#endregion
		
		/// <summary>
		/// The typed method returns the GOOGLEFU_ID string instead of _id.
		/// </summary>
		public string Id()
		{
			return GOOGLEFU_ID;
		}

		public FighterLevelsDefinition Instantiate()
		{
			return new FighterLevelsDefinition (this);
		}
	}
}
