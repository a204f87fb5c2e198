/*
 * Builds the mastery tree from client-enabled node definitions and sends unlock requests to the
 * remote code service. Initialize must run before anything else: it fetches the remote service,
 * splits definitions into nodes and sub-nodes, links them by unlock dependency, then assigns
 * depths starting from the roots. Unlocking copies the returned stats onto the fighter and hands
 * back the unlocked mastery ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using static Jalrivia.Shared.GameAPIService.RemoteCodeAPI.PlayfabCloudScript;
using Jalrivia.Shared.Views.Components;
using static Jalrivia.GameSystem.Services.FightingService;
using Newtonsoft.Json;
using UnityEngine;

namespace Jalrivia.GameSystem.Services {
	public class MasteryTreeService : BaseMonoBehaviour {
		private static MasteryTreeService instance;
		private IRemoteCode remoteCodeService;

        public static MasteryTreeService Instance {
            get {
                if (instance == null) {
                    instance = ServiceLocator.Get<MasteryTreeService>();
                }
                return instance;
            }
        }

        public int MaxStarTier { get; set; }
        public List<MasteryNodeDefinition> Nodes { get; set; }

		public void Initialize() {
			remoteCodeService = ServiceLocator.Get<IRemoteCode>();

			// The result is ordered by Id but still lazy, so each later Where and Last re-runs the
			// query over the data store; with no enabled definitions, Last throws.
			var nodes = GameDataStore.Instance.MasteryNodeMap.Values.Where(n => n.IsClientEnabled).ToList().OrderBy(n => n.Id);

			Nodes = nodes.Where(n => n.HierarchyType == MasteryNodeDefinition.eNodeHierarchyType.Node).ToList();
			var subNodes = nodes.Where(n => n.HierarchyType == MasteryNodeDefinition.eNodeHierarchyType.SubNode).ToList();

			// This is the tier of the highest-Id definition, not a maximum taken over all tiers.
			MaxStarTier = nodes.Last().NodeStarTier;

			// Every node must be linked before roots are picked, because BuildNode is what fills
			// in the Parents lists that the root check counts.
			for (var i = 0; i < Nodes.Count; i++) {
				BuildNode(Nodes[i], subNodes);
			}

			var rootNodes = Nodes.Where(n => n.Parents.Count == 0);
			foreach (var rootNode in rootNodes) {
				SetNodeDepth(rootNode, 0);
			}
		}

        /// <summary>
        /// The fighter's max HP, regen rate and skill points are overwritten only when the response
        /// carries character info; OnSuccess then gets every mastery id in the response.
        /// </summary>
        public void UnlockMasteryNodePair(int masteryNodeId, int subNodeId, FighterInfo fighter, Action<string[]> OnSuccess, Action<string> OnFail) {
            UnlockMasteryNodePairCall(masteryNodeId, subNodeId, fighter.InventoryItem.InstanceId, result => {
                if (result.CharInfo != null) {
                    fighter.FighterHPMax = result.CharInfo.CachedInfo.MaxHP;
                    fighter.FighterHpRegenRate = result.CharInfo.CachedInfo.RegenRate;
                    fighter.SkillPoints = result.CharInfo.Progress.SkillPoints;
                }
                OnSuccess(result.MasteryInfo.MasteryIds.ToArray());
            }, OnFail);

        }

        /// <summary>
        /// Returns null when the fighter's mastery map has no entry for the id.
        /// </summary>
        public MasteryNodeInfo NodeIsUnlocked(int nodeId, FighterInfo fighter) {
            MasteryNodeInfo node = null;
            fighter.MasteryNodes.TryGetValue(nodeId, out node);
            return node;
        }

		/// <summary>
		/// Children are the top-level nodes that name this Id in NodeUnlockDependency, sub-nodes
		/// are matched the same way from the sub-node list, and each link is added in both
		/// directions.
		/// </summary>
		private void BuildNode(MasteryNodeDefinition nodeDefinition, List<MasteryNodeDefinition> subNodes) {
			nodeDefinition.Children = Nodes.Where(n => n.NodeUnlockDependency.Contains(nodeDefinition.Id)).Select(n => n as IGraphNode).ToList();

			for (var i = 0; i < nodeDefinition.Children.Count; i++) {
				nodeDefinition.Children[i].Parents.Add(nodeDefinition);
			}

			nodeDefinition.SubNodes = subNodes.Where(n => n.NodeUnlockDependency.Contains(nodeDefinition.Id)).ToList();

			for (var i = 0; i < nodeDefinition.SubNodes.Count; i++) {
				nodeDefinition.SubNodes[i].Parents.Add(nodeDefinition);
			}
		}

		/// <summary>
		/// Depth-first walk in which a node with several parents keeps the depth of its last visit:
		/// if A's children are C then B, and B also leads to C, C ends at depth 2.
		/// </summary>
		private void SetNodeDepth(MasteryNodeDefinition node, int depth) {
			node.Depth = depth;

			for (var i = 0; i < node.Children.Count; i++) {
				SetNodeDepth(node.Children[i] as MasteryNodeDefinition, depth + 1);
			}
		}

		private class UnlockMasteryResponse {
            public Character CharInfo { get; set; }
            public BackendMastery MasteryInfo { get; set; }
		}

		private void UnlockMasteryNodePairCall(int masteryNodeId, int subNodeId, string fighterInstanceId, Action<UnlockMasteryResponse> OnSuccess, Action<string> OnFail) {
			var playfabData = new ExecuteParams("grantMastery", new Tuple<string, string, string>(fighterInstanceId, masteryNodeId.ToString(), subNodeId.ToString()));

			// The success handler deserializes the result's string form, the failure handler
			// forwards the error message, and the third handler shows a try-again dialog bound to
			// the retry callback.
			remoteCodeService.Execute(playfabData,
				result => {
					var response = JsonConvert.DeserializeObject<UnlockMasteryResponse>(result.ToString());
					OnSuccess.Invoke(response);
				},
				error => {
					OnFail.Invoke(error.ErrorMessage);
				},
				(error, retryCallback) => {
					DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
					return true;
				}
			);
		}
	}
}
