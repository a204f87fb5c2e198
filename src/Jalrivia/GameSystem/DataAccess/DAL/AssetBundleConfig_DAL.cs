/*
 * Holds one configuration row whose only payload is the bucket string, and builds an
 * AssetBundleConfigDefinition from it when asked.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class AssetBundleConfig_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string bucket;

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

		public AssetBundleConfigDefinition Instantiate()
		{
			return new AssetBundleConfigDefinition (this);
		}
	}
}
