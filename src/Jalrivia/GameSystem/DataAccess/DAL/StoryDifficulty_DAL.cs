/*
 * Holds one story difficulty row, an id and a name, and builds a StoryDifficultyDefinition from
 * it. Its key field is id, not _id, and both Id methods return it.
 */
using System;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class StoryDifficulty_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int id;
		public string name;
		#region implemented members of DALObject

		object DALObject.Instantiate ()
		{
			return Instantiate ();
		}

		object DALObject.Id()
		{
			return id;
		}
		#endregion

		public int Id()
		{
			return id;
		}

		public StoryDifficultyDefinition Instantiate()
		{
			return new StoryDifficultyDefinition (this);
		}
	}
}
