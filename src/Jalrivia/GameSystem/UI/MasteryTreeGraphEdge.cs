using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// View class for visually linking MasteryTreeGraphNodes in MasteryTreeGraphCanvas
    /// </summary>
    public class MasteryTreeGraphEdge : GraphCanvasEdge
    {

    }
}
