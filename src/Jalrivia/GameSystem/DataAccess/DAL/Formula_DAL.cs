/*
 * Holds one formula row, a list of raw parameter strings, and builds the Formula subclass that its
 * GOOGLEFU_ID selects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Formulas;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class Formula_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public List<string> parameters;

        
		#region implemented members of DALObject
		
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
		
		/// <summary>
		/// GOOGLEFU_ID is matched exactly and case-sensitively, so only "ADV_BASE_XP" and
		/// "ADV_ADDITIONAL_XP" yield a formula, each given parameters and _id; any other id,
		/// including null, falls through to return null.
		/// </summary>
		public Formula Instantiate()
		{
	        switch(GOOGLEFU_ID)
			{
			    case "ADV_BASE_XP":
				return new AdventuresBaseXPFormula(parameters, _id);
			    case "ADV_ADDITIONAL_XP":
				return new AdventuresAdditionalXPFormula(parameters, _id);
			}
			return null;
		}
	}
}
