/*
 * Holds one stage row, a name, a stage key and a background music name, and builds a
 * StageDefinition from it; both Id methods return _id.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{ 
	[Serializable]
	public class Stage_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string name;
		public string stage;
		public string stageBGM;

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

		public StageDefinition Instantiate()
		{
			return new StageDefinition (this);
		}
    }
}
