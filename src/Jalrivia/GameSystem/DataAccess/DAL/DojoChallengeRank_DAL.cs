/*
 * Holds one rank band, an MMR start and end plus image and rank name, and builds a
 * DojoChallengeRankDefinition from it. The two Id methods return different keys.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class DojoChallengeRank_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public int _mmrStart;
		public int _mmrEnd;
		public string _imageName;
		public string _rankName;
		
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
		/// The typed method returns GOOGLEFU_ID instead of _id.
		/// </summary>
		public string Id()
		{
			return GOOGLEFU_ID;
		}
		
		public DojoChallengeRankDefinition Instantiate()
		{
			return new DojoChallengeRankDefinition (this);
		}
	}
}
