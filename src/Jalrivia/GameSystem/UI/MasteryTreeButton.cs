/*
 * Represents one depth of the mastery tree as a clickable button holding that depth's graph nodes,
 * and a click forwards the whole node list to TreeButtonSelected. InitializeState picks the images
 * from the fighter's progress. If any node is unlocked, the button shows the unlocked background,
 * that node's category icon and its skill point count. Otherwise it shows an empty unlockable or
 * locked state, based on the fighter's active mastery depth and rarity. Nodes must be filled
 * before InitializeState or Depth is used, since both read the first node.
 */
using System;
using Jalrivia.GameSystem.Services;
using System.Collections.Generic;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Logging;
using Ssg;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI {
	public class MasteryTreeButton : BaseMonoBehaviour {
		public Button Button;

		[Header("Background Images")]
		public Image UnlockedImage;
		public Image NewUnlockedImage;
		public Image NewLockedImage;

		[Header("Unlocked Center Images")]
		public Image BasicImage;
		public Image WazaImage;
		public Image ElementalImage;

		[Header("Locked Center Images")]
		public Image CurrentUnlock;
		public Image NextUnlock;
		public Image IsLocked;

		[Header("Skillpoint Display")]
		public GameObject SkillpointContainer;
		public Text SkillpointCount;

		public List<MasteryTreeGraphNode> Nodes { get; set; }
		/// <summary>
		/// Since all sensible nodes exist on the same depth we can just grab the first
		/// </summary>
		public int Depth { get { return Nodes[0].GraphObject.Depth; } }

		public Action<List<MasteryTreeGraphNode>> TreeButtonSelected { get; set; }
		
		bool IsUnlockable { get; set; }

		protected void Awake() {
			// Nodes starts empty here; the owner fills it before the button is initialized or
			// clicked.
			Nodes = new List<MasteryTreeGraphNode>();
			Button.onClick.AddListener(new UnityEngine.Events.UnityAction(NodeButtonClicked));
		}


		void NodeButtonClicked() {
			if(TreeButtonSelected != null) TreeButtonSelected(Nodes);
		}

		/// <summary>
		/// Highlight the nodes that the fighter has already unlocked
		/// </summary>
		public void InitializeState(FighterInfo fighterInfo) {
			var containsUnlockedNode = false;
			var nodeIndex = -1;
			var masteryService = MasteryTreeService.Instance;
			for(int i = 0; i < Nodes.Count; i++) {
				// Stops at the first node the service reports as unlocked, so later nodes are
				// never checked.
				var nodeInfo = masteryService.NodeIsUnlocked(Nodes[i].Definition.Id, fighterInfo);
				containsUnlockedNode = nodeInfo != null;

				if(containsUnlockedNode) {
					nodeIndex = containsUnlockedNode ? i : nodeIndex;
					break;
				}
			}
			
			if(containsUnlockedNode) {
				// Unlockable means the fighter's active depth reaches one below this button's
				// depth and the node's star tier does not exceed the fighter's rarity.
				IsUnlockable = !(fighterInfo.ActiveMasteryDepth < (Nodes[nodeIndex].GraphObject.Depth - 1)) && !(Nodes[nodeIndex].Definition.NodeStarTier > fighterInfo.FighterRarity);

				UnlockedImage.enabled = true;
				NewUnlockedImage.enabled = false;
				NewLockedImage.enabled = false;
				CurrentUnlock.enabled = false;
				NextUnlock.enabled = false;
				IsLocked.enabled = false;
				// Any category other than these three leaves the center images as they were.
				switch(Nodes[nodeIndex].Definition.NodeCategory) {
					case MasteryNodeDefinition.eNodeCategory.Basic:
						BasicImage.enabled = true;
						WazaImage.enabled = false;
						ElementalImage.enabled = false;
						break;
					case MasteryNodeDefinition.eNodeCategory.Waza:
						BasicImage.enabled = false;
						WazaImage.enabled = true;
						ElementalImage.enabled = false;
						break;
					case MasteryNodeDefinition.eNodeCategory.Utility:
						BasicImage.enabled = false;
						WazaImage.enabled = false;
						ElementalImage.enabled = true;
						break;
				}

				SkillpointContainer.gameObject.SetActiveSafe(true);
				// Shows how many entries the fighter holds under this node's id.
				SkillpointCount.text = fighterInfo.MasteryNodes[Nodes[nodeIndex].Definition.Id].Count.ToString();
			}
			else { //Set the lock/unlocked empty states based on the fighters level and the button depth
				IsUnlockable = !(fighterInfo.ActiveMasteryDepth < (Nodes[0].GraphObject.Depth - 1)) && !(Nodes[0].Definition.NodeStarTier > fighterInfo.FighterRarity);

				// Example with button depth 3 and an allowed star tier: active depth 2 lights
				// UnlockedImage, NewUnlockedImage and CurrentUnlock; active depth 3 lights
				// NextUnlock instead of NewUnlockedImage; active depth 1, or too high a star tier,
				// lights only NewLockedImage and IsLocked.
				UnlockedImage.enabled = (fighterInfo.ActiveMasteryDepth >= (Nodes[0].Definition.Depth - 1)) && IsUnlockable;
				NewUnlockedImage.enabled = (fighterInfo.ActiveMasteryDepth == (Nodes[0].Definition.Depth - 1)) && IsUnlockable;
				NewLockedImage.enabled = (fighterInfo.ActiveMasteryDepth < (Nodes[0].Definition.Depth - 1)) || !IsUnlockable;

				BasicImage.enabled = false;
				WazaImage.enabled = false;
				ElementalImage.enabled = false;
				// containsUnlockedNode is always false in this branch, so each of these three
				// expressions reduces to its first condition.
				CurrentUnlock.enabled = !containsUnlockedNode ? ((fighterInfo.ActiveMasteryDepth >= (Nodes[0].Definition.Depth - 1)) && IsUnlockable) : containsUnlockedNode;
				NextUnlock.enabled = !containsUnlockedNode ? ((fighterInfo.ActiveMasteryDepth == (Nodes[0].Definition.Depth)) && IsUnlockable) : containsUnlockedNode;
				IsLocked.enabled = !containsUnlockedNode ? ((fighterInfo.ActiveMasteryDepth < (Nodes[0].Definition.Depth - 1)) || !IsUnlockable) : containsUnlockedNode;

				SkillpointContainer.gameObject.SetActiveSafe(false);
			}
		}
	}
}
