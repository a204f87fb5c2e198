/*
 * Holds one player level row, its value, the minimum XP for it and a list of feature names, and
 * builds a LevelDefinition from it; both Id methods return _id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class Level_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public int value;
		public int xpMin;
		/// <summary>
		/// Feature names are strings, so matching them against features is left to the reader of
		/// this list.
		/// </summary>
		public List<string> unlockedFeatureArray;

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
		
		public LevelDefinition Instantiate()
		{
			return new LevelDefinition (this);
		}
	}
}
