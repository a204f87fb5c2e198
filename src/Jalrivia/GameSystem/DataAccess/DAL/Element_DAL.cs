/*
 * Holds one element row with integer earth, water, lightning and fire values and two icon names,
 * and builds an ElementDefinition from it.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class Element_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string name;
		public int earth;
		public int water;
		public int lightning;
		public int fire;
		public string elementIcon;
		public string currencyIcon;

		#region implemented members of DALObject
		
		object DALObject.Instantiate ()
		{
			return Instantiate ();
		}

		/// <summary>
		/// Both this and the typed Id() key the row by the integer _id.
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
		
		public ElementDefinition Instantiate()
		{
			return new ElementDefinition (this);
		}
	}
}
