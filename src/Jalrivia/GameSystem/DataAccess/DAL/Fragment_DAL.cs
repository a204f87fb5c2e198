/*
 * Holds one fragment row, a fighter metadata id and a count, and builds a FragmentDefinition from
 * it.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class Fragment_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public int fighterMetadataId;
		public int count;

		#region implemented members of DALObject
		
		object DALObject.Instantiate ()
		{
			return Instantiate ();
		}
		
		/// <summary>
		/// Through the interface the row is keyed by the GOOGLEFU_ID string, while the typed Id()
		/// returns _id.
		/// </summary>
		object DALObject.Id()
		{
			return GOOGLEFU_ID;
		}
		
		#endregion
		
		public int Id()
		{
			return _id;
		}
		
		public FragmentDefinition Instantiate()
		{
			return new FragmentDefinition (this);
		}
	}
}
