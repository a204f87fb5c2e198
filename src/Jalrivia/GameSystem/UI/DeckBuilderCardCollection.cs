/*
 * Shows a card collection as a horizontally paged grid, filtered by the card category chosen
 * through toggle filters. RefreshList filters the supplied cards, works out how many cells fit on
 * one page from the viewport width and the grid cell size, and asks the base grid for enough cells
 * to fill whole pages. It then makes every cell without a CardInfo inert. A toggle change rebuilds
 * the list through the function passed to Initialize, so Initialize has to run before any toggle
 * can change. The page fields are shared by the next and previous buttons, by selection, and by
 * the end-of-frame coroutine that returns to page 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class DeckBuilderCardCollection : global::Jalrivia.Shared.Views.Components.FillableGrid<CardView>
    {
        public ToggleGroup CategoryFilterGroup;
        public ScrollRect ScrollRect;

        public Button NextButton;
        public Button PrevButton;

        public Text PageDisplay;

        public float WazaDamageModifier { get; set; }

        /// <summary>
        /// None means no filter, so every card passes the category test in RefreshList.
        /// </summary>
        private Definitions.CardDefinition.CardCategory activeFilter = Definitions.CardDefinition.CardCategory.None;

        /// <summary>
        /// Pages are numbered from 1, and currentPage always stays between 1 and pageCount through
        /// AnimateToPage.
        /// </summary>
        private int pageCount = 1;
        private int currentPage = 1;
        private int itemsPerPage = 1;
        /// <summary>
        /// The horizontal normalized scroll distance between two neighbouring pages, set in
        /// UpdateLogic.
        /// </summary>
        private float normalizedPageSize = 1.0f;

        private List<CardInfo> allCards;
        /// <summary>
        /// Supplies a fresh card list whenever a filter toggle changes; it is set only by
        /// Initialize.
        /// </summary>
        private Func<List<CardInfo>> GetCardDisplayList;

        public DeckBuilderCardCollection DragDropSibling;

        private float viewportWidth;

        private CardCategoryFilter[] toggles;

        protected override void Awake()
        {
            base.Awake();

            // Without a filter group this returns before the next and previous buttons are hooked
            // up as well.
            if (CategoryFilterGroup == null)
            {
                return;
            }

            toggles = CategoryFilterGroup.GetComponentsInChildren<CardCategoryFilter>();
            foreach (var toggle in toggles)
            {
                toggle.Initialize();
                // Any change on any toggle, on or off, recomputes the filter from all toggles and
                // rebuilds the list.
                toggle.Toggle.onValueChanged.AddListener(value => DetermineActiveFilter());
            }

            if (NextButton != null)
                NextButton.onClick.AddListener(OnClickNext);

            if (PrevButton != null)
                PrevButton.onClick.AddListener(OnClickPrev);
        }

        public void Initialize(Func<List<CardInfo>> getCardDisplayList)
        {
            GetCardDisplayList = getCardDisplayList;
        }

        public override void RefreshList<ObjectType>(List<ObjectType> objects, Action onRefreshComplete, CardView gridItemPrefab = null, int fillCount = -1, bool clearGrid = true)
        {
            // allCards keeps the unfiltered list, and the loop below builds the filtered subset.
            allCards = objects.Select(o => o as CardInfo).ToList();
            List<CardInfo> filteredCards = new List<CardInfo>();
            for (int i = 0; i < allCards.Count; i++)
            {
                CardInfo card = allCards[i];
                if (activeFilter == Definitions.CardDefinition.CardCategory.None || card.CardDefinition.Category == activeFilter)
                {
                    filteredCards.Add(card);
                }
            }

            if (ScrollRect != null)
            {
                viewportWidth = ScrollRect.viewport.rect.width;
                GridLayoutGroup grid = LayoutGroup as GridLayoutGroup;
                float gridItemWidth = grid.cellSize.x + grid.spacing.x;
                // Items per page is constraintCount times the number of whole cells that fit
                // across the viewport. For example, a 1000-wide viewport with a 180 cell and 20
                // spacing gives 5 across, and with constraintCount 2 that is 10 per page.
                itemsPerPage = grid.constraintCount * ((int)(viewportWidth / gridItemWidth));

                // With 23 cards and 10 per page, this gives 3 pages and a fill count of 30, so the
                // last page is padded with 7 cells that have no card.
                pageCount = Mathf.CeilToInt((float)filteredCards.Count / itemsPerPage);
                fillCount = itemsPerPage * pageCount;

                // The scroll step is computed at end of frame, after the new layout has been
                // applied.
                UpdateScroll();
            }

            base.RefreshList(filteredCards, onRefreshComplete, gridItemPrefab, fillCount, clearGrid);

            // Padding cells have no CardInfo, so they are made unselectable, they stop blocking
            // raycasts, and they lose any draggable component so they cannot be dragged.
            for (int i = 0; i < GridItems.Count; i++)
            {
                if (GridItems[i].CardInfo == null)
                {
                    Jalrivia.Shared.Base.DraggableObject draggable = GridItems[i].GetComponent<Jalrivia.Shared.Base.DraggableObject>();
                    GridItems[i].IsSelectable = false;
                    GridItems[i].GetComponent<CanvasGroup>().blocksRaycasts = false;
                    if (draggable != null)
                    {
                        Destroy(draggable);
                    }
                }
            }
        }

        public override CardView AddItem(CardView gridItemPrefab, object gridObject, int insertionIndex = -1)
        {
            CardView cardView = base.AddItem(gridItemPrefab, gridObject, insertionIndex);
            
            if (cardView.CardInfo != null)
            {
                // The damage shown is the base damage scaled by WazaDamageModifier and rounded up,
                // so 10 with a modifier of 1.25 shows 13.
                cardView.Damage.text = Mathf.CeilToInt(cardView.CardInfo.CardDefinition.Damage * this.WazaDamageModifier).ToString("0");
            }
            return cardView; 
        }
        public override void SetSelectedItemFromObject(object selectedObject)
        {
            base.SetSelectedItemFromObject(selectedObject);

            if (ScrollRect != null)
            {
                // This finds the index of the first cell bound to the object. Index 14 with 10 per
                // page gives ceil(15/10) = page 2. If no cell matches, the index is -1, which
                // gives page 0, and the clamp in AnimateToPage raises it to 1.
                float selectedIndex = GridItems.IndexOf(GridItems.Where(item => item.GridObject == selectedObject).FirstOrDefault());
                int animateToPage = Mathf.CeilToInt((selectedIndex + 1) / (float)itemsPerPage);
                AnimateToPage(animateToPage);
            }
        }

        protected override void OnItemSelected(global::Jalrivia.Shared.Views.Components.FillableGridItem obj)
        {
            // Padding cells without a card ignore selection.
            if ((obj as CardView).CardInfo != null)
            {
                base.OnItemSelected(obj);
            }
        }

        protected override void NameItem(CardView item)
        {
            if (item.CardInfo != null)
            {
                item.name = string.Format("{0}_{1}", item.name, item.CardInfo.CardDefinition.Name);
            }
            else
            {
                item.name = string.Format("blankCard_{0}", this.gameObject.name);
            }
        }

        #region Scrolling

        private void UpdateScroll()
        {
            StartCoroutine(UpdateLogic());
        }

        IEnumerator<WaitForEndOfFrame> UpdateLogic()
        {
            yield return new WaitForEndOfFrame();

            // The step spreads the pages over the 0 to 1 range. With 3 pages it is 0.5, so pages
            // 1, 2 and 3 sit at 0, 0.5 and 1. With one page it is 0.
            normalizedPageSize = pageCount > 1 ? 1.0f / (pageCount - 1.0f) : 0.0f;
            AnimateToPage(1);
        }

        void OnClickNext()
        {
            AnimateToPage(currentPage + 1);
        }

        void OnClickPrev()
        {
            AnimateToPage(currentPage - 1);
        }

        void AnimateToPage(int page)
        {
            // The clamp stops the next and previous buttons from moving past the first or last
            // page.
            page = Mathf.Clamp(page, 1, pageCount);

            currentPage = page;
            ScrollRect.horizontalNormalizedPosition = normalizedPageSize * (page - 1);
            PageDisplay.text = currentPage.ToString() + "/" + pageCount.ToString();
        }

        #endregion

        private void DetermineActiveFilter()
        {
            // If several toggles are on, the last one in child order wins; if none are on, no
            // filter applies.
            activeFilter = Definitions.CardDefinition.CardCategory.None;

            for (int i = 0; i < toggles.Length; i++)
            {
                if (toggles[i].Toggle.isOn)
                {
                    activeFilter = toggles[i].CardCategory;
                }
            }

            // A fill count of 0 is passed, but RefreshList recomputes it from the pages whenever a
            // ScrollRect is set.
            this.RefreshList(GetCardDisplayList.Invoke(), () => { }, null, 0, true);
        }
    }
}
