using Jalrivia.Extensions;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// This class is designed for building and displaying a graph of MasteryTreeGraphNode's
    /// </summary>
    public class MasteryTreeGraphCanvas : GraphCanvas<MasteryTreeGraphNode, MasteryTreeGraphEdge>
    {
        //    Public Member Variables
        public GameObject NodeParent;
        /// <summary>
        /// One button per tree depth. PlaceNodes indexes this array by node depth, so it needs an
        /// entry for every depth present.
        /// </summary>
        public MasteryTreeButton[] NodeButtons;

        /// <summary>
        /// Action triggered when a generic selection happens.
        /// </summary>
        public Action<MasteryTreeGraphNode> ItemSelectedAction { get; set; }

        //    Private Member Variables
        private MasteryTreeService treeService;
        private FighterInfo fighterInfo;

        private void Awake()
        {
            // Paired with the unsubscribe in OnDestroy so a destroyed canvas stops receiving
            // selections.
            ItemSelected += MasteryTreeGraphCanvas_ItemSelected;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            ItemSelected -= MasteryTreeGraphCanvas_ItemSelected;
        }
        
        /// <summary>
        /// Initializes this Canvas
        /// </summary>
        public void Initialize()
        {
            treeService = MasteryTreeService.Instance;
            ActiveCamera = ViewManager.Instance.GUICamera;
            BaseCanvas = UICanvas.Instance.RectTransform;

            RefreshList(treeService.Nodes);

            ActiveViewDepth = 0;
        }

        /// <summary>
        /// Update the graph to reflect the unlocked nodes for the given fighter
        /// </summary>
        /// <param name="newFighter">Fighter for pulling information</param>
        public void UpdateFromFighter(FighterInfo newFighter)
        {
            fighterInfo = newFighter;

            // Only roots are visited here. Each root recurses into its children and passes itself
            // as the parent for edge drawing.
            for(int i = 0; i < Roots.Count; i++)
            {
                Roots[i].InitializeState(fighterInfo, null);
            }

            //Update the buttons to only reflect the current fighter. 
            for (int i = 0; i < NodeButtons.Length; i++)
            {
                NodeButtons[i].InitializeState(fighterInfo);
            }
        }

        /// <summary>
        /// Clear out the Unity graph object
        /// </summary>
        public override void ClearGraph()
        {
            NodeParent.transform.DestroyChildren();
        }

        /// <summary>
        /// Go through all nodes and setup the parents/children cross reference
        /// so that Unity doesn't have to deal with the weirdness of it
        /// </summary>
        protected override void BuildHierarchy()
        {
            //and try to link parents to children
            for(int parent = 0; parent < Nodes.Count; parent++)
            {
                var node = Nodes[parent];

                for (int child = 0; child < node.GraphObject.Children.Count; child++)
                {                    
                    // Linear search per child. A child with no matching node in Nodes is skipped
                    // rather than linked.
                    var childNode = Nodes.FirstOrDefault(n => n.GraphObject == node.GraphObject.Children[child]);

                    if ( childNode != null)
                    {
                        // Links are kept both ways, so a node with several parents appears in each
                        // parent's Children list.
                        childNode.Parents.Add(node);
                        node.Children.Add(childNode);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the given node to be parented to the canvas transform
        /// </summary>
        /// <param name="graphItem">Graph Item</param>
        protected override void ParentGraphObject(GraphCanvasNode graphItem)
        {
            graphItem.transform.SetParent(NodeParent.transform, false);
        }


        /// <summary>
        /// Places the nodes in the scene to match the faux hierarchy. 
        /// </summary>
        protected override void PlaceNodes()
        {
            for(int i = 0; i < Nodes.Count; i++)
            {
                Nodes[i].ParentGraph = this;
                // A node at depth 2 goes into NodeButtons[2]. A depth at or past
                // NodeButtons.Length throws.
                NodeButtons[Nodes[i].GraphObject.Depth].Nodes.Add(Nodes[i]);
            }

            // Once placed, the node objects are hidden by deactivating their shared parent.
            NodeParent.SetActiveSafe(false);
        }

        private void MasteryTreeGraphCanvas_ItemSelected(GraphCanvasNode obj)
        {
            // ItemSelectedAction is invoked without a null check, so it must be assigned before
            // any node can be selected.
            ItemSelectedAction(obj as MasteryTreeGraphNode);
        }
    }
}
