/*
 * Fighter-fragment variant of a pack reward item. Initialize takes the rarity from the fighter and
 * swaps the element material on each renderer. It then plays the effect for that rarity tier,
 * shows only the tier objects matching that rarity and loads the fighter's full portrait
 * asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;

using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.Services;
using ZalviDor.Common;

namespace Jalrivia.GameSystem.UI
{
    public class PackRewardCharacterFragmentItemView : PackRewardItemView
    {
        public FighterFragmentInfo FighterFragmentInfo { get { return ItemInfo as FighterFragmentInfo; } }

        public Material[] ElementMaterials;
        public Renderer[] ElementRenderers;

        public ParticleSystem[] TierVFX;
        public GameObject[] TierObjects;
        public GameObject[] TransparentWholeTierRoots;

        public override void Initialize()
        {
            base.Initialize();

            var playerInfo = FightingService.Instance.PlayerInfo;
            // Looks up how many of this fighter's fragments the player holds, defaulting to 1 when
            // none match; if several entries match, the last one wins.
            float numFragments = 1f;
            for (int i = 0; i < playerInfo.FighterFragments.Count; i++)
            {
                if (playerInfo.FighterFragments[i].FighterInfo.FighterDefinition.Id == FighterFragmentInfo.FighterInfo.FighterDefinition.Id)
                {
                    numFragments = playerInfo.FighterFragments[i].Count;
                }
            }

            RarityValue = FighterFragmentInfo.FighterInfo.FighterRarity;
            for (int i = 0; i < ElementRenderers.Length; i++)
            {
                Material[] mats = ElementRenderers[i].materials;
                // Only the second material slot is replaced, chosen by element, so each renderer
                // needs at least two materials. Renderer.materials returns a copy, so the edited
                // array is assigned back.
                mats[1] = ElementMaterials[(int)FighterFragmentInfo.FighterInfo.FighterDefinition.Element];
                ElementRenderers[i].materials = mats;
            }

            TierVFX[FighterFragmentInfo.FighterInfo.FighterRarity].Play(true);

            // TransparentWholeTierRoots is indexed alongside TierObjects and needs at least as
            // many entries; for rarity 2, only index 2 of each stays active.
            for (int i = 0; i < TierObjects.Length; i++)
            {
                TierObjects[i].SetActiveSafe(i == FighterFragmentInfo.FighterInfo.FighterRarity);
                TransparentWholeTierRoots[i].SetActiveSafe(i == FighterFragmentInfo.FighterInfo.FighterRarity);
            }

            // The sprite arrives in a callback, so the image may change after Initialize has
            // returned.
            UIResourceService.Instance.GetFighterFullPortrait(FighterFragmentInfo.FighterInfo.FighterId, (sprite) =>
            {
                ItemImage.sprite = sprite;
            });
        }

        public override void OnItemLanded()
        {
            base.OnItemLanded();

            if (OnShouldDisplayItemInfo != null)
            {
                OnShouldDisplayItemInfo(ItemInfo as IRewardDisplay, IsDuplicate, false);
            }
        }
    }
}
