/*
 * Holds one loading screen tip, a localisation id and a description, and builds a
 * LoadingScreenTipsDefinition from it; both Id methods return _id.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class LoadingScreenTips_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string locId;
		public string description;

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

		public LoadingScreenTipsDefinition Instantiate()
		{
			return new LoadingScreenTipsDefinition (this);
		}
	}
}
