/*
 * Shows a rarity as mastery tier containers, lighting every container whose index is at or below
 * the rarity.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class MasteryTreeRarityWidget : CharacterRarityWidget
    {
        public MasteryTreeStarContainer[] starContainers;

        public override void SetStars(int rarity)
        {
            for(int i = 0; i < starContainers.Length; i++)
            {
                // Container i is lit when rarity >= i. A rarity of 2 lights containers 0, 1 and 2,
                // so container 0 is lit for any rarity of zero or more.
                starContainers[i].Initialize(i, rarity >= i);
            }
        }
    }
}
