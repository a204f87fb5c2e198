/*
 * Maps one section row to its list of bundle names and wraps it in an
 * AssetBundleSectionsDefinition. The two Id methods return different keys for the same row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class AssetBundleSections_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public List<string> bundles;
		
		#region implemented members of DALObject
		
		object DALObject.Instantiate ()
		{
			return Instantiate ();
		}
		
		/// <summary>
		/// Through the interface the row is keyed by the GOOGLEFU_ID string, while the typed Id()
		/// below returns _id.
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
		
		public AssetBundleSectionsDefinition Instantiate()
		{
			return new AssetBundleSectionsDefinition (this);
		}
	}
}
