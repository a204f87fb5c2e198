/*
 * Shows a deck's name and, for each card slot, the card's category image over its showcase
 * background.
 */
using ZalviDor.Common;
using Jalrivia.GameSystem.ManagerService;
using Jalrivia.Shared.Base;
using System.Collections.Generic;
using UnityEngine.UI;
using Jalrivia.Shared.EventSystem;

namespace Jalrivia.GameSystem.UI
{
    public class DeckSelectorShowcaseView : BaseMonoBehaviour
    {
        public Text DeckName;
        public List<Image> CardBgImages = new List<Image>();
        public List<Image> CardImages = new List<Image>();

        public void UpdateDeck(string deckName, List<CardInfo> cardList)
        {
            if (this.DeckName != null)
            {
                this.DeckName.text = deckName;
            }

            // The loop runs over CardImages, so cardList and CardBgImages need at least as many
            // entries; any extra cards are not shown.
            for (int i = 0; i < this.CardImages.Count; ++i)
            {
                this.CardImages[i].sprite = cardList[i].GetCategoryImage();
                this.CardBgImages[i].sprite = cardList[i].GetShowcaseBackgroundImage();
            }
        }
    }
}
