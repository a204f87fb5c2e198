/*
 * Extends the UI dropdown to pick a fighter's active deck. Assigning FighterInfo rebuilds the
 * option list from the fighter's decks and preselects the active deck. Choosing an option asks the
 * fighter to make that deck active. On success it broadcasts a message and invokes
 * DeckSelectedCallback; on error it shows a try-again dialog. Two more callbacks report clicks on
 * the dropdown and the teardown of its popup list.
 */
using Jalrivia.GameSystem.Services;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalrivia.Shared.EventSystem;
using Jalrivia.GameSystem.ManagerService;


/// <summary>
/// Controls the active deck on the current fighter.
/// </summary>
namespace Jalrivia.GameSystem.UI
{
    public class DeckSelectorDropdown : Dropdown
    {
        public System.Action<DeckInfo> DeckSelectedCallback { get; set; }
        public System.Action DropDownPointerClick { get; set; }
        public System.Action DropDownCancel { get; set; }
      
        private FighterInfo fighterInfo;
        public FighterInfo FighterInfo
        {
            get
            {
                return this.fighterInfo;
            }
            set
            {
                // The field is stored before PopulateDeckList runs, because that method reads the
                // fighter through this property.
                this.fighterInfo = value;
                PopulateDeckList();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Subscribed in Awake and removed in OnDestroy, so selection handling lasts exactly as
            // long as the component.
            this.onValueChanged.AddListener(OnDeckSelected);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            this.onValueChanged.RemoveListener(OnDeckSelected);
        }

        protected override void DestroyDropdownList(GameObject dropdownList)
        {
            base.DestroyDropdownList(dropdownList);
            // Runs each time the base class tears down the open list, after the base cleanup has
            // finished.
            if (DropDownCancel != null)
            {
                DropDownCancel();
            }
        }


        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            if(DropDownPointerClick != null)
            {
                DropDownPointerClick();
            }
        }

        public void PopulateDeckList()
        {
            this.ClearOptions();
            var options = new List<OptionData>();
            int i;

            if (this.FighterInfo.Decks != null)
            {
                // Options are added in deck order, so an option's index equals the deck's index,
                // and OnDeckSelected depends on that.
                for (i = 0; i < this.FighterInfo.Decks.Count; i++)
                {
                    options.Add(new OptionData(this.FighterInfo.Decks[i].DeckName));
                }
            }

            this.AddOptions(options);
            var activeDeckindex = this.fighterInfo.GetDeckIndexOfActiveDeck();
            // A negative index from GetDeckIndexOfActiveDeck leaves the selection as it is.
            // Assigning a different value raises onValueChanged, which routes back through
            // OnDeckSelected.
            if (activeDeckindex >= 0)
            {
                this.value = activeDeckindex;
            }
            // Updates the caption even when the index did not change, because the option texts
            // under it were replaced.
            this.RefreshShownValue();
        }

        /// <summary>
        /// Sets the deck on the actual manager when we select an index. 
        /// </summary>
        private void OnDeckSelected(int index)
        {
            // Indices outside the deck list are ignored.
            if (index >= 0 && index < this.FighterInfo.Decks.Count)
            {
                this.FighterInfo.SetActiveDeck(this.FighterInfo.Decks[index], () => {
                    //deck selected
                    Messenger.Broadcast("NewDeckSelectedMsg");
                    if (DeckSelectedCallback != null)
                    {
                        DeckSelectedCallback(this.FighterInfo.Decks[index]);
                    }
                },
                (string error) => {
                    DialogModel.ShowTryAgainLaterDialog(error);
                });
            }
        }
    }
}
