/*
 * Holds one live event row (name, fighter, image, deck template, AI difficulty, win and attacker
 * counts, description, recommended level, reward list) and builds a LiveEventDefinition from it;
 * both Id methods return _id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class LiveEvent_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string name;
		public int fighterId;
		public string imageName;
		public int deckTemplateId;
		public float aiDifficultyNormalized;
		public string cloneName;
		public int numberWins;
		public int numberAttackers;
		public string description;
		public int recommendlevel;
		/// <summary>
		/// Rewards are raw strings, so their format is defined by whatever parses them.
		/// </summary>
		public List<string> rewards;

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
		
		public LiveEventDefinition Instantiate()
		{
			return new LiveEventDefinition (this);
		}
	}
}
