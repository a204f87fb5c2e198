/*
 * Holds one featured store entry (texts, product id, purchase limit, sprites, fighter, price,
 * display order) and builds a FeaturedStoresDefinition from it. isDefault is a string while
 * alwaysOn is an int.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class FeaturedStores_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string featuredName;
		public string description;
		public string productId;
		public int purchaseLimit;
		public string itemSpriteName;
		public string featuredSpriteName;
		public int fighterId;
		public string isDefault;
		public int price;
		public int alwaysOn;
		public int order;

		#region implemented members of DALObject

		object DALObject.Instantiate ()
		{
			return Instantiate ();
		}

		/// <summary>
		/// The interface returns the boxed integer _id.
		/// </summary>
		object DALObject.Id()
		{
			return _id;
		}

		#endregion

		/// <summary>
		/// The typed method returns the GOOGLEFU_ID string instead of _id.
		/// </summary>
		public string Id()
		{
			return GOOGLEFU_ID;
		}

		public FeaturedStoresDefinition Instantiate()
		{
			return new FeaturedStoresDefinition (this);
		}
	}
}
