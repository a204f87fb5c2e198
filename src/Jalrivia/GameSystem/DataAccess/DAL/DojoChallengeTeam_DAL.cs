/*
 * Holds one team row, a level with a rating start and end, required points and a dojo key, and
 * builds a DojoChallengeTeamDefinition from it; both Id methods return _id.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class DojoChallengeTeam_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public int level;
		public int ratingStart;
		public int ratingEnd;
		public int requiredPoints;
		public string dojoKey;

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
		
		public DojoChallengeTeamDefinition Instantiate()
		{
			return new DojoChallengeTeamDefinition (this);
		}
	}
}
