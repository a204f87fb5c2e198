/*
 * Shows one rarity tier as a group of stars and a background sprite that switch on or off
 * together.
 */
using Jalrivia.Shared.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class MasteryTreeStarContainer : BaseMonoBehaviour
    {
        public Image[] StarImages;
        public Sprite TierOnSprite;
        public Sprite TierOffSprite;

        public Image TierBackground;

        public void Initialize(int starCount, bool active)
        {
            for (int i = 0; i < StarImages.Length; i++)
            {
                // All of the container's stars are shown or hidden together, whatever the
                // starCount argument.
                StarImages[i].enabled = active;
            }

            TierBackground.sprite = active ? TierOnSprite : TierOffSprite;
        }
    }
}
