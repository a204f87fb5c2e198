/*
 * Shows one fighter card in a character-builder selection grid, based on whether the player owns
 * the fighter, holds fragments of it, or has it locked to a fight mode. Initialize reads the grid
 * object and calls PopulateWidget, which looks up fragment data, sets which lock, fragment, power
 * and HP elements show, picks the lock icon and applies desaturated materials to unowned cards.
 * Update then keeps the healing particles in step with the fighter's health each frame, using the
 * ownership flag stored during population.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Extensions;
using static ZalviDor.Common.BattleContext;

namespace Jalrivia.GameSystem.UI
{
    public class CharacterBuilderSelectFighterWidget : CharacterInfoWidget
    {
        [Header("Character Builder")] //
        public Image LockImageBackground;
        public Image LockImage;

        public Image FragmentContainer;
        public Image FragmentIcon;
        public Image ExtraFragmentIcon;
        public Text  FragmentRatioText;
        public Text LockedText;

        public Material DesatureateMaterial;

        /// <summary>
        /// Filled from GridObject in Initialize; PopulateWidget writes the looked-up fragment entry
        /// back into its FragmentInfo.
        /// </summary>
        public SelectFighterData FighterData;

        public GameObject FullFragmentVFX;

        public ParticleSystem HealingParticles;

        const string BackgroundPath = "{0}_fighter_bg";

        /// <summary>
        /// Sprite names passed to UIResourceService when SetLockOriginSprite picks the lock icon.
        /// </summary>
        const string LiveEventImageName = "ICO_Event";

        const string DojoImageName = "ICO_Dojo";

        const string StoryImageName = "ICO_StoryMain";

        const string LockImageName = "lockpad";

        /// <summary>
        /// True when FighterInfo has an inventory item; recomputed in PopulateWidget and read each
        /// frame by UpdateHealingParticle.
        /// </summary>
        bool isOwnedFighter = false;

        /// <summary>
        /// Grid payload for one card: the fighter, its fragment entry once looked up, and an
        /// inventory item.
        /// </summary>
        public class SelectFighterData
        {
            public FighterInfo FighterInfo { get; set; }
            public FighterFragmentInfo FragmentInfo { get; set; }
            public InventoryItemInfo ItemInfo { get; set; }
        }

        public override void Initialize()
        {
            // GridObject must be a SelectFighterData; any other object leaves FighterData null and
            // the next line throws.
            FighterData = GridObject as SelectFighterData;
            FighterInfo = FighterData.FighterInfo;
            isOwnedFighter = FighterInfo.InventoryItem != null ? true : false;
            PopulateWidget();
        }

        /// <summary>
        /// Runs the base per-frame work, then re-checks the healing particles so they start or stop
        /// as the fighter's health changes after population.
        /// </summary>
        public override void Update()
        {
            base.Update();
            UpdateHealingParticle();
        }

        public void PopulateWidget()
        {
            // Refreshes the shared fighter fields in the base widget before this card's own
            // elements are adjusted.
            base.OnFighterInfoUpdated(true);
            isOwnedFighter = FighterInfo.InventoryItem  != null ? true : false ;

            var fighId = FighterInfo.FighterId;

            // Get fragment info
            if (FightingService.Instance != null)
            {
                // FragmentInfo is only overwritten when the service exists; otherwise the entry
                // already on FighterData is used.
                FighterData.FragmentInfo =
                    FightingService.Instance.PlayerInfo.FighterFragments.Find(frag =>
                        frag.FighterInfo.FighterId == fighId);
            }

            var hasFragmentInfo = FighterData.FragmentInfo != null ? true : false; 

            // Effects start hidden and stopped so nothing from an earlier population lingers;
            // later lines turn them on only when their conditions hold.
            FullFragmentVFX.SetActiveSafe(false);
            HealingParticles.Stop(false);

            var count = 0;
            var fullFragmentCount = 0;

            // Update widget hierarchy visibility
            if (hasFragmentInfo)
            {
                count = (int)FighterData.FragmentInfo.Count;
                fullFragmentCount = FighterData.FragmentInfo.FragmentDefinition.Count;
                // Owned fighters show only the raw fragment count, e.g. "4"; unowned ones show
                // progress toward the target.
                if (isOwnedFighter)
                {
                    if (count > 0)
                    {
                        FragmentContainer.gameObject.SetActiveSafe(true);
                        FragmentRatioText.text = count.ToString();
                    }
                }
                else
                {
                    // Counts at or above the target are capped in the text: with a target of 10, a
                    // count of 12 shows "10/10" and turns on the full-fragment effect, while 7
                    // shows "7/10".
                    if (count >= fullFragmentCount)
                    {
                        FragmentRatioText.text = string.Format("{0}/{1}", fullFragmentCount, fullFragmentCount);
                        FullFragmentVFX.SetActiveSafe(true);
                    }
                    else
                    {
                        FragmentRatioText.text = string.Format("{0}/{1}", count, fullFragmentCount);
                    }
                }
            }
            else
            {
                FragmentContainer.gameObject.SetActiveSafe(false);
            }

            // && binds before ||, so the lock shows when the fighter is neither owned nor has
            // fragments, or whenever it is locked to a mode.
            LockImageBackground.gameObject.SetActiveSafe(!hasFragmentInfo && !isOwnedFighter || FighterInfo.IsLockedFighter);

            // This sets the final fragment container visibility after the branches above: hidden
            // when locked, and for owned fighters shown only with at least one fragment.
            FragmentContainer.gameObject.SetActiveSafe(hasFragmentInfo && !FighterInfo.IsLockedFighter &&
                (!isOwnedFighter || count > 0));

            // Owned fighters with fragments get the extra-fragment icon, unowned ones the plain
            // fragment icon; power and HP show only for owned fighters.
            ExtraFragmentIcon.gameObject.SetActiveSafe(hasFragmentInfo & isOwnedFighter);
            FragmentIcon.gameObject.SetActiveSafe(hasFragmentInfo && !isOwnedFighter);
            PowerRating.gameObject.SetActiveSafe(isOwnedFighter);
            HPBar.gameObject.SetActiveSafe(isOwnedFighter);

            LockedText.gameObject.SetActive(FighterInfo.IsLockedFighter);

            // Same condition as the lock background, so the lock sprite is only chosen when it
            // will be visible.
            if (!hasFragmentInfo && !isOwnedFighter || FighterInfo.IsLockedFighter)
            {
                SetLockOriginSprite(hasFragmentInfo, isOwnedFighter);
            }

            if (FighterInfo.IsLockedFighter)
            {
                // The enum name is shown as-is, e.g. "Locked in Story".
                LockedText.text = string.Format("Locked in {0}", FighterInfo.AttackMode.ToString());
            }

            // Particles play only for an owned, unlocked, not knocked-out fighter that is healthy
            // but below full health; UpdateHealingParticle repeats this test each frame.
            if (isOwnedFighter && FighterInfo.IsHealthy && !FighterInfo.IsFullHealth &&
                !FighterInfo.IsLockedFighter && !FighterInfo.FighterKnockedOut)
            {
                HealingParticles.Play();
            }
            else
            {
                HealingParticles.Stop();
            }

            // Update materials
            SetMaterials(isOwnedFighter, hasFragmentInfo, count, fullFragmentCount);
        }

        private void UpdateHealingParticle()
        {
            if (isOwnedFighter && FighterInfo.IsHealthy && !FighterInfo.IsFullHealth &&
                !FighterInfo.IsLockedFighter && !FighterInfo.FighterKnockedOut)
            {
                // Checking the current state first means Play and Stop run only when the state
                // must change.
                if (!HealingParticles.isPlaying)
                {
                    HealingParticles.Play();
                }
            }
            else
            {
                if (!HealingParticles.isStopped)
                {
                    HealingParticles.Stop();
                }
            }
        }

        /// <summary>
        /// Unowned cards get DesatureateMaterial on every listed image and each rarity star; owned
        /// cards get null, which returns Unity UI images to their default material.
        /// </summary>
        void SetMaterials(bool isOwned, bool hasFragments, int fragmentCount, int fullFragmentsCount)
        {
            // Desaturated when -
            // . Player does not own
            // . Has no fragments acquired
            FragmentContainer.material = !isOwned && !hasFragments ? DesatureateMaterial : null;
            // The fragment icon follows the container: grey only when the fighter is neither owned
            // nor has fragments, so unowned fighters with fragments keep their colour here.
            FragmentIcon.material = !isOwned && !hasFragments ? DesatureateMaterial : null;

            // Reset all materials
            Element.material = !isOwned ? DesatureateMaterial : null;
            LockImageBackground.material = !isOwned ? DesatureateMaterial : null;
            SmallPortrait.material = !isOwned ? DesatureateMaterial : null;
            BoostIcon.material = !isOwned ? DesatureateMaterial : null;
            ElementalBackground.material = !isOwned ? DesatureateMaterial : null;
            RarityBackground.material = !isOwned ? DesatureateMaterial : null;
            InfoBoxBackground.material = !isOwned ? DesatureateMaterial : null;
            CornerTopLeft.material = !isOwned ? DesatureateMaterial : null;
            CornerTopRight.material = !isOwned ? DesatureateMaterial : null;
            CornerBottomLeft.material = !isOwned ? DesatureateMaterial : null;
            CornerBottomRight.material = !isOwned ? DesatureateMaterial : null;
            CooldownContainer.material = !isOwned ? DesatureateMaterial : null;
            HPBar.Foreground.material = !isOwned ? DesatureateMaterial : null;

            // Stars are found at call time among RarityStars' child Images, so any number of stars
            // is covered.
            foreach (var star in RarityStars.GetComponentsInChildren<Image>())
            {
                star.material = !isOwned ? DesatureateMaterial : null;
            }
        }

        /// <summary>
        /// Picks the lock icon by the fighter's AttackMode: dojo, live event and story each have
        /// their own sprite, and any other mode gets the padlock.
        /// </summary>
        void SetLockOriginSprite(bool hasFragments, bool isOwnedFighter)
        {
            switch(FighterInfo.AttackMode)
            {
                case FightOrigin.DojoChallenge:
                    LockImage.sprite = ZalviDor.Common.UIResourceService.Instance.GetItemImage(DojoImageName);
                    break;
                case FightOrigin.LiveEvent:
                    LockImage.sprite = ZalviDor.Common.UIResourceService.Instance.GetItemImage(LiveEventImageName);
                    break;
                case FightOrigin.Story:
                    LockImage.sprite = ZalviDor.Common.UIResourceService.Instance.GetItemImage(StoryImageName);
                    break;
                default:
                    LockImage.sprite = ZalviDor.Common.UIResourceService.Instance.GetItemImage(LockImageName);
                    break;
            }
        }
    }
}
