/*
 * Displays one node of the mastery tree and reflects a fighter's progress on it. InitializeState
 * asks MasteryTreeService whether this node is unlocked for the fighter, shows the skill point
 * badge and count when it is, clears the selection highlight, and then recurses into Children,
 * passing itself as the parent. Each child uses that parent reference to show or hide the parent's
 * edge leading to it, so an edge is visible only when both of its ends are unlocked. SelectNode
 * swaps the background image and enables only the center image pair that matches the node's
 * category.
 */
using Jalrivia.Extensions;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// View class for displaying a graph node on the Mastery Tree
    /// </summary>
    public class MasteryTreeGraphNode : GraphCanvasNode
    {
        //    Public Member Variables
        [Header( "Background Images")]
        public Image UnselectedImage;
        public Image SelectedImage;

        [Header( "Selected Center Images")]
        public Image BasicImage_Selected;
        public Image WazaImage_Selected;
        public Image ElementalImage_Selected;

        [Header( "UnSelected Center Images")]
        public Image BasicImage_UnSelected;
        public Image WazaImage_UnSelected;
        public Image ElementalImage_UnSelected;

        [Header( "Skill Points Display")]
        public Image SkillpointContainer;
        public Text SkillpointText;
        
        //    Accessors/Properties        
        public MasteryNodeDefinition Definition => NodeObject as MasteryNodeDefinition;
        /// <summary>
        /// Definition is NodeObject cast with "as", so it and GraphObject are null when NodeObject
        /// is not a MasteryNodeDefinition.
        /// </summary>
        public override IGraphNode GraphObject => Definition;        
        public MasteryTreeGraphCanvas ParentGraph { get; set; }
        
        /// <summary>
        /// Initializes this Node to the given fighter's data
        /// </summary>
        /// <param name="fighterInfo">Fighter for display information</param>
        /// <param name="fromParent">This node's parent node, used for line drawing</param>
        public void InitializeState(FighterInfo fighterInfo, MasteryTreeGraphNode fromParent)
        {
            var masteryService = MasteryTreeService.Instance;
            // A non-null result means the fighter has unlocked this node, and its Count is the
            // number of skill points shown in the badge.
            var skillInfo = masteryService.NodeIsUnlocked(Definition.Id, fighterInfo);

            var unlocked = skillInfo != null;

            SkillpointContainer.gameObject.SetActiveSafe(unlocked);

            if (unlocked)
            {
                SkillpointText.text = skillInfo.Count.ToString();
            }

            // Every refresh resets the node to unselected, so a highlight left from an earlier
            // fighter does not carry over.
            SelectNode(false);

            // The walk is depth-first. A child listed under several parents is visited once from
            // each of them, and each visit updates only the edge from that parent.
            for (int i = 0; i < Children.Count; i++)
            {
                (Children[i] as MasteryTreeGraphNode).InitializeState(fighterInfo, this);
            }

            if (fromParent != null)
            {
                // The edge is shown only when both ends are unlocked. For example, with the parent
                // unlocked and this node locked, unlocked && parentInfo != null is false and the
                // edge is hidden.
                var parentInfo = masteryService.NodeIsUnlocked(fromParent.Definition.Id, fighterInfo);

                for (int i = 0; i < fromParent.Edges.Count; i++)
                {
                    // The parent's edges are matched to this node by reference on End. Edges
                    // leading to other children are left alone.
                    if (fromParent.Edges[i].End == this)
                    {
                        fromParent.Edges[i].gameObject.SetActiveSafe(unlocked && parentInfo != null);
                    }
                }
            }
        }
        
        /// <summary>
        /// Change the UI image contents based on whether the node is selected for inspection
        /// </summary>
        /// <param name="selected">True if this node is selected</param>
        public void SelectNode(bool selected)
        {
            UnselectedImage.enabled = !selected;
            SelectedImage.enabled = selected;

            //Pick the correct center images based on node type
            switch (Definition.NodeCategory)
            {
                // In each case only one image of the matching pair is on, chosen by selected. A
                // category not listed here leaves every center image as it was.
                case MasteryNodeDefinition.eNodeCategory.Basic:

                    BasicImage_Selected.enabled = selected;
                    BasicImage_UnSelected.enabled = !selected;
                    WazaImage_Selected.enabled = false;
                    WazaImage_UnSelected.enabled = false;
                    ElementalImage_Selected.enabled =  false;
                    ElementalImage_UnSelected.enabled = false;
                    break;

                case MasteryNodeDefinition.eNodeCategory.Utility:
                    //Utility nodes use element images
                    BasicImage_Selected.enabled = false;
                    BasicImage_UnSelected.enabled = false;
                    WazaImage_Selected.enabled = false;
                    WazaImage_UnSelected.enabled = false;
                    ElementalImage_Selected.enabled = selected;
                    ElementalImage_UnSelected.enabled = !selected;

                    break;

                case MasteryNodeDefinition.eNodeCategory.Waza:
                    //Waza nodes use waza images
                    BasicImage_Selected.enabled = false;
                    BasicImage_UnSelected.enabled = false;
                    WazaImage_Selected.enabled = selected;
                    WazaImage_UnSelected.enabled = !selected;
                    ElementalImage_Selected.enabled = false;
                    ElementalImage_UnSelected.enabled = false;

                    break;
            }
        }
    }
}
