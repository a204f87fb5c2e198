/*
 * Drives the mastery tree screen for one fighter: a node graph, a decision screen for the chosen
 * node and its sub-nodes, and purchase and re-spec flows. Initialize wires graph, button and
 * decision-screen events; FighterInfo must then be set before FighterSet or Activated push it into
 * the child views. Clicking a node opens the decision screen and fills the sub-node view, whose
 * purchase and re-spec actions confirm through dialogs, check skill points or element shards, and
 * both end in MakePurchase. MakePurchase asks MasteryTreeService to unlock the pair, rebuilds the
 * fighter's masteries from the returned ids, refreshes the views and sends analytics events.
 */
using System.Linq;
using System.Collections.Generic;

using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.Shared.Extensions;

using UnityEngine;
using UnityEngine.UI;

using ZalviDor.Common;

namespace Jalrivia.GameSystem.UI
{
    public class MasteryTreeView : Shared.Base.BaseMonoBehaviour, Shared.Views.Components.IAnimatablePanelFilterItem
    {
        public MasteryDecisionScreenView DecisionScreen;
        public MasteryTreeSubNodeView SubNodeView;
        public MasteryTreeGraphCanvas GraphCanvas;
        public CharacterInfoWidget SelectedFighterInfo;
        public MasteryTreeRarityWidget RarityWidget;
        public MasteryTreeStatPopup StatPopup;
        public Shared.Views.Components.AnimatablePanel MainPanel;
        public Shared.Views.Components.AnimatablePanel DecisionPanel;
        public CanvasGroup CanvasGroup;

        [Header("Currency Amounts")]
        public Text SkillPoints;

        /// <summary>
        /// Wraps the fighterInfo field; the methods below use the property and the field
        /// interchangeably for the same fighter.
        /// </summary>
        public FighterInfo FighterInfo
        {
            get { return fighterInfo; }
            set { fighterInfo = value; }
        }

        public PlayerInfo PlayerInfo { get; set; }

        public FighterPreviewInstance FighterPreviewInstance { get; set; }

        private FighterInfo fighterInfo;

        /// <summary>
        /// Cached in Initialize; MakePurchase uses it, so purchases need Initialize to have run.
        /// </summary>
        MasteryTreeService treeService;

        /// <summary>
        /// Read once in Initialize; RespecSubnode checks shard balances against it.
        /// </summary>
        WalletInfo wallet;

        /// <summary>
        /// Each call adds another subscription to the graph buttons and decision-screen events, so
        /// handlers would run once per call. UpdateButtonListeners reads GraphCanvas.NodeButtons
        /// after GraphCanvas.Initialize has run.
        /// </summary>
        public void Initialize()
        {
            wallet = UserAccountService.Instance.Wallet;

            GraphCanvas.Initialize();
            GraphCanvas.ItemSelectedAction = ParentNodeSelected;

            UpdateButtonListeners();
            treeService = MasteryTreeService.Instance;

            DecisionScreen.CloseDecisionScreen += CloseDecisionScreen;
            DecisionScreen.ReParentNodes += ReParentNodes;
        }

        /// <summary>
        /// Pushes the current FighterInfo into the info widget, rarity stars, graph, decision
        /// screen and stat popup; UpdateView then shows the skill point count and closes the
        /// decision screen.
        /// </summary>
        public void FighterSet()
        {
            SelectedFighterInfo.FighterInfo = FighterInfo;
            RarityWidget.SetStars(FighterInfo.FighterRarity);

            GraphCanvas.UpdateFromFighter(fighterInfo);
            DecisionScreen.Initialize(fighterInfo);
            StatPopup.Initialize(fighterInfo);

            UpdateView();
        }

        public void SetFighterPreview(FighterPreviewInstance previewInstance)
        {
            FighterPreviewInstance = previewInstance;
        }

        /// <summary>
        /// Returns true only while the decision screen is active and enabled; it closes nothing
        /// itself.
        /// </summary>
        public bool OnBackPressed()
        {
            if (DecisionScreen.isActiveAndEnabled)
            {
                return true;
            }

            return false;
        }

        void UpdateView()
        {
            SkillPoints.text = FighterInfo.SkillPoints.ToString();
            StatPopup.Initialize(FighterInfo);

            CloseDecisionScreen();
        }

        /// <summary>
        /// Sub-node id and count pair gathered in MakePurchase for the mastery update event.
        /// </summary>
        public struct MasteryInfo
        {
            public int id;
            public int quantity;
        }

        #region Helpers

        void UpdateButtonListeners()
        {
            for (int i = 0; i < GraphCanvas.NodeButtons.Length; i++)
            {
                MasteryTreeButton currentNodeButton = GraphCanvas.NodeButtons[i];
                currentNodeButton.TreeButtonSelected += NodeButtonClicked;
            }
        }

        /// <summary>
        /// The main panel is activated before it animates in, and the decision panel is deactivated
        /// only in the callback after its animation, so neither vanishes before its animation runs.
        /// Passing null clears the stat popup's node.
        /// </summary>
        void CloseDecisionScreen()
        {
            MainPanel.gameObject.SetActiveSafe(true);
            MainPanel.Animate(false, null);

            DecisionPanel.Animate(true, (panel) =>
            {
                panel.gameObject.SetActiveSafe(false);
            });

            StatPopup.UpdateNodes(null);
        }
        /// <summary>
        /// Mirror of CloseDecisionScreen: the panel being shown is activated first and the one
        /// being hidden is deactivated when its animation ends.
        /// </summary>
        void OpenDecisionScreen()
        {
            DecisionPanel.gameObject.SetActiveSafe(true);

            MainPanel.Animate(true, (panel) =>
            {
                panel.gameObject.SetActiveSafe(false);
            });

            DecisionPanel.Animate(false, null);
        }

        /// <summary>
        /// Moves node transforms handed back by the decision screen under the graph's NodeParent;
        /// false keeps their local position, rotation and scale rather than their world placement.
        /// </summary>
        void ReParentNodes(List<Transform> nodeTransforms)
        {
            for (int i = 0; i < nodeTransforms.Count; i++)
            {
                nodeTransforms[i].SetParent(GraphCanvas.NodeParent.transform, false);
            }
        }

        /// <summary>
        /// nodes[0] is taken as the parent node, so the list must not be empty. The decision screen
        /// receives the nodes before ParentNodeSelected writes its name, description and bonus
        /// texts.
        /// </summary>
        void NodeButtonClicked(List<MasteryTreeGraphNode> nodes)
        {
            OpenDecisionScreen();
            DecisionScreen.NodeButtonClicked(nodes);
            ParentNodeSelected(nodes[0]);

            AudioService.Instance.PlaySystemSE("ps_tap_01");
        }

        /// <summary>
        /// Clears selection on every graph node first, so only parentNode stays selected. The
        /// sub-node view is activated before Initialize, and its three actions are reassigned on
        /// each selection.
        /// </summary>
        void ParentNodeSelected(MasteryTreeGraphNode parentNode)
        {
            //// Reset Selection  ////
            for (int i = 0; i < GraphCanvas.Nodes.Count; i++)
            {
                GraphCanvas.Nodes[i].SelectNode(false);
            }

            //// Select Current  ////
            parentNode.SelectNode(true);
            DecisionScreen.ParentNodeName.text = parentNode.Definition.Name;
            DecisionScreen.ParentNodeDesctiption.text = parentNode.Definition.ShortDescription;
            DecisionScreen.ParentNodeBonus.text = parentNode.Definition.GetFormattedValue(parentNode.Definition.EffectValue);

            //// Set Sub Node Items  ////
            SubNodeView.gameObject.SetActiveSafe(true);
            SubNodeView.Initialize(parentNode, FighterInfo);
            SubNodeView.ItemSelectedAction = SubNodeSelected;
            SubNodeView.PurchaseItemAction = PurchaseSubnode;
            SubNodeView.RespecItemAction = RespecSubnode;
        }

        /// <summary>
        /// Uses the decision screen's own StatPopup, not the StatPopup field.
        /// </summary>
        void SubNodeSelected(MasteryTreeSubNodeItem subNode)
        {
            //// Display Stat Bonus  ////
            DecisionScreen.StatPopup.UpdateNodes(subNode.Definition);
        }

        /// <summary>
        /// Blocks only when the fighter already holds the node at or above NodeMax: with NodeMax 3,
        /// a count of 3 shows Max Level, while a count of 2 or no entry goes on to confirmation.
        /// The remaining checks run only after the player confirms.
        /// </summary>
        void PurchaseSubnode(MasteryTreeSubNodeItem subNode)
        {
            //// Check if the purchase is OK  ////
            if (FighterInfo.MasteryNodes.ContainsKey(subNode.Definition.Id) &&
                FighterInfo.MasteryNodes[subNode.Definition.Id].Count >= subNode.Definition.NodeMax)
            {
                DialogModel.ShowGenericOkDialog("Max Level", "This Skill has been fully upgraded.", "OK", null);
                return;
            }

            DialogModel.ShowGenericYesNoDialog("Purchase Skill", string.Format("Are you sure you want to buy {0}? It will cost 1 Skill Point.", subNode.Parent.Name), "OK", "NO", delegate (bool purchase)
            {
                if (purchase)
                {
                    MasteryNodeDefinition masteryNode = subNode.Parent;
                    // For Depth 4, parentDepth is 3 and the purchase is refused silently while
                    // ActiveMasteryDepth is below 3; Depth 12 or more gives 11 or more and is
                    // always refused, with no dialog.
                    int parentDepth = masteryNode.Depth - 1;

                    //// Verify User has enough skill points  ////
                    if (FighterInfo.ActiveMasteryDepth < parentDepth || parentDepth >= 11)
                    {
                        return;
                    }

                    // Costs one skill point; with none left a dialog shows and nothing is sent.
                    if (fighterInfo.SkillPoints < 1)
                    {
                        DialogModel.ShowGenericOkDialog("Not enough Skill Points", "You do not have enough Skill Points to purchase this Skill.", "OK", null);
                        return;
                    }

                    MakePurchase(subNode);
                }
            });
        }

        /// <summary>
        /// Re-spec skips the max-level, depth and skill point checks and only compares the element
        /// shard balance, found through ElementCurrencyMap, with NodeCost.
        /// </summary>
        void RespecSubnode(MasteryTreeSubNodeItem subNode)
        {
            DialogModel.ShowGenericYesNoDialog("Re-Spec Node", string.Format("Are you sure you want to Re-Spec to  <color=#16CEFFFF>{0}</color>? It will cost {1} {2} Shards.",
                                            subNode.Parent.Name, subNode.Definition.NodeCost, FighterInfo.FighterDefinition.Element.ToString()), "OK", "NO", delegate (bool purchase)
                                            {
                                                if (purchase)
                                                {
                                                    // A balance equal to NodeCost is enough; only a
                                                    // smaller one is refused.
                                                    if (wallet.Currencies[ElementDefinition.ElementCurrencyMap[FighterInfo.FighterDefinition.Element]] < subNode.Definition.NodeCost)
                                                    {
                                                        DialogModel.ShowGenericOkDialog("Not enough Shards", string.Format("You do not have enough {0} Shards to purchase this Skill", FighterInfo.FighterDefinition.Element.ToString()), "OK", null);
                                                        return;
                                                    }

                                                    MakePurchase(subNode);
                                                }
                                            });
        }

        /// <summary>
        /// Shared end of purchase and re-spec; nothing local changes until the service calls back
        /// with success.
        /// </summary>
        void MakePurchase(MasteryTreeSubNodeItem subNode)
        {
            MasteryNodeDefinition masteryNode = subNode.Parent;
            int parentDepth = masteryNode.Depth - 1;

            treeService.UnlockMasteryNodePair(masteryNode.Id, subNode.Definition.Id, fighterInfo, delegate (string[] updatedMasteries)
            {
                // The returned id list replaces the fighter's masteries: nodes are cleared and
                // rebuilt one by one, so any node missing from the reply is dropped.
                // Convert.ToInt32 throws on a string that is not a number.
                fighterInfo.MasteryNodes.Clear();
                for (int i = 0; i < updatedMasteries.Length; i++)
                {
                    fighterInfo.BuildMastery(System.Convert.ToInt32(updatedMasteries[i]));
                }

                // Effects are recomputed from the rebuilt nodes before the views below read the
                // fighter.
                fighterInfo.MasteriesEffectCalculator.UpdateEffectsMath(fighterInfo.MasteryNodes.Values.ToList());

                GraphCanvas.UpdateFromFighter(fighterInfo);
                // Reinitialized with the same parent node so the sub-node list reflects the new
                // counts.
                SubNodeView.Initialize(SubNodeView.ParentNode, FighterInfo);
                StatPopup.Initialize(fighterInfo);
                StatPopup.UpdateNodes(null);

                DecisionScreen.UpdateView();

                //// Build List of Mastery IDs for Clyde events  ////
                List<MasteryInfo> masteriesUsed = new List<MasteryInfo>();
                // Only sub-node entries go into the event list; parent nodes are left out.
                foreach (MasteryNodeInfo node in fighterInfo.MasteryNodes.Values)
                {
                    if (node.Definition.HierarchyType == MasteryNodeDefinition.eNodeHierarchyType.SubNode)
                    {
                        masteriesUsed.Add(new MasteryInfo() { id = node.Definition.Id, quantity = node.Count });
                    }
                }

                //// Clyde Events  ////
                ClydeEventBuilder.CurrencyOutSendEventCLYDE(subNode.Definition.Id.ToString(), subNode.Definition.Name, ElementDefinition.ElementCurrencyMap[FighterInfo.FighterDefinition.Element], subNode.Definition.NodeCost, "mastery");
                // The currency-out event above reports NodeCost in the element's currency on every
                // call, whether it came from a purchase or a re-spec.
                ClydeEventBuilder.MasteryUpdateSendEventCLYDE(fighterInfo, masteriesUsed);

                AudioService.Instance.PlaySystemSE("nt_tap_03");
            },
        delegate (string error)
        {
            // The failure text is formatted and passed to D.Error; the fighter and views stay as
            // they were.
            D.Error(string.Format("Error unlocking node: {0}", error));
        });
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        #endregion

        #region IAnimatablePanelFilterItem implementation

        public int FilterType { get; set; }

        public Shared.Views.Components.AnimatablePanel AnimatablePanel { get; set; }

        public void InitializeItem()
        { }

        /// <summary>
        /// Reloads all views for the current fighter and restores input; FighterSet already closes
        /// the decision screen through UpdateView, so it ends closed either way.
        /// </summary>
        public void Activated()
        {
            FighterSet();
            CanvasGroup.interactable = true;
            CanvasGroup.blocksRaycasts = true;
            CloseDecisionScreen();
        }

        /// <summary>
        /// Turns off input and raycasts without hiding anything; the visuals are left to
        /// AnimatablePanel.Animate in Animate.
        /// </summary>
        public void Deactivated()
        {
            CanvasGroup.interactable = false;
            CanvasGroup.blocksRaycasts = false;
        }

        /// <summary>
        /// Same state matching as the fighter grid: the panel gets true when the state does not
        /// match FilterType.
        /// </summary>
        public void Animate(int state)
        {
            bool state_type = state == FilterType;

            if (state_type)
                Activated();
            else Deactivated();

            AnimatablePanel.Animate(!state_type, null);
        }
        #endregion
    }
}
