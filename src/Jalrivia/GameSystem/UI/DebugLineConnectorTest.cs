/*
 * Sets up a UILineDrawer in Awake to draw between RectTransforms A and B, giving it a thickness,
 * the main camera and this object's canvas.
 */
using UnityEngine;
using Jalrivia.Shared.Base;

namespace Jalrivia.GameSystem.UI
{
    public class DebugLineConnectorTest:BaseMonoBehaviour
    {

        public RectTransform A;
        public RectTransform B;

        public UILineDrawer lineDrawer;

        public float Thickness = 10f;

        // Use this for initialization
        void Awake()
        {
            lineDrawer.Thickness = Thickness;
            lineDrawer.UICamera = Camera.main;
            // Needs a Canvas on this same GameObject.
            lineDrawer.Canvas = transform.GetComponent<Canvas>().transform as RectTransform;

            // Passing false keeps the drawer's local position, rotation and scale.
            lineDrawer.transform.SetParent(this.transform, false);
            // As the first sibling, the line draws behind this canvas's other children.
            lineDrawer.transform.SetAsFirstSibling();

            lineDrawer.StartRectTransform = A;
            lineDrawer.EndRectTransform = B;

        }

    }
}
