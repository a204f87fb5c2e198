/*
 * Holds the fight setup for one live event entry, with the parent liveEventId, duration, fighter,
 * deck and masteries templates, HP bonus, normalised AI difficulty, classic AI ids and stage, and
 * builds a LiveEventDetailsDefinition from it.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{ 
	[Serializable]
	public class LiveEventDetails_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public int liveEventId;
		public float battleDuration;
		public int fighterId;
		public int deckTemplateId;
		public int masteriesTemplateId;
		public int hpBonus;
		public float aiDifficultyNormalized;
		public string cloneName;
		public int classicAIManageId;
		public int classicAIActionId;
		public string stage;

		#region implemented members of DALObject
		
		object DALObject.Instantiate ()
		{
			return Instantiate ();
		}

		/// <summary>
		/// Both this and the typed Id() key the row by _id, not liveEventId.
		/// </summary>
		object DALObject.Id()
		{
			return _id;
		}

		#endregion
		
		public int Id()
		{
			return _id;
		}

		public LiveEventDetailsDefinition Instantiate()
		{
			return new LiveEventDetailsDefinition (this);
		}
	}
}
