/*
 * Carries one achievement row (type, two condition numbers, reward, texts) and builds an
 * AchievementDefinition from it. The two Id methods return different keys for the same row.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class Achievement_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string achievement_type;
		public int condition_x;
		public int condition_y;
		public string reward_id;
        public string title;
		public string description;
		public string brilatec_google_id;

		#region implemented members of DALObject

		object DALObject.Instantiate ()
		{
			return Instantiate ();
		}

		/// <summary>
		/// Through the interface the row is keyed by the integer _id.
		/// </summary>
		object DALObject.Id()
		{
			return _id;
		}

		#endregion

		/// <summary>
		/// The typed method returns the GOOGLEFU_ID string, not _id.
		/// </summary>
		public string Id()
		{
			return GOOGLEFU_ID;
		}

		public AchievementDefinition Instantiate()
		{
			return new AchievementDefinition (this);
		}
	}
}
