/*
 * Holds one map node: its chapter, the ids of linked nodes, and the fight setup for it, including
 * fighter, deck and masteries templates, HP bonus, AI modifier and classic AI ids. It also carries
 * screen placement and rewards, and builds a MapNodeDefinition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class MapNode_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public int chapterId;
		/// <summary>
		/// A list of node ids, so a node can branch to several nodes or, when empty, to none.
		/// </summary>
		public List<int> nextNodes;
		public string levelIndex;
		public string description;
		public string stage;
		public int fighterId;
		public int deckTemplateId;
		public int masteriesTemplateId;
		public int hpBonus;
		public float aiChapterDifficultyModifier;
		public string cloneName;
		public int classicAIManageId;
		public int classicAIActionId;
		/// <summary>
		/// The two placement values are percentages, while absoluteYHeight is a plain float.
		/// </summary>
		public float placementXPct;
		public float placementYPct;
		public float absoluteYHeight;
		public List<string> rewards;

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

		public MapNodeDefinition Instantiate()
		{
			return new MapNodeDefinition (this);
		}
	}
}
