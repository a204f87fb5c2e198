/*
 * Holds one named masteries template as a list of mastery ids kept as strings, and builds a
 * MasteriesTemplateDefinition from it; both Id methods return _id.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	public class MasteriesTemplate_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string name;
		public List<string> masteryIds;
		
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
		
		public MasteriesTemplateDefinition Instantiate()
		{
			return new MasteriesTemplateDefinition (this);
		}
	}
}
