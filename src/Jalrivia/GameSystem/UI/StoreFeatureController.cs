/*
 * Runs the featured section of the store as a horizontally paged list of featured items. On the
 * first Initialize it subscribes to LiveEventsService's featured items and fills the grid and
 * scroll pages from the current list. Each later change to that list rebuilds both. Page changes
 * from the scroll rect, and Reset, are routed to InitFighterPortrait with the page index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.MVC.Controllers;
using ZalviDor.Common;
using UnityEngine;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
    public class StoreFeatureController : BaseController
    {
        public enum StoreFeatureType
        {
            PremiumCurrency,
            FeaturedItem,
            Bundle,
            BundlePack,
            Consumable,
            /// <summary>
            /// Placed after the five feature kinds, so its value equals their count.
            /// </summary>
            NumTypes
        }

        public StoreFeatureItem FeatureItem;
        public ScrollRectCenterOnChild ScrollRect;

        public StoreFeatureView View
        {
            get;
            private set;
        }

        public FighterPreviewInstance FighterPreviewInstance { get; set; }

        bool initialized = false;

        private void Awake()
        {
            View = GetComponent<StoreFeatureView>();
            // Sends every page change from the scroll rect to InitFighterPortrait with the new
            // page index.
            ScrollRect.PageChanged = InitFighterPortrait;
        }
        protected override void OnEnable()
        {
            base.OnEnable();
        }
        protected override void OnDisable()
        {
            base.OnDisable();
        }

        public override void Initialize()
        {
            base.Initialize();

            // The guard keeps repeated Initialize calls, such as one per store activation, from
            // connecting the change handler more than once.
            if (!initialized)
            {
                LiveEventsService.Instance.FeaturedStoreItems.Connect(FeaturedStoreChanged);
                // Called once by hand so the grid is filled with the items already present,
                // without waiting for a change.
                FeaturedStoreChanged(LiveEventsService.Instance.FeaturedStoreItems.ToList());

                initialized = true;
            }
        }

        /// <summary>
        /// Jumps straight to page 0 without animating and then refreshes the page indicator.
        /// </summary>
        public void Reset()
        {
            ScrollRect.ForceToPage(0);
            ScrollRect.UpdatePagination();
            InitFighterPortrait(0);
        }

        private void InitFighterPortrait(int pageNum)
        {
            var items = LiveEventsService.Instance.FeaturedStoreItems.ToList();
            if (items.Count > 0)
            {
                if (items[pageNum].FeatureFighter != null)
                {
                }
            }
        }
        
        private void FeaturedStoreChanged(List<StoreFeatureItemInfo> featureItemList)
        {
            // The page count is set before the grid is refreshed, so it matches the number of
            // featured items.
            ScrollRect.Initialize(featureItemList.Count);
            View.FeatureItemGrid.RefreshList(featureItemList, () => { InitFighterPortrait(0); });
        }

        public void OnLeftButtonPressed()
        {
            ScrollRect.AnimateToPreviousPage();
        }

        public void OnRightButtonPressed()
        {
            ScrollRect.AnimateToNextPage();
        }
    }
}
