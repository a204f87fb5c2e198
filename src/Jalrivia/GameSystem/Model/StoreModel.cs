/*
 * Holds the store's state for the view: a list of store item components, which callers fill with
 * AddStoreItem and empty with ClearStoreItems, plus the player's info.
 */
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services.AnalyticsService;
using Jalrivia.Shared.Base;
using System.Collections.Generic;
using UnityEngine;

namespace Jalrivia.GameSystem.Model
{
    public class StoreModel : BaseModel
    {
        private List<UI.StoreItem> storeItems = new List<UI.StoreItem>();

        /// <summary>
        /// Returns the backing list itself, so changes made through it also change the model.
        /// </summary>
        public List<UI.StoreItem> StoreItems
        {
            get { return this.storeItems; }
        }
        public PlayerInfo PlayerInfo { get; set; }

        public void AddStoreItem(UI.StoreItem item)
        {
            this.storeItems.Add(item);
        }

        public void ClearStoreItems()
        {
            this.storeItems.Clear();
        }
    }
} // end namespace
