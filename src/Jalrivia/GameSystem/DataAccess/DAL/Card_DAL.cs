/*
 * Carries one card row, with rarity, owning fighter id, category, cooldown, damage, script name
 * and craft cost, and builds a CardDefinition from it; both Id methods return _id, not inGameId.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class Card_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string name; // display name for the client
		public int inGameId; // id used by the game
		public int rarity;
		public int fighterId;
		public string imageName;
		public string cardCategory;
		public int coolDownUnits;
		public int damage;
		public string scriptName;
		public string exchangeBundle;
		/// <summary>
		/// isInitial and isDisplayed are held as strings, not bools, so any reader must interpret
		/// their text itself.
		/// </summary>
		public string isInitial;
		public string isDisplayed;
		public int craftCost;
		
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
		
		public CardDefinition Instantiate()
		{
			return new CardDefinition (this);
		}
	}
}
