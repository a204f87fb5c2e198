/*
 * Runs a dialog where the player picks a fighter from a team and spends consumables on it:
 * healing, team healing, revival and timed XP boosts. Initialize fills the fighter grid, and that
 * grid's refresh callback chooses the active fighter and then populates the three item grids with
 * shared consume, purchase and use-count callbacks. Each consume request is first checked against
 * the fighter's health or knockout state and then sent to the inventory service. Only on success
 * is it applied locally to HP or boosts, after which the item grids and both fighter grids are
 * redrawn. Buying more items goes through a hard-currency check, a purchase dialog and a
 * multi-offer purchase for the missing slots.
 */
#define DEBUG_LEVEL_ERROR
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviDor.Common;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem.Containers;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Views;
using Jalrivia.Shared.Views.Attributes;
using UnityEngine.Events;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
    public class HealFighterView : Dialog
    {
        /// <summary>
        /// Grid of the team's fighters inside this dialog. Selecting a widget here makes it the
        /// active fighter, and its widgets also supply the team-healing targets and the knockout
        /// check for the revive tab.
        /// </summary>
        [SerializeField]
        public SelectFighterGrid FighterSelectionGrid;
        public HealthItemGrid HealthItemGrid;
        public ConsumableItemGrid ConsumableItemGrid;
        /// <summary>
        /// Declared with the same grid type as the consumable tab, but populated with Ressurection
        /// consumables only.
        /// </summary>
        public ConsumableItemGrid ReviveItemGrid;
        public DojoChallengeTeamStrengthView TeamStrengthView;
        public Button CloseButton;

        public AnimatablePanel HealthItemPanel;
        public AnimatablePanel ConsumableItemPanel;
        public AnimatablePanel ReviveItemPanel;

        public Toggle HealthToggle;
        public Toggle ConsumableToggle;
        public Toggle ReviveToggle;

        /// <summary>
        /// Taken from FightingService in Initialize, then handed to the item grids and used for XP
        /// boost bookkeeping.
        /// </summary>
        private PlayerInfo playerInfo;
        private IInventoryAPI inventoryService;
        private IPlayer playerService;
        private CharacterInfoWidget activeFighter;
        /// <summary>
        /// Grid outside this dialog that opened it; after each change its widgets are
        /// re-initialized so they show the new health state.
        /// </summary>
        private SelectFighterGrid OwnerGrid;

        /// <summary>
        /// Assigning a different widget rebuilds the consumable grids, which also switches back to
        /// the health tab; assigning the same widget does nothing.
        /// </summary>
        private CharacterInfoWidget ActiveFighter
        {
            get { return this.activeFighter; }
            set
            {
                if (this.activeFighter != value)
                {
                    this.activeFighter = value;
                    this.RefreshConsumableGrids();
                }
            }
        }

        /// <summary>
        /// Resolves both services before any backend call can happen, and opens the dialog on the
        /// health tab.
        /// </summary>
        protected void Awake()
        {
            inventoryService = ServiceLocator.Get<IInventoryAPI>();
            playerService = ServiceLocator.Get<IPlayer>();
            CloseButton.onClick.AddListener(DismissPanel);
            OnShowHealthGrid();
        }

        /// <summary>
        /// Unsubscribes from the selection grid so a destroyed dialog no longer receives selection
        /// events.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (FighterSelectionGrid != null)
            {
                FighterSelectionGrid.ItemSelected -= this.FighterSelectionGrid_ItemSelected;
            }
        }

        /// <summary>
        /// Must run after Awake. Subscribing before the list refresh means the selection made
        /// inside OnFighterListRefresh already reaches this dialog. The same fighters list feeds
        /// both the selection grid and the team strength view.
        /// </summary>
        public void Initialize(FighterInfo selectedFighter, SelectFighterGrid ownerGrid, List<FighterInfo> fighters = null)
        {
            playerInfo = FightingService.Instance.PlayerInfo;

            if (FighterSelectionGrid != null)
            {
                FighterSelectionGrid.ItemSelected += this.FighterSelectionGrid_ItemSelected;
                FighterSelectionGrid.RefreshList<FighterInfo>(fighters, () => OnFighterListRefresh());
            }

            OwnerGrid = ownerGrid;
            TeamStrengthView.Team = fighters;
        }

        /// <summary>
        /// Applies a confirmed consume to local state. The heal amount is the mastery-adjusted item
        /// value truncated to int, times the use count, and HP is capped at max. For example, a
        /// value adjusted to 50.7 used 3 times heals 150, so a fighter at 400/500 HP ends at
        /// min(500, 550) = 500.
        /// </summary>
        private void HealItemConsumedFromBackend(ConsumableView consumableView)
        {
            // Team healing skips knocked-out fighters and entries without fighter data.
            if (consumableView.ConsumableInfo.ConsumableDefinition.ConsumableType == ConsumableDefinition.eConsumableType.TeamHealing)
            {
                foreach (var widget in FighterSelectionGrid.GridItems)
                {
                    FighterInfo f = (widget as CharacterInfoWidget).FighterInfo;
                    if (f != null && !f.FighterKnockedOut)
                    {
                        var healed = (int)f.MasteriesEffectCalculator.GetBonusEffectForValue(consumableView.ConsumableInfo.ConsumableDefinition.ConsumableValue, MasteryNodeDefinition.eEffectCategory.ItemEffect) * consumableView.UseCount;
                        var predictedHealth = f.FighterHPCurrent + healed;
                        f.FighterHPCurrent = Mathf.Min(f.FighterHPMax, predictedHealth);
                    }
                }
            }
            else if (consumableView.ConsumableInfo.ConsumableDefinition.ConsumableType == ConsumableDefinition.eConsumableType.Healing)
            {
                // Single healing targets only the active fighter, and also plays a scale bounce on
                // its health icon and a particle effect on its HP bar.
                FighterInfo f = ActiveFighter.FighterInfo;
                var healed = (int)f.MasteriesEffectCalculator.GetBonusEffectForValue(consumableView.ConsumableInfo.ConsumableDefinition.ConsumableValue, MasteryNodeDefinition.eEffectCategory.ItemEffect) * consumableView.UseCount;
                var predictedHealth = f.FighterHPCurrent + healed;
                ActiveFighter.FighterInfo.FighterHPCurrent = Mathf.Min(f.FighterHPMax, predictedHealth);

                BounceObject(ActiveFighter.HealthBarIcon.gameObject);
                var container = ActiveFighter.HPBar.GetComponent<ParticleContainer>();
                container.PlayUIParticle();
            }
            else if (consumableView.ConsumableInfo.ConsumableDefinition.ConsumableType == ConsumableDefinition.eConsumableType.Ressurection)
            {
                FighterInfo f = ActiveFighter.FighterInfo;
                // The knockout flag is cleared before health is added, so the fighter counts as
                // alive in the redraw below.
                f.FighterKnockedOut = false;
                var healed = (int)f.MasteriesEffectCalculator.GetBonusEffectForValue(consumableView.ConsumableInfo.ConsumableDefinition.ConsumableValue, MasteryNodeDefinition.eEffectCategory.ItemEffect) * consumableView.UseCount;
                var predictedHealth = f.FighterHPCurrent + healed;
                ActiveFighter.FighterInfo.FighterHPCurrent = Mathf.Min(f.FighterHPMax, predictedHealth);
            }

            // The same system sound plays for every consumable type.
            PlayAudio(consumableView);

            //Refresh
            FightingService.Instance.RefreshInventory();
            // Local HP and knockout changes come first, so the revive toggle check and the
            // full-health checks in the redraw see the new values.
            this.RefreshConsumableGrids();
            this.UpdateFighterGrid();
        }

        /// <summary>
        /// Reuses the object's Animation component or adds one, then plays a one-shot clip. The
        /// clip scales the object uniformly from 1 up to 1.2 at 0.33 seconds and back to 1 at 0.75
        /// seconds.
        /// </summary>
        private void BounceObject(GameObject obj)
        {
            Animation anim;
            if (obj.GetComponent<Animation>())
            {
                anim = obj.GetComponent<Animation>();
            }
            else
            {
                anim = obj.AddComponent<Animation>();
            }

            Keyframe[] keys = new Keyframe[3];
            keys[0] = new Keyframe(0f, 1f);
            keys[1] = new Keyframe(0.33f, 1.2f);
            keys[2] = new Keyframe(0.75f, 1f);
            AnimationCurve curve = new AnimationCurve(keys);
            AnimationClip clip = new AnimationClip();
            clip.name = "Bounce";
            // Clips played through the Animation component must be marked legacy.
            clip.legacy = true;
            clip.SetCurve("", typeof(Transform), "localScale.x", curve);
            clip.SetCurve("", typeof(Transform), "localScale.y", curve);
            clip.SetCurve("", typeof(Transform), "localScale.z", curve);
            clip.wrapMode = WrapMode.Once;
            anim.AddClip(clip, clip.name);
            anim.Play(clip.name);
        }

        private void PlayAudio(ConsumableView consumableView)
        {
            AudioService.Instance.PlaySystemSE("heal_char_01");
        }

        /// <summary>
        /// Records the boost against the active fighter using the item's product ID and the
        /// server's application timestamp, then redraws the same way as the heal path.
        /// </summary>
        private void XPItemConsumed(long applicationTimeStamp, ConsumableView consumableView)
        {
            playerInfo.SetFighterBoost(ActiveFighter.FighterInfo, consumableView.ItemInfo.InventoryItem.ProductId, applicationTimeStamp);

            // Refresh
            FightingService.Instance.RefreshInventory();
            this.RefreshConsumableGrids();
            this.UpdateFighterGrid();
        }

        /// <summary>
        /// In this dialog, a widget is disabled when it has no fighter or the fighter is at full
        /// health. In the owner grid, a widget is selectable only if its fighter is healthy.
        /// </summary>
        private void UpdateFighterGrid()
        {
            if (FighterSelectionGrid == null) { return; }
            for (int index = 0; index < FighterSelectionGrid.GridItems.Count; index++)
            {
                var item = FighterSelectionGrid.GridItems[index] as CharacterInfoWidget;
                item.FighterInfo = item.FighterInfo;
                item.SetDisabled(item.FighterInfo == null || item.FighterInfo.IsFullHealth);
            }

            // Update Original Grid
            if (OwnerGrid != null)
            {
                for (int index = 0; index < OwnerGrid.GridItems.Count; index++)
                {
                    var item = OwnerGrid.GridItems[index] as CharacterInfoWidget;
                    item.FighterInfo = item.FighterInfo;
                    item.Initialize();
                    if (item.FighterInfo != null)
                    {
                        item.IsSelectable = item.FighterInfo.IsHealthy;
                    }
                    else
                    {
                        item.IsSelectable = false;
                    }
                }
            }
        }

        /// <summary>
        /// Rebinds the consume and purchase callbacks on the existing items without rebuilding
        /// them. It then shows the revive tab toggle only when some fighter in the selection grid
        /// is knocked out, and resets the view to the health tab.
        /// </summary>
        private void RefreshConsumableGrids()
        {
            HealthItemGrid.RefreshGrid(this.OnRequestConsumeItem, this.PurchaseRequested);
            ConsumableItemGrid.RefreshGrid(this.OnRequestConsumeItem, this.PurchaseRequested);
            ReviveItemGrid.RefreshGrid(this.OnRequestConsumeItem, this.PurchaseRequested);

            var hasDeadFighters = false;

            for (int i = 0; i < FighterSelectionGrid.GridItems.Count; i++)
            {
                if (FighterSelectionGrid.GridItems[i].FighterInfo != null && FighterSelectionGrid.GridItems[i].FighterInfo.FighterKnockedOut)
                {
                    hasDeadFighters = true;
                }
            }
            ReviveToggle.gameObject.SetActiveSafe(hasDeadFighters);

            OnShowHealthGrid();
        }

        /// <summary>
        /// Builds the item lists: the health grid from refill offers, the consumable grid limited
        /// to Rune and TimedXP types, and the revive grid limited to Ressurection. All three grids
        /// share the same callbacks.
        /// </summary>
        private void PopulateConsumableGrids()
        {
            HealthItemGrid.PopulateGrid(playerInfo, this.OnRequestConsumeItem, this.PurchaseRequested, OnHealItemCountChanged);
            ConsumableItemGrid.PopulateGrid(playerInfo, this.OnRequestConsumeItem, this.PurchaseRequested, OnHealItemCountChanged, new List<ConsumableDefinition.eConsumableType>()
            {
                ConsumableDefinition.eConsumableType.Rune, ConsumableDefinition.eConsumableType.TimedXP
            });
            ReviveItemGrid.PopulateGrid(playerInfo, this.OnRequestConsumeItem, this.PurchaseRequested, OnHealItemCountChanged, new List<ConsumableDefinition.eConsumableType>()
            {
                ConsumableDefinition.eConsumableType.Ressurection
            });
        }

        /// <summary>
        /// Drives the HP bar preview while the player changes a use count. The value passed is the
        /// heal amount alone, not current HP plus heal. For example, an item value of 100 adjusted
        /// to 110 with count 2 previews 220; with no fighter data the preview is 0.
        /// </summary>
        private void OnHealItemCountChanged(int count, int value)
        {
            if (ActiveFighter != null)
            {
                var fighter = ActiveFighter.FighterInfo;
                var predictedHealth = fighter != null ? (int)fighter.MasteriesEffectCalculator.GetBonusEffectForValue(value, MasteryNodeDefinition.eEffectCategory.ItemEffect) * count : 0;
                ActiveFighter.HPBar.SetFillTargetPreview(predictedHealth);
            }
        }

        /// <summary>
        /// TimedXP items go to the XP path. Every other type goes to the health path, which acts
        /// only on TeamHealing, Ressurection and Healing and ignores the rest.
        /// </summary>
        private void OnRequestConsumeItem(ConsumableView consumable)
        {
            switch (consumable.ConsumableInfo.ConsumableDefinition.ConsumableType)
            {
                case ConsumableDefinition.eConsumableType.TimedXP:
                    this.ConsumeXpItemOnBackend(consumable);
                    break;
                default:
                    this.OnRequestConsumeHealthItem(consumable);
                    break;
            }
        }

        /// <summary>
        /// Each case checks whether the item would have an effect before calling the backend. When
        /// it would not, the grids and fighters are redrawn and a log line is written instead.
        /// </summary>
        private void OnRequestConsumeHealthItem(ConsumableView consumable)
        {
            switch (consumable.ConsumableInfo.ConsumableDefinition.ConsumableType)
            {
                case ConsumableDefinition.eConsumableType.TeamHealing:
                    {
                        var atLeastOneValidFighter = false;
                        // One eligible fighter, alive and below max HP, is enough. The loop stops
                        // after sending a single request, so the item is consumed once for the
                        // whole team.
                        foreach (var widget in FighterSelectionGrid.GridItems)
                        {
                            FighterInfo f = (widget as CharacterInfoWidget).FighterInfo;
                            if (f != null && !f.FighterKnockedOut && f.FighterHPCurrent < f.FighterHPMax)
                            {
                                this.ConsumeHealItemOnBackend(consumable);
                                atLeastOneValidFighter = true;
                                break;
                            }
                        }

                        if (!atLeastOneValidFighter)
                        {
                            this.RefreshConsumableGrids();
                            this.UpdateFighterGrid();
                            D.Log(String.Format("HealFighterView : Fighters in the team either has full health or Koed"));
                        }
                        break;
                    }
                case ConsumableDefinition.eConsumableType.Ressurection:
                    {
                        // Revival applies only when the active fighter is knocked out.
                        if (ActiveFighter.FighterInfo.FighterKnockedOut)
                        {
                            this.ConsumeHealItemOnBackend(consumable);
                        }
                        else
                        {
                            this.RefreshConsumableGrids();
                            this.UpdateFighterGrid();
                            D.Log(String.Format("HealFighterView : Fighter is not KOed. Can't resurrect"));
                        }
                        break;
                    }
                case ConsumableDefinition.eConsumableType.Healing:
                    {
                        // Don't allow healing if the fighter is KOed or the fighter has full health
                        if (!ActiveFighter.FighterInfo.FighterKnockedOut && (ActiveFighter.FighterInfo.FighterHPCurrent < ActiveFighter.FighterInfo.FighterHPMax))
                        {
                            this.ConsumeHealItemOnBackend(consumable);
                        }
                        else
                        {
                            this.RefreshConsumableGrids();
                            this.UpdateFighterGrid();
                            D.Log(String.Format("HealFighterView : Fighter is KOed or has full health"));
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// The request always carries the active fighter's ID and attack mode, including for team
        /// healing. Local state changes only in the success callback. A plain error shows a
        /// try-again-later dialog, and a retryable error shows a dialog that can invoke the retry
        /// callback.
        /// </summary>
        private void ConsumeHealItemOnBackend(ConsumableView consumable)
        {
            inventoryService.ConsumeInventoryItem(
                                    playerService.UserId, // UserID
                                    ActiveFighter.FighterInfo.InstanceId, // Fighter ID
                                    (int)ActiveFighter.FighterInfo.AttackMode, // Fighter FighterType
                                    (uint)consumable.UseCount, // Count
                                    consumable.ItemInfo.InventoryItem as StackableInventoryItem, // Stackable Inventory Item 
                (ConsumableResponse response) => { HealItemConsumedFromBackend(consumable); }, // Logic to perform after response, in this case just update inventory
                (GameApiError error) => { DialogModel.ShowTryAgainLaterDialog(error.ErrorMessage); },
                (GameApiError error, Action retryCallback) => { DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback); return true; }
            );
        }

        /// <summary>
        /// Same request as the heal path, except that success passes the server's application
        /// timestamp to XPItemConsumed.
        /// </summary>
        private void ConsumeXpItemOnBackend(ConsumableView consumable)
        {
            inventoryService.ConsumeInventoryItem(
                playerService.UserId, // UserID
                ActiveFighter.FighterInfo.InstanceId, // Fighter ID
                (int)ActiveFighter.FighterInfo.AttackMode, // Fighter FighterType
                (uint)consumable.UseCount, // Count
                consumable.ItemInfo.InventoryItem as StackableInventoryItem, // Stackable Inventory Item 
                (ConsumableResponse response) => { XPItemConsumed(response.ApplicationTimeStamp, consumable); },
                (GameApiError error) => { DialogModel.ShowTryAgainLaterDialog(error.ErrorMessage); },
                (GameApiError error, Action retryCallback) => { DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback); return true; }
            );
        }

        /// <summary>
        /// Purchases are priced in hard currency under the "HC" key. If the player has too little,
        /// they can jump to the store's premium page with gems highlighted, which also closes this
        /// dialog. Otherwise a purchase dialog bound to the item's offer opens, and confirming it
        /// leads to OnPurchaseRefill.
        /// </summary>
        private void PurchaseRequested(ConsumableView consumable)
        {
            //Determine if we can purchase this for softcurrency
            if (consumable.ConsumableInfo.ConsumableOffer == null)
            {
                D.Error(string.Format("Attempt to purchase consumable with no offer: {0}", consumable.ConsumableInfo.ConsumableDefinition.Name));
                return;
            }

            var hardCurrency = (int)UserAccountService.Instance.Wallet.HardCurrency;
            if (hardCurrency < consumable.ConsumableInfo.ConsumableOffer.Pricepoints["HC"])
            {
                DialogModel.ShowGenericYesNoDialog("YOU NEED MORE GEMS", "You cannot afford this item at the moment!", "BUY GEMS", "CANCEL", (toStore) =>
                {
                    if (toStore)
                    {
                        ViewManager.Instance.ShowPanel("pStorePanel", true,
                            (storePanel) =>
                            {
                                var controller = storePanel.GetComponent<StoreController>();
                                controller.DisplayPremium();
                                controller.View.ToggleHightlight(StoreView.ItemCategory.Gem);
                                controller.View.ToggleText(StoreView.ItemCategory.Gem);
                            });
                        this.DismissPanel();
                    }
                });
                return;
            }

            ViewManager.Instance.ShowDialog("Dialogs/pPurchaseItemDialog", dialog =>
            {
                var storeHSCurrencySelector = dialog.GetComponent<StoreHardSoftCurrencySelector>();
                storeHSCurrencySelector.Offer = consumable.ConsumableInfo.ConsumableOffer;
                storeHSCurrencySelector.CurrencyType = "HC";
                storeHSCurrencySelector.gameObject.SetActiveSafe(true);
                storeHSCurrencySelector.Initialize(offer => { this.OnPurchaseRefill(consumable); }, null, null);
            });
        }

        /// <summary>
        /// Buys exactly enough to fill the item's slots. With MaxUses 5 and 2 owned, 3 are bought
        /// in one multi-offer call; with 5 owned, nothing is bought and a Full dialog appears
        /// instead. A successful purchase redraws the grids, and a failure is only logged.
        /// </summary>
        private void OnPurchaseRefill(ConsumableView consumable)
        {
            var toPurchase = consumable.MaxUses - (int)consumable.ConsumableInfo.Count;
            if (toPurchase > 0)
            {
                FightingService.Instance.PurchaseMultipleOffer(consumable.ConsumableInfo.ConsumableOffer, toPurchase, "HC", (List<GrantResponse> result) =>
                {
                    Debug.Log("Purhcasing " + toPurchase + " items");
                    this.RefreshConsumableGrids();
                    this.UpdateFighterGrid();
                }, (string error) =>
                {
                    D.Error("OnPurchaseRefill FAILED " + error);
                }); // Go to Game Backend
            }
            else
            {
                DialogModel.ShowGenericOkDialog("Full", "Your health slots are full", "OK", null);
            }
        }

        /// <summary>
        /// Runs after the selection grid rebuilds. A previously active fighter is kept if some
        /// widget still holds the same FighterInfo instance; otherwise the first widget is chosen,
        /// so the grid must hold at least one item in that case. Setting ActiveFighter refreshes
        /// the existing item grids before PopulateConsumableGrids rebuilds them.
        /// </summary>
        private void OnFighterListRefresh()
        {
            CharacterInfoWidget fighter = null;
            if (ActiveFighter != null)
            {
                fighter = FighterSelectionGrid.GridItems.FirstOrDefault(f => { return (f.FighterInfo != null && f.FighterInfo == ActiveFighter.FighterInfo); });
            }
            else
            {
                fighter = (FighterSelectionGrid.GridItems[0] as CharacterInfoWidget);
            }

            if (fighter != null)
            {
                fighter.ItemSelected();
            }
            ActiveFighter = fighter;
            this.UpdateFighterGrid();
            this.PopulateConsumableGrids();
        }

        /// <summary>
        /// Clears the HP preview on the outgoing fighter before switching, since previews are drawn
        /// only on the active widget's bar.
        /// </summary>
        private void FighterSelectionGrid_ItemSelected(FillableGridItem obj)
        {
            if (activeFighter != null)
            {
                ActiveFighter.HPBar.SetFillTargetPreview(0);
            }

            ActiveFighter = obj as CharacterInfoWidget;
        }

        private void DismissPanel()
        {
            Dismiss();
        }

        /// <summary>
        /// Each tab method passes false (show) only to the panel it names, and true to the other
        /// two.
        /// </summary>
        [ExposeMethodInEditor]
        public void OnShowHealthGrid()
        {
            HealthItemPanel.Animate(false);
            ConsumableItemPanel.Animate(true);
            ReviveItemPanel.Animate(true);

        }

        [ExposeMethodInEditor]
        public void OnShowConsumableGrid()
        {
            HealthItemPanel.Animate(true);
            ConsumableItemPanel.Animate(false);
            ReviveItemPanel.Animate(true);
        }

        [ExposeMethodInEditor]
        public void OnShowReviveGrid()
        {
            HealthItemPanel.Animate(true);
            ConsumableItemPanel.Animate(true);
            ReviveItemPanel.Animate(false);
        }
    }
}
