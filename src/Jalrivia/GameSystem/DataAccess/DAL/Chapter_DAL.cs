/*
 * Holds one chapter row, its stage, difficulty values, portrait and owning actId, plus a list of
 * follow-on chapter ids, and wraps it in a ChapterDefinition; both Id methods return _id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class Chapter_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public string name;
		public int _id;
		public int index;
		/// <summary>
		/// A list rather than a single id, so one chapter can point to several others or, when
		/// empty, to none.
		/// </summary>
		public List<int> nextChapters;
		public string stage;
		public string description;
		public int recommendlevel;
		public float aiDifficulty;
		public int chapterDifficultyId;
		public string fullPortraitName;
		public int actId;

		#region implemented members of DALObject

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

		public ChapterDefinition Instantiate()
		{
		    return new ChapterDefinition (this);
		}
	}
}
