/*
 * Holds one reward rule, bounded by a level range and a rate-difference range, with separate win
 * and loss rewards stored as strings, and builds a DojoChallengeRewardsDefinition from it.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class DojoChallengeRewards_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public int _levelStart;
		public int _levelEnd;
		public int _rateDifferenceStart;
		public int _rateDifferenceEnd;
		public string _type;
		public string _rewardWin;
		public string _rewardLoss;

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
		
		public DojoChallengeRewardsDefinition Instantiate()
		{
			return new DojoChallengeRewardsDefinition (this);
		}
	}
}
