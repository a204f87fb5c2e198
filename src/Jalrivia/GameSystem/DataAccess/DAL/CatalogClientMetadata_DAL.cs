/*
 * Holds client display data for one catalog entry (name, rarity, images, amounts, prefab) and
 * builds a CatalogMetadataDefinition from it.
 */
using System;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class CatalogClientMetadata_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string _displayName;
		public string _rarity;
		public string _firstRewardImage;
		public string _spriteName;
		public int _firstAmount;
		public string _guaranteedItemText;
		public int _guaranteedAmount;
		public string _prefabName;

		#region implemented members of DALObject

		object DALObject.Instantiate ()
		{
			return Instantiate ();
		}

		/// <summary>
		/// Through the interface the row is keyed by the GOOGLEFU_ID string, while the typed Id()
		/// below returns the integer _id.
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

		public CatalogMetadataDefinition Instantiate()
		{
			return new CatalogMetadataDefinition (this);
		}
	}
}
