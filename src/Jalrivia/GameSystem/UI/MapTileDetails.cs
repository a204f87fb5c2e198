/*
 * Wraps a chapter graph view: Initialize loads a chapter into it, or only resets root node states
 * when the same chapter is loaded again; Activate refreshes node and edge states and jumps to the
 * active nodes; clicks on unlocked nodes are passed on to NodeSelected.
 */
using ZalviDor.Common;
using DebugFramework;
using Jalrivia.Shared.Base;
using Jalrivia.GameSystem.Audio;
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Managers;


namespace Jalrivia.GameSystem.UI
{
    public class MapTileDetails : BaseMonoBehaviour
	{
        public ChapterDetailsView DetailsView;
        public ChapterInfo ChapterInfo;
        public Action<ChapterGraphNode> NodeSelected { get; set; }

        public void Initialize(ChapterInfo chapterInfo)
        {
            // Chapters are matched by Id, so reloading the same chapter keeps the existing graph
            // and selection handler and only resets root states.
            if (ChapterInfo != null && ChapterInfo.Id == chapterInfo.Id)
            {
                for (int i = 0; i < DetailsView.Roots.Count; ++i)
                {
                    DetailsView.Roots[i].InitializeState();
                }
                return;
            }
            ChapterInfo = chapterInfo;

            DetailsView.ChapterInfo = chapterInfo;
            
            DetailsView.Initialize();
            DetailsView.ItemSelectedAction = OnItemSelected;
        }

        public void Activate()
        {
            // Node and edge states are refreshed before the view depth is set and the view jumps
            // to the active nodes.
            for (int i = 0; i < DetailsView.Nodes.Count; ++i)
            {
                DetailsView.Nodes[i].SelectState(DetailsView);
            }

            for (int i = 0; i < DetailsView.Edges.Count; ++i)
            {
                (DetailsView.Edges[i] as ChapterGraphEdge).UpdateEdge(DetailsView);
            }

            DetailsView.ActiveViewDepth = ChapterInfo.ActiveDepth;
            DetailsView.JumpToNodes(DetailsView.GetActiveNodes());
            DetailsView.Activate();
        }

        public void UpdateChapter()
        {
            DetailsView.UpdateGraph();
        }

        void OnItemSelected(GraphCanvasNode obj)
        {
            ChapterGraphNode node = obj as ChapterGraphNode;
            // Locked nodes are ignored; only unlocked ones reach NodeSelected.
            if (!node.NodeInfo.Locked)
            {
                NodeSelected(node);
            }
        }
    }
}
