/*
 * Character variant of a pack reward item, revealed in two steps. After landing, it shows a
 * mystery figure with tier and element effects. Clicks are accepted only after the sequence
 * callbacks report that the appear animation has finished; a click then starts the character
 * sequence. When the sequence asks for the character, the preview is attached and
 * ShowRealCharacter replaces the mystery effects with reveal and explosion effects. The next click
 * destroys the previews and resolves the item through the base click.
 */
using UnityEngine;
using UnityEngine.UI;

using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.DataAccess;
using Rewired.Integration.UnityUI;
using Jalrivia.Shared.GameDefinitions;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Definitions;
using ZalviDor.Common;

namespace Jalrivia.GameSystem.UI
{
    public class PackRewardCharacterItemView : PackRewardItemView
    {
        public GameObject MysteryCharacterRoot;
        public CharacterSequenceController CharacterSequence;
        public bool characterIsActive = false;
        public GameObject[] TierObjects;

        public FighterInfo FighterInfo { get { return ItemInfo as FighterInfo; } }

        public Material[] ElementMaterials;
        public Renderer[] ElementRenderers;

        public ParticleSystem[] TieredElementVFX;
        public ParticleSystem[] RevealElementVFX;
        public ParticleSystem ExplosionVFX;
        public ParticleSystem[] ExplosionTierVFX;

        int tieredVFXIndex;
        bool canShowCharacter;

        public override void Initialize()
        {
            base.Initialize();

            CharacterSequence.Initalize(this);
            RarityValue = FighterInfo.FighterRarity;
            // Flattens rarity and element into one index: rarity times the number of
            // FighterRarityMap entries, plus the element. With 4 entries, rarity 2 and element 1
            // give 2*4+1 = 9.
            tieredVFXIndex = FighterInfo.FighterRarity * GameDataStore.Instance.FighterRarityMap.Count + (int)FighterInfo.FighterDefinition.Element;

            // These routes carry the animation events back into this view.
            CharacterSequence.CallbackController.OnFinishAppearCallback = OnFinishAppear;
            CharacterSequence.CallbackController.OnShouldShowCharacterCallback = OnShouldShowCharacter;
            // OnClick ignores the reveal click until OnFinishAppear sets this flag.
            canShowCharacter = false;
        }

        public override void OnClick()
        {
            if (!characterIsActive)
            {
                if (canShowCharacter)
                {
                    CharacterSequence.StartCharacterSequence();
                }
            }
            else
            {
                // Second click, after the reveal: the previews are cleared, then base.OnClick
                // hands this item to the controller's resolution callback once.
                CharacterSequence.DestroyPreview();
                base.OnClick();
            }
        }

        public void ShowMysteryCharacter()
        {
            characterIsActive = false;

            CharacterSequence.MysteryAnimator.SetBool("FromFragment", true);
            CharacterSequence.MysteryAnimator.SetTrigger("Start");
            // The mystery effect uses the combined rarity and element index; ShowRealCharacter
            // stops this same entry.
            TieredElementVFX[tieredVFXIndex].Play(true);

            for (int i = 0; i < TierObjects.Length; i++)
            {
                TierObjects[i].SetActiveSafe(i == FighterInfo.FighterRarity);
            }

            for (int i = 0; i < ElementRenderers.Length; i++)
            {
                Material[] mats = ElementRenderers[i].materials;
                mats[1] = ElementMaterials[(int)FighterInfo.FighterDefinition.Element];
                ElementRenderers[i].materials = mats;
            }
        }

        public void ShowRealCharacter()
        {
            if (OnShouldDisplayItemInfo != null)
            {
                OnShouldDisplayItemInfo(ItemInfo as IRewardDisplay, IsDuplicate, false);
            }

            characterIsActive = true;

            TieredElementVFX[tieredVFXIndex].Stop(true);
            TieredElementVFX[tieredVFXIndex].gameObject.SetActive(false);
            // The reveal effects are indexed by element alone, and the explosion tier effects by
            // rarity alone.
            RevealElementVFX[(int)FighterInfo.FighterDefinition.Element].Play(true);
            ExplosionVFX.Play(true);
            ExplosionTierVFX[FighterInfo.FighterRarity].Play(true);
        }

        public override void OnItemLanded()
        {
            base.OnItemLanded();

            ShowMysteryCharacter();

            if (OnShouldDisplayItemInfo != null)
            {
                // Unlike the other item types, this reports true as the third argument on landing;
                // ShowRealCharacter later reports false.
                OnShouldDisplayItemInfo(ItemInfo as IRewardDisplay, IsDuplicate, true);
            }
        }

        void OnFinishAppear()
        {
            canShowCharacter = true;
        }

        void OnShouldShowCharacter()
        {
            // ShowFighterPreview calls back into ShowRealCharacter, so the reveal effects and the
            // second info report start here.
            CharacterSequence.ShowFighterPreview();
        }
    }
}
