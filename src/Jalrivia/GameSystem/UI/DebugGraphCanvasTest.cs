/*
 * Builds a fixed nine-node test graph and shows it on a graph canvas. Awake creates the nodes,
 * links them with SetChildren, which sets each child's depth one past its parent, and wires the
 * canvas to the main camera and a found Canvas. Start then passes the node list to RefreshList, so
 * the graph exists before it is drawn.
 */
using System.Collections.Generic;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views.Components;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    public class DebugGraphCanvas : GraphCanvas<DebugGraphNode, GraphCanvasEdge>
    {
    }

    public class DebugGraphNode : GraphCanvasNode
    {
        public override IGraphNode GraphObject
        {
            // Returns null, so this node type carries no backing graph object.
            get { return null; }
        }
    }


    public class DebugGraphNodeObject : IGraphNode
    {
        public DebugGraphNodeObject()
        {
            Children = new List<IGraphNode>();
        }
        public int Depth { get; set; }
        /// <summary>
        /// The constructor creates only Children, and SetChildren never fills Parents, so Parents
        /// stays null for every node built here.
        /// </summary>
        public List<IGraphNode> Parents { get; set; }
        public List<IGraphNode> Children { get; set; }
    }


    public class DebugGraphCanvasTest : BaseMonoBehaviour
    {   
        public DebugGraphCanvas GraphCanvas;

        public int NumObjects = 5;

        private List<DebugGraphNodeObject> objects = new List<DebugGraphNodeObject>();

        void Awake()
        {
            var node1 = CreateObject();
            var node2 = CreateObject();
            var node3 = CreateObject();
            var node4 = CreateObject();
            var node5 = CreateObject();
            var node6 = CreateObject();
            var node7 = CreateObject();
            var node8 = CreateObject();
            var node9 = CreateObject();

            // Order matters for depth: node4 reaches depth 1 before it passes depth 2 to node7.
            // Linking node4 to node7 first would leave node7 at depth 1.
            SetChildren(node1, new DebugGraphNodeObject[] { node4 });
            SetChildren(node2, new DebugGraphNodeObject[] { node5 });
            SetChildren(node3, new DebugGraphNodeObject[] { node6 });

            SetChildren(node4, new DebugGraphNodeObject[] { node7 });
            SetChildren(node5, new DebugGraphNodeObject[] { node8, node9 });
            SetChildren(node6, new DebugGraphNodeObject[] { });

            GraphCanvas.ActiveCamera = Camera.main;
            // If no active Canvas exists, FindObjectOfType returns null and GetComponent throws.
            GraphCanvas.BaseCanvas = FindObjectOfType<Canvas>().GetComponent<RectTransform>();
        }

        private DebugGraphNodeObject CreateObject()
        {
            var o = new DebugGraphNodeObject();
            objects.Add(o);

            return o;
        }

        private void SetChildren(DebugGraphNodeObject parent, DebugGraphNodeObject[] children)
        {
            foreach (var p in children)
            {
                // Depth is copied from the parent's current value and never updated later, so a
                // parent's depth must be final before its children are added.
                p.Depth = parent.Depth +1;
                parent.Children.Add(p);
            }
        }



        // Use this for initialization
        void Start()
        {
            GraphCanvas.RefreshList(objects, -1, true);
        }

    }
}
