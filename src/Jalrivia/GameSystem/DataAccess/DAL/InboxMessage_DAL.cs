/*
 * Holds one inbox message template (title, description, image path, type) and builds an
 * InboxMessageDefinition from it.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class InboxMessage_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string title;
		public string description;
		public string imagePath;
		public string type;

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
		
		public InboxMessageDefinition Instantiate()
		{
			return new InboxMessageDefinition (this);
		}
	}
}
