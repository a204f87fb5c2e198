/*
 * Lists a graph node's sub nodes for a fighter and decides which actions each row offers.
 * Initialize stores the parent node and fighter and refreshes the grid. OnListRefreshed then works
 * out whether the node's depth or star tier is locked, whether the fighter already owns a node at
 * that depth, and whether each sub node is unlocked. From these it sets the count badge, the
 * purchase, upgrade and respec buttons, and the select button. Button clicks and selections go
 * through one handler that marks the clicked item selected and reports it through the action
 * callbacks.
 */
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Jalrivia.GameSystem.Services;

namespace Jalrivia.GameSystem.UI
{
    public class MasteryTreeSubNodeView : FillableGrid<MasteryTreeSubNodeItem>
    {
        //    Accessors/Properties
        public Action<MasteryTreeSubNodeItem> ItemSelectedAction { get; set; }
        /// <summary>
        /// Purchase and upgrade clicks both go to PurchaseItemAction. Respec clicks go to
        /// RespecItemAction.
        /// </summary>
        public Action<MasteryTreeSubNodeItem> PurchaseItemAction { get; set; }
        public Action<MasteryTreeSubNodeItem> RespecItemAction { get; set; }

        public MasteryTreeGraphNode ParentNode { get; private set; }
        public MasteryTreeSubNodeItem SelectedSubNode { get; private set; }
        public FighterInfo FighterForNode { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            ItemSelected += MasteryTreeSubNodeView_ItemSelected;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ItemSelected -= MasteryTreeSubNodeView_ItemSelected;
        }
        
        /// <summary>
        /// OnListRefreshed reads ParentNode and FighterForNode, so both are stored before the list
        /// is refreshed.
        /// </summary>
        public void Initialize(MasteryTreeGraphNode parentNode, FighterInfo fighterForNode)
        {
            this.ParentNode = parentNode;
            this.FighterForNode = fighterForNode;

            RefreshList(parentNode.Definition.SubNodes, () => { });
        }
        
        protected override void OnListRefreshed()
        {
            // The grid items are rebuilt, so any earlier selection is dropped.
            SelectedSubNode = null;
            base.OnListRefreshed();

            var masteryService = MasteryTreeService.Instance;

            // The node is locked when it is more than one depth past the fighter's active mastery
            // depth, or when its star tier is above the fighter's rarity. For example, an active
            // depth of 1 locks depth 3 (2 < 3) but not depth 2.
            var locked = FighterForNode.ActiveMasteryDepth + 1 < ParentNode.Definition.Depth ||
                            ParentNode.Definition.NodeStarTier > FighterForNode.FighterRarity;


            // This is true when the fighter owns any node at the parent's depth, not just one of
            // these sub nodes.
            var masteryUsed = FighterForNode.MasteryNodes.Any(item => item.Value.Definition.Depth == ParentNode.Definition.Depth);
            
            for (int i = 0; i < GridItems.Count; i++)
            {
                var item = GridItems[i];
                var unlocked = masteryService.NodeIsUnlocked(GridItems[i].Definition.Id, FighterForNode) != null;

                GridItems[i].NodeCountContainer_Owned.gameObject.SetActiveSafe(unlocked);
                GridItems[i].NodeCountContainer_Unowned.gameObject.SetActiveSafe(!unlocked);

                // When the node is not locked, exactly one button shows. Purchase shows when
                // nothing at this depth is owned. Upgrade shows when this sub node is owned.
                // Respec shows when a different node at this depth is owned. When locked, none of
                // the three shows.
                GridItems[i].PurchaseButton.gameObject.SetActiveSafe(!masteryUsed && !locked);
                GridItems[i].UpgradeButton.gameObject.SetActiveSafe(unlocked && masteryUsed && !locked);
                GridItems[i].RespecButton.gameObject.SetActiveSafe(!unlocked && masteryUsed && !locked);

                if (unlocked)
                {
                    GridItems[i].NodeCount.text = FighterForNode.MasteryNodes[item.Definition.Id].Count.ToString();
                }
                else
                {
                    GridItems[i].NodeCount.text = "0";
                }

                // On a locked node the select button is hidden as well, so its rows cannot be
                // selected.
                GridItems[i].SelectItemButton.gameObject.SetActiveSafe(!locked);
                // item is a per-iteration local, so each listener acts on its own row.
                GridItems[i].PurchaseButton.onClick.AddListener(() => { PurchaseItem(item); });
                GridItems[i].UpgradeButton.onClick.AddListener(() => { PurchaseItem(item); });
                GridItems[i].RespecButton.onClick.AddListener(() => { RespecItem(item); });
            }
        }

        /// <summary>
        /// ItemSelectedAction is invoked with no null check, so it must be set before any item is
        /// selected or clicked. Afterwards only the clicked item is left selected.
        /// </summary>
        public void MasteryTreeSubNodeView_ItemSelected(FillableGridItem obj)
        {
            SelectedSubNode = obj as MasteryTreeSubNodeItem;
            ItemSelectedAction(SelectedSubNode);

            for(int i = 0; i < GridItems.Count; i++)
            {
                GridItems[i].Selected.Value = obj == GridItems[i];
            }
        }

        private void PurchaseItem(MasteryTreeSubNodeItem item)
        {
            // The click is routed through selection first, so SelectedSubNode is the clicked row
            // before the action runs.
            MasteryTreeSubNodeView_ItemSelected(item);

            if (this.PurchaseItemAction != null && this.SelectedSubNode != null)
            {
                PurchaseItemAction(this.SelectedSubNode);
            }
        }

        private void RespecItem(MasteryTreeSubNodeItem item)
        {
            // As with purchase, the clicked row is selected first, and the respec action is
            // invoked only if it is set.
            MasteryTreeSubNodeView_ItemSelected(item);

            if (this.RespecItemAction != null && this.SelectedSubNode != null)
            {
                RespecItemAction(this.SelectedSubNode);
            }
        }
    }
}
