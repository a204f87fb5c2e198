/*
 * Holds one mastery tree node: name, category, hierarchy type, dependency ids, cost, star tier,
 * effect category, math and value, a level multiplier, image, texts, client flag, max count and
 * exclusivity id. Builds a MasteryNodeDefinition; both Id methods return _id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class MasteryNode_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string nodeName;
		public string nodeCategory;
		public string nodeHierarchyType;
		/// <summary>
		/// A list of int ids, so a node can depend on several others or, when empty, on none.
		/// </summary>
		public List<int> nodeUnlockDependency;
		public int nodeCost;
		public int nodeStarTier;
		public string effectCategory;
		public string effectMath;
		public float effectValue;
		public float nodeLevelMultiplier;
		public string nodeImageName;
		public string description;
		public string shortDescription;
		/// <summary>
		/// isClientEnabled is a string, not a bool, so its text must be interpreted by the reader.
		/// </summary>
		public string isClientEnabled;
		public int nodeMax;
		public int nodeExclusivityId;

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

		public MasteryNodeDefinition Instantiate()
		{
			return new MasteryNodeDefinition (this);
		}
	}
}
