/*
 * Holds the two nodes an edge joins and the line drawer that draws it.
 */
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using UnityEngine;

namespace Jalrivia.Shared.Views.Components
{
    public class GraphCanvasEdge : BaseMonoBehaviour
    {
        public GraphCanvasNode Start;
        public GraphCanvasNode End;

        public UILineDrawer LineDrawer;
    }
}
