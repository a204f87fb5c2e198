/*
 * Runs the scrim tutorial step on a chapter map. Instead of looking up a selectable by name, it
 * picks the first node in ChapterDetailsView that is neither locked nor completed, turns off
 * dragging and scrolls the graph to that node. The node stays unclickable until the scroll
 * completes; at that point the scrim is shown with the map camera and the node is highlighted.
 * Clicking the node starts the base outro, which ends the task. OnStop detaches the handlers and
 * turns dragging back on.
 */
using System.Linq;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using ZalviDor.Common;
using NodeCanvas.Framework;
using Jalrivia.GameSystem.Services;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    public class MapNodeSelectableScrimTask : SelectableScrimTask
    {
        /// <summary>
        /// Set once FindMapNode succeeds; while it is non-null, CheckCreateScrim leaves scrim
        /// creation to the scroll-complete handler.
        /// </summary>
        private ChapterGraphNode mapNode;

        protected override void OnStop()
        {
            base.OnStop();

            if (mapNode != null)
            {
                // Removing a handler that was already removed is a no-op for C# events, so this is
                // harmless after the one-shot handlers have run.
                mapNode.ParentGraph.ScrollComplete -= ParentGraph_ScrollComplete;
                mapNode.NodeClicked -= OnNodeClicked;
                // Dragging was turned off through the view in FindMapNode; here it is turned back
                // on through the node's parent graph.
                mapNode.ParentGraph.AllowDrag(true);
            }

            if (button != null)
            {
                button.onClick.RemoveListener(Selected);
            }
        }

        protected override void CheckCreateScrim()
        {
            // Searched once; the scroll it starts creates the scrim when it completes.
            if (SelectableObject == null && scrimDialog != null)
            {
                FindMapNode();
            }

            // Covers a selectable that is set but has no ChapterGraphNode: the scrim is created at
            // once with the GUI camera.
            if (SelectableObject != null && mapNode == null)
            {
                CreateScrim(ViewManager.Instance.GUICamera);
            }
        }

        /// <summary>
        /// Unlike the base version, this does not reparent the dialog's children, place a call-out
        /// or call ScrimCreated; it only shows the dialog text and highlights the node.
        /// </summary>
        protected override void CreateScrim(Camera scrimCamera)
        {
            if (scrimCreated)
            {
                return;
            }

            scrimCreated = true;

            scrim = scrimDialog.gameObject;
            scrim.SetActiveSafe(true);
            scrimDialog.Message.text = Message;
            scrimDialog.Title.text = Title;

            canvasGroup = scrimDialog.GetOrAddComponent<CanvasGroup>();

            mapNode = SelectableObject.GetComponent<ChapterGraphNode>();
            if (mapNode != null)
            {
                RectTransform selectableRectTransform = SelectableObject.GetComponent<RectTransform>();
                TutorialService.Instance.HighlightGameObject(SelectableObject);
            }
        }

        private void FindMapNode()
        {
            GameObject chapterViewObject = GameObject.Find("ChapterDetailsView");
            if (chapterViewObject == null)
            {
                D.Log("Unable to find chapter details view for node selection");
                return;
            }

            ChapterDetailsView view = chapterViewObject.GetComponent<ChapterDetailsView>();

            // Takes the first node, in Nodes order, that is both unlocked and not completed.
            ChapterGraphNode selectableNode = view.Nodes.FirstOrDefault(n => !n.NodeInfo.Locked && !n.NodeInfo.Completed);

            if (selectableNode == null)
            {
                D.Log("Unable to find unlocked node for tutorial node selection");
                return;
            }

            // Keeps the user from scrolling away while the step is waiting for the selection.
            view.AllowDrag(false);

            SelectableObject = selectableNode.gameObject;
            if (SelectableObject != null)
            {
                mapNode = SelectableObject.GetComponent<ChapterGraphNode>();
                if (mapNode != null)
                {
                    // The node is unclickable until the scroll finishes. Subscribing before
                    // JumpToNode means a completion raised during that call is still handled.
                    mapNode.IsClickable = false;
                    mapNode.ParentGraph.ScrollComplete += ParentGraph_ScrollComplete;
                    mapNode.ParentGraph.JumpToNode(mapNode);
                    mapNode.NodeClicked += OnNodeClicked;
                }
            }
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself, creates the scrim with the map camera, then
        /// makes the node clickable.
        /// </summary>
        private void ParentGraph_ScrollComplete()
        {
            mapNode.ParentGraph.ScrollComplete -= ParentGraph_ScrollComplete;
            Camera mapCamera = CameraService.Instance.GetCamera(CameraService.eCameraType.Map);
            CreateScrim(mapCamera);
            mapNode.IsClickable = true;
        }

        /// <summary>
        /// One-shot handler: passing false skips removing the highlight and goes straight to the
        /// scrim outro, which ends the task.
        /// </summary>
        private void OnNodeClicked(ChapterGraphNode node)
        {
            mapNode.NodeClicked -= OnNodeClicked;
            UnHighlight(false);
        }
    }
}
