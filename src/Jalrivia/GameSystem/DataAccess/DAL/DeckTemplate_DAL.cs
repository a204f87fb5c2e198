/*
 * Holds one preset deck for a fighter as nine card ids and builds a DeckTemplateDefinition from
 * it; both Id methods return _id.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class DeckTemplate_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string name;
		public int fighterId;
		/// <summary>
		/// The nine slots are separate fields, not a list, so changing the deck size means changing
		/// these fields.
		/// </summary>
		public int card1;
		public int card2;
		public int card3;
		public int card4;
		public int card5;
		public int card6;
		public int card7;
		public int card8;
		public int card9;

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
		
		public DeckTemplateDefinition Instantiate()
		{
			return new DeckTemplateDefinition (this);
		}
	}
}
