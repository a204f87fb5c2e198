/*
 * Drives the mastery decision screen, which shows the node choices for one tree depth beside the
 * fighter's portrait and stats. Initialize sets the fighter, which pushes it to the character
 * widget and stat popup, and then caches the wallet. When a tree button is clicked, the nodes
 * already sitting in the slots are handed back to the owner through ReParentNodes. The new nodes
 * are then moved into the slots, and the lock banners and portrait material are set from the
 * fighter's rarity and active mastery depth.
 */
using System.Collections.Generic;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Analytics;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Modals;
using Jalrivia.Shared.Extensions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Jalrivia.Shared.Logging;
using System;

namespace Jalrivia.GameSystem.UI {
	public class MasteryDecisionScreenView : BaseMonoBehaviour {
		/// <summary>
		/// We use the Action instead of doing the swapping of the node. This is due to some bug with Unity somehow losing reference
		/// to a prefab.
		/// </summary>
		public Action<List<Transform>> ReParentNodes;
		public Action CloseDecisionScreen;

		FighterInfo fighterInfo;
		
		[HideInInspector]
		public List<MasteryTreeGraphNode> Nodes;
		public GameObject[] NodeParents;

		public CharacterInfoWidget CharacterInfo;
		public MasteryTreeStatPopup StatPopup;

		public GameObject RarityTooLowBar;
		public GameObject PrevDecisionPointNeededBar;
		public CharacterRarityWidget RarityTooLowStars;

		public Text ParentNodeName;
		public Text ParentNodeDesctiption;
		public Text ParentNodeBonus;

		public Material LockedMaterial;
		public Image LockedIcon;

		[Header("Currency Amounts")]
		public Text SkillPoints;

		MasteryTreeService treeService;

		WalletInfo wallet;


		public FighterInfo FighterInfo {
			get { return fighterInfo;}
			// Every assignment pushes the fighter to the child widgets, so assigning the same
			// value again still refreshes them.
			set {
				fighterInfo = value;
				FighterSet();
			}
		}

		public void Initialize(FighterInfo fighterInfo) {
			this.FighterInfo = fighterInfo;
			wallet = UserAccountService.Instance.Wallet;
		}

		public void FighterSet() {
			CharacterInfo.FighterInfo = FighterInfo;
			StatPopup.Initialize(FighterInfo);
		}

		public void NodeButtonClicked(List<MasteryTreeGraphNode> nodes) {
			UpdateNodesDisplay(nodes);
		}

		public void Close() {
			if(CloseDecisionScreen != null) CloseDecisionScreen();
		}
		public void ShowStore() {
			ViewManager.Instance.ShowPanel("pStorePanel");
		}

		public void UpdateView() {
			StatPopup.UpdateNodes(null);
			SkillPoints.text = FighterInfo.SkillPoints.ToString();
		}

		void UpdateNodesDisplay(List<MasteryTreeGraphNode> nodes) {
			ReParentChildrenNodes();

			UpdateView();

			try {
				bool whyLocked = false;
				// Depth is read from the first node only. The screen is depth-locked unless the
				// fighter's active depth is at least one below it: a depth 3 node needs an active
				// depth of 2.
				bool depthLocked = FighterInfo.ActiveMasteryDepth < nodes[0].Definition.Depth - 1;
				for (int i = 0; i < nodes.Count; i++) {
					nodes[i].name = string.Format("MasteryTreeNode_{0}", i);
					// Slot i receives node i. A node beyond the last slot throws
					// IndexOutOfRangeException, which is caught below, so the banners and portrait
					// are then left unchanged.
					nodes[i].transform.SetParent(NodeParents[i].transform, false);
					if (nodes[i].Definition.NodeStarTier > FighterInfo.FighterDefinition.Rarity) {
						// When several nodes need more stars than the fighter's rarity, the stars
						// shown are those of the last such node.
						RarityTooLowStars.SetStars(nodes[i].Definition.NodeStarTier);
						whyLocked = true;
					}
				}

			
				RarityTooLowBar.SetActiveSafe(whyLocked);
				// The rarity banner takes precedence, so the depth banner shows only when the
				// rarity check passes.
				PrevDecisionPointNeededBar.SetActiveSafe(whyLocked ? false : depthLocked);
				CharacterInfo.LargePortrait.material = !whyLocked && !depthLocked ? null : LockedMaterial;
				LockedIcon.enabled = whyLocked ? true : depthLocked;

			}
			catch(IndexOutOfRangeException e) {
				D.Error(string.Format("{0}", e.ToString()));
			}
		}

		void ReParentChildrenNodes() {
			// Children are collected from every slot before the handler runs; with no handler
			// attached, nothing is moved.
			List<Transform> transforms = new List<Transform>();
			for (int i = 0; i < NodeParents.Length; i++) {
				var parentTransform = NodeParents[i].transform;
				int j = parentTransform.childCount;
                for(int k = 0; k < j; k++) {
					transforms.Add(parentTransform.GetChild(k));
                }
			}

			if(ReParentNodes != null) ReParentNodes(transforms);
		}
	}
}
