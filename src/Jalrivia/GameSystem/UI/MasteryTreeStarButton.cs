/*
 * Builds a star button's row of star images by cloning a template image under a parent transform.
 */
using Jalrivia.Shared.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class MasteryTreeStarButton : BaseMonoBehaviour
    {
        public Image StarImage;
        public RectTransform StarParent;
        public Button Button;

        public void Initialize(int starCount)
        {
            // The loop creates starCount + 1 copies, so 0 gives one star. Earlier copies are not
            // removed, so each call adds to the row.
            for (int i = 0; i < starCount + 1; i++)
            {
                var image = Instantiate(StarImage);
                image.transform.SetParent(StarParent, false);
            }
        }
    }
}
