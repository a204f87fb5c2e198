using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Jalrivia.Shared.Logging;

namespace Jalrivia.GameSystem.UI {
	public class MasteryInfoBoxView : BaseMonoBehaviour {
		[HideInInspector]
		public List<MasteryTreeInfoBox> InfoBoxes;

		/// <summary>
		/// Depth Indicator is what depth group of the MasteryTree that we are focused on
		/// Depth on screen tells us how many depths the main view is taking up currently 
		/// </summary>
		public void UpdateFromFighter(FighterInfo fighterInfo, int depthIndicator, int depthsOnScreen) {
			var masteryTreeService = MasteryTreeService.Instance;
			// For example, with 3 depths per screen, indicator 2 covers depths 6 to 8.
			var depthToCheck = depthIndicator * depthsOnScreen;
			var endingDepth = depthToCheck + depthsOnScreen - 1;

			var foundNodes = new List<MasteryNodeInfo>();
			var potentialNodes = masteryTreeService.Nodes.Where(n => n.Depth >= depthToCheck && n.Depth <= endingDepth);
			foreach(var node in potentialNodes) {
				var nodeInfo = masteryTreeService.NodeIsUnlocked(node.Id, fighterInfo);
				if(nodeInfo != null) {
					foundNodes.Add(nodeInfo);
				}
			}

			for(int i = InfoBoxes.Count - 1; i >= 0; i--) {
				// Box i shows depth endingDepth - i, so box 0 holds the deepest depth. A box with
				// no unlocked node at its depth keeps its previous state. If several nodes match,
				// the first is used.
				var info = foundNodes.Find(n => { return n.Definition.Depth == (endingDepth - i); });
				if (info != null) {
						 InfoBoxes[i].InitializeState(info, fighterInfo.FighterDefinition.Element);
				}
			}
		}
	}
}
