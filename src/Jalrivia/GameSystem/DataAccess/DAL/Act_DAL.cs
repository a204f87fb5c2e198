/*
 * Holds one act row (name, order index, difficulty, recommended level, image and description) and
 * wraps it in an ActDefinition on request; both Id methods return _id.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class Act_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string name;
		public int index;
		public int difficulty;
		public int recommendedLevel;
		public string imageName;
		public string description;

		#region implemented members of DALObject

		/// <summary>
		/// Returns the typed ActDefinition as object, so code holding only a DALObject can still
		/// build the definition.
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

		public ActDefinition Instantiate()
		{
			return new ActDefinition (this);
		}
	}
}
