/*
 * Runs the detail panel for one card in the deck builder: a large card view, a 3D fighter preview,
 * buy and recycle controls, and the player's crafting currency total. Initialize subscribes to
 * wallet changes to keep the total up to date, and OnDestroy removes that subscription.
 * CardSelected copies the chosen grid card into the panel, syncs the grid selection, asks the
 * preview to play the card, and shows buy or recycle controls depending on ownership. The buttons
 * only forward to the craft, upgrade and recycle actions. NextCard and PreviousCard step through
 * Cards, wrapping around at either end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Utilities;
using Jalrivia.Shared.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class DeckBuilderCardDetailsView : global::Jalrivia.Shared.Base.BaseMonoBehaviour
    {
        /// <summary>
        /// CloseDetails calls this without a null check, so it must be assigned first.
        /// </summary>
        public Action DetailsClosed { get; set; }

        public CardView CardView;
        /// <summary>
        /// Set when the preview callback runs and cleared when the preview is destroyed, so it is
        /// null until the preview exists.
        /// </summary>
        public FighterPreviewInstance FighterPreviewInstance { get; set; }
        public Vector3 CameraOffset;

        public List<CardView> Cards { get; set; }

        public ThirdDimensionUIAnchorPoint ThreeDAnchorPoint;

        public Button BuyButton;
        public Button RecycleButton;

        public Text BuyTitle;
        public Text BuyCost;
        public Text TotalCraftingCurrency;

        public Action OnCraftCard;
        public Action OnRecycleCard;
        public Action OnUpgradeCard;

        public float CameraDistFromFighterPreview = 2.8f;
        public float CameraAngleOffForward = 70.0f;

        private FighterInfo fighterInfo;
        /// <summary>
        /// Set by CardSelected; it decides whether the buy button upgrades or crafts.
        /// </summary>
        private bool currentCardIsOwned;

        private WalletInfo wallet;
            
        private void Awake()
        {
            BuyButton.onClick.AddListener(OnBuyButtonClicked);
            RecycleButton.onClick.AddListener(OnRecycleButtonClicked);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            BuyButton.onClick.RemoveListener(OnBuyButtonClicked);
            wallet.Currencies.Disconnect(WalletUpdated);
            RecycleButton.onClick.RemoveListener(OnRecycleButtonClicked);
        }

        public void Initialize()
        {
            wallet = UserAccountService.Instance.Wallet;
            wallet.Currencies.Connect(WalletUpdated, true);
        }

        public void CloseDetails()
        {
            DetailsClosed();
        }

        public void CreatePreview(FighterInfo activeFighter)
        {
            fighterInfo = activeFighter;
            // The callback activates the preview once its in-game model is set, and it drops the
            // reference when the preview is destroyed.
            FighterPreviewService.Instance.CreatePreview(activeFighter, ThreeDAnchorPoint, CameraDistFromFighterPreview, CameraAngleOffForward, CameraOffset, (FighterPreviewInstance preview) =>
            {
                preview.InGameModelSet = (previewInstance) =>
                {
                    FighterPreviewService.Instance.ActivatePreview(previewInstance);
                };

                preview.PreviewDestroyed = (previewInstance) =>
                {
                    FighterPreviewInstance = null;
                };

                FighterPreviewInstance = preview;
            }, 
            FighterPreview.eCameraMode.Static);
        }

        public void CardSelected(CardView selectedCard)
        {
            if (selectedCard.CardInfo != null)
            {
                // The selection is pushed to the grid that holds the card; a
                // DeckBuilderCardCollection also scrolls to that card's page.
                selectedCard.GetComponentInParent<global::Jalrivia.Shared.Views.Components.FillableGrid<CardView>>().SetSelectedItemFromObject(selectedCard.GridObject);

                CardView.GridObject = selectedCard.CardInfo;
                CardView.Initialize();

                if (FighterPreviewInstance != null)
                {
                    FighterPreviewInstance.RequestWaza(CardView.CardInfo);
                }

                // A card counts as owned if the fighter set by CreatePreview has any card with the
                // same CardId.
                currentCardIsOwned = fighterInfo.Cards.Any(card => card.CardId == selectedCard.CardInfo.CardId);

                BuyTitle.text = currentCardIsOwned ? "LEVEL UP" : "PURCHASE";
                BuyCost.text = selectedCard.CardInfo.CardDefinition.craftCost.ToString();

                // Buy controls show only for unowned cards. Recycle shows only for owned cards not
                // marked IsInitial.
                BuyButton.gameObject.SetActiveSafe(!currentCardIsOwned);
                BuyTitle.gameObject.SetActiveSafe(!currentCardIsOwned);
                BuyCost.gameObject.SetActiveSafe(!currentCardIsOwned);
                RecycleButton.gameObject.SetActiveSafe(currentCardIsOwned && !selectedCard.CardInfo.CardDefinition.IsInitial);

                // calculate total attack bonus
                float totalAtkModifier = 1.0f;
                List<MasteryNodeInfo> mods = fighterInfo.RarityTierMasteryNodes.FindAll(node => node.Definition.EffectCategory == MasteryNodeDefinition.eEffectCategory.AllWazaAtk);
                for (int i = 0; i < mods.Count; i++)
                {
                    // Multipliers add as bonuses, not as a product: nodes of 1.1 and 1.2 give 1 +
                    // 0.1 + 0.2 = 1.3, so a damage of 10 shows 13.
                    totalAtkModifier += mods[i].Definition.EffectValue - 1;
                }

                this.CardView.Damage.text = Mathf.CeilToInt(this.CardView.CardInfo.CardDefinition.Damage * totalAtkModifier).ToString("0");
            }
        }

        public void NextCard()
        {
            // If the shown card is not in Cards, the index is -1, so NextCard goes to the first
            // card and PreviousCard to the last.
            int index = GetCurrentCardIndex();

            index++;
            if (index >= Cards.Count)
            {
                index = 0;
            }
            
            // Selection goes through the card view's ItemSelected rather than calling CardSelected
            // directly.
            Cards[index].ItemSelected();
        }

        public void PreviousCard()
        {
            int index = GetCurrentCardIndex();

            index--;
            if (index < 0)
            {
                index = Cards.Count - 1;
            }

            Cards[index].ItemSelected();
        }

        private int GetCurrentCardIndex()
        {
            // Cards are matched by CardId, not by view instance.
            CardView currentCard = Cards.FirstOrDefault(c => c.CardInfo.CardId == CardView.CardInfo.CardId);
            return Cards.IndexOf(currentCard);
        }

        private void OnBuyButtonClicked()
        {
            // An owned card routes to the upgrade action, otherwise to the craft action; an
            // unassigned action is skipped.
            if (currentCardIsOwned)
            {
                if (OnUpgradeCard != null)
                {
                    OnUpgradeCard();
                }
            }
            else
            {
                if (OnCraftCard != null)
                {
                    OnCraftCard();
                }
            }            
        }

        private void OnRecycleButtonClicked()
        {
            if (OnRecycleCard != null)
            {
                OnRecycleCard();
            }
        }

        private void WalletUpdated(Dictionary<string , uint> data)
        {
            // The dictionary passed in is ignored; the total is read back from the wallet.
            TotalCraftingCurrency.text = wallet.CraftingCurrency.ToString();
        }
    }
}
