/*
 * Popup that lists the sub nodes a fighter has unlocked and counts them by category. PopupStats
 * toggles the panel's animation. UpdateNodes collects the unlocked sub nodes of every mastery node
 * the fighter owns, leaving out a selected node if one is given, and updates the three category
 * counts. With no selection it fills the full list. With a selection it fills the short list and
 * shows the selected node in its own item, using a fresh zero-count info when the fighter does not
 * own it. Initialize must be called first, because UpdateNodes reads the stored fighter.
 */
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Jalrivia.GameSystem.Services;

namespace Jalrivia.GameSystem.UI
{
    public class MasteryTreeStatPopup : BaseMonoBehaviour
    {
        public AnimatablePanel AnimatablePanel;
        public MasteryTreePopupNodeView PopupNodeView;
        public MasteryTreePopupNodeView PopupNodeView_Short;
        public MasteryTreePopupNodeItem SelectedNodeItem;

        public Text BasicAmount; 
        public Text WazaAmount; 
        public Text UtilityAmount;

        private FighterInfo FighterInfo { get; set; }

        /// <summary>
        /// Tracks whether the panel is popped up. It starts false, so the first PopupStats call
        /// opens the panel.
        /// </summary>
        bool activated;

        public void Initialize( FighterInfo fighterInfo )
        {
            FighterInfo = fighterInfo;
        }

        /// <summary>
        /// Button callback for setting the panel popped up or down. 
        /// </summary>
        public void PopupStats()
        {
            activated = !activated;
            AnimatablePanel.Animate(activated);
        }

        public void UpdateNodes(MasteryNodeDefinition selectedNode = null)
        {
            // gotta go find all the subnodes and how many each fighter owns. 
            var infos = FighterInfo.MasteryNodes.Values.ToList();
            var masteryNodes = new List<MasteryNodeInfo>();
            var service = MasteryTreeService.Instance;


            // Only nodes the fighter already owns are scanned. Their sub nodes are then checked
            // one by one for being unlocked.
            for (int x = 0; x < infos.Count; x++)
            {
                if(infos[x].Definition.SubNodes == null)
                {
                    continue;
                }

                for (int i = 0; i < infos[x].Definition.SubNodes.Count; i++)
                {
                    // A sub node listed under two owned nodes is found and added once for each
                    // listing.
                    var node = service.NodeIsUnlocked(infos[x].Definition.SubNodes[i].Id, FighterInfo);

                    if (node != null)
                    {
   
                        // Skip out of the selected node if its already being displayed 
                        if(selectedNode != null && node.Definition.Id == selectedNode.Id)
                        {
                            // The selected node already has its own item, so it is left out of the
                            // list and out of the counts below.
                            continue;
                        }
                        masteryNodes.Add(node);
                    }
                }
            }

            // The counts come from the filtered list, so a selected node is not included in them.
            UpdateDefinitionCounts(masteryNodes);
            // Update the list.
            if (selectedNode == null)
            {
                // Without a selection the full-height list is shown and the short list and the
                // selected item are hidden and cleared.
                PopupNodeView.gameObject.SetActiveSafe(true);
                PopupNodeView_Short.gameObject.SetActiveSafe(false); ;
                PopupNodeView.UpdateView(masteryNodes, FighterInfo);
                PopupNodeView_Short.ClearGrid();
                SelectedNodeItem.gameObject.SetActiveSafe( false );
            }
            else
            {
                PopupNodeView.gameObject.SetActiveSafe(false);
                PopupNodeView_Short.gameObject.SetActiveSafe(true);
                PopupNodeView.ClearGrid();
                PopupNodeView_Short.UpdateView(masteryNodes, FighterInfo);

                SelectedNodeItem.gameObject.SetActiveSafe(true);
                // The item is initialized before its GridObject is assigned.
                this.SelectedNodeItem.Initialize();
                if (FighterInfo.MasteryNodes.ContainsKey(selectedNode.Id))
                {
                    var nodeInfo = FighterInfo.MasteryNodes[selectedNode.Id];
                    this.SelectedNodeItem.GridObject = nodeInfo;
                }
                else
                {
                    // A node the fighter does not own gets a new info built from its definition,
                    // so the item can still show the node's name and effects.
                    var info = new MasteryNodeInfo(selectedNode);
                    SelectedNodeItem.GridObject = info;
                    // The level is written after GridObject is assigned, so "0" is the last value
                    // set for it.
                    SelectedNodeItem.SkillLevel.text = "0";
                }
            }
        }

        /// <summary>
        /// Counts the infos by category. A category other than the three listed is not counted.
        /// </summary>
        private void UpdateDefinitionCounts(List<MasteryNodeInfo> infos)
        {
            int basic = 0;
            int waza = 0;
            int utility = 0;

            for (int i = 0; i < infos.Count; i++)
            {
                switch (infos[i].Definition.NodeCategory)
                {
                    case MasteryNodeDefinition.eNodeCategory.Basic:
                        basic++;
                        break;
                    case MasteryNodeDefinition.eNodeCategory.Waza:
                        waza++;
                        break;
                    case MasteryNodeDefinition.eNodeCategory.Utility:
                        utility++;
                        break;
                }
            }

            // Formatting with "{0}" leaves the count's string unchanged, for example 3 becomes
            // "3".
            BasicAmount.text = string.Format("{0}", basic.ToString());
            WazaAmount.text = string.Format("{0}", waza.ToString());
            UtilityAmount.text = string.Format("{0}", utility.ToString());
        }
    }
}
