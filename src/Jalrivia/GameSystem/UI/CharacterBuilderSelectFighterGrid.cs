/*
 * Fills a grid of fighter-selection widgets for the character builder and lets element toggles
 * narrow it. Awake gathers the ElementFilter toggles under ElementFilterGroup and wires each one
 * to rebuild the grid through Initialize when it is switched on to a different element. Initialize
 * merges owned fighters, fighters known only through fragments and the rest of the unlockable
 * catalogue into one ordered list, and hands it to RefreshList with the toggles disabled until the
 * refresh callback runs. RefreshGridItems repopulates existing widgets without rebuilding, and
 * Animate, from the panel-filter interface, shows or hides the grid by comparing a state number
 * with FilterType.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Jalrivia.Shared.Views.Components;

using Jalrivia.GameSystem.CoreLogic;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;

using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class CharacterBuilderSelectFighterGrid : FillableGrid<CharacterBuilderSelectFighterWidget>, IAnimatablePanelFilterItem
    {
        /// <summary>
        /// Parent whose child ElementFilter components become the filter toggles in Awake.
        /// </summary>
        public ToggleGroup ElementFilterGroup;

        /// <summary>
        /// Starts empty and is replaced in Awake; EnableToggleInteractable and RefreshToggles walk
        /// it, so before Awake they do nothing.
        /// </summary>
        private List<ElementFilter> Toggles = new List<ElementFilter>();
        /// <summary>
        /// Element last chosen through a toggle. It starts at None and only the toggle listener
        /// changes it, so a direct Initialize call with another element leaves it unchanged.
        /// </summary>
        private ElementDefinition.ElementType CurrentFilter = ElementDefinition.ElementType.None;

        protected override void Awake()
        {
            base.Awake();

            Toggles = ElementFilterGroup.GetComponentsInChildren<ElementFilter>().ToList();
            foreach (ElementFilter elementFilter in Toggles)
            {
                elementFilter.Initialize();

                // The foreach variable is fresh on each pass, so each listener reads its own
                // toggle's ElementType. Only the switch-on rebuilds, and choosing the element
                // already in CurrentFilter does nothing; since CurrentFilter starts at None,
                // turning the None toggle on first triggers no rebuild.
                elementFilter.Toggle.onValueChanged.AddListener((bool value) =>
                {
                    if (value)
                    {
                        if (elementFilter.ElementType != CurrentFilter)
                        {
                            CurrentFilter = elementFilter.ElementType;
                            Initialize(elementFilter.ElementType);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Rebuilds the whole list for one element, with None meaning no filter. Definitions whose
        /// Unlockable flag is false are left out of every group, even when the player owns the
        /// fighter.
        /// </summary>
        public virtual void Initialize(ElementDefinition.ElementType elementFilter = ElementDefinition.ElementType.None)
        {
            List<CharacterBuilderSelectFighterWidget.SelectFighterData> playerFighters = new List<CharacterBuilderSelectFighterWidget.SelectFighterData>();
            List<CharacterBuilderSelectFighterWidget.SelectFighterData> unlockableFighters = new List<CharacterBuilderSelectFighterWidget.SelectFighterData>();
            List<CharacterBuilderSelectFighterWidget.SelectFighterData> lockedFighters = new List<CharacterBuilderSelectFighterWidget.SelectFighterData>();
            CharacterBuilderSelectFighterWidget.SelectFighterData selectedObject = null;

            PlayerInfo playerInfo = FightingService.Instance.PlayerInfo;

            // The user cannot pick another filter while this list is being refreshed.
            EnableToggleInteractable(false);

            /////// COMBINE FIGHTERS AND FIGHTER FRAGMENTS ///////////////////////////////////
            //// Get Player Fighters  ////
            for (int i = 0; i < playerInfo.Fighters.Count; i++)
            {
                FighterInfo currentFighter = playerInfo.Fighters[i];

                //// just continue if not filter type  ////
                if (elementFilter != ElementDefinition.ElementType.None && currentFighter.FighterDefinition.Element != elementFilter)
                    continue;

                //// if the player has a fighter and that fighter is not unlockable, skip  ////
                if (currentFighter.FighterDefinition.Unlockable == false)
                    continue;

                //// Fighter is not locked and should be added to normal list  ////
                CharacterBuilderSelectFighterWidget.SelectFighterData newEntry;
                newEntry = new CharacterBuilderSelectFighterWidget.SelectFighterData();
                newEntry.FighterInfo = currentFighter;
                CharacterBuilderSelectFighterWidget.SelectFighterData selectFighterEntry = newEntry;

                playerFighters.Add(selectFighterEntry);
            }


            //// Get Player Fragments  ////
            for (int i = 0; i < playerInfo.FighterFragments.Count; i++)
            {
                FighterFragmentInfo currentFragment = playerInfo.FighterFragments[i];

                FighterInfo currentFighter = currentFragment.FighterInfo;

                //// just continue if not filter type  ////
                if (elementFilter != ElementDefinition.ElementType.None && currentFighter.FighterDefinition.Element != elementFilter)
                    continue;

                //// if the player has a fighter and that fighter is not unlockable, skip  ////
                if (currentFighter.FighterDefinition.Unlockable == false)
                    continue;

                //// Check if fighter has already been added  ////
                CharacterBuilderSelectFighterWidget.SelectFighterData fighterAlreadyAdded;
                // Only owned entries are searched. A fragment for an owned fighter is attached to
                // that entry instead of making a second one; otherwise the fighter goes to the
                // locked list together with its fragments.
                fighterAlreadyAdded = playerFighters.Find((CharacterBuilderSelectFighterWidget.SelectFighterData f) =>
                {
                    return f.FighterInfo.FighterId == currentFighter.FighterId;
                });

                //// Fighter is already owned, just update fragment portion  ////
                if (fighterAlreadyAdded != null)
                {
                    fighterAlreadyAdded.FragmentInfo = currentFragment;
                }
                else
                {
                    //// Fighter is locked and should be added to locked list  ////
                    CharacterBuilderSelectFighterWidget.SelectFighterData newEntry;
                    newEntry = new CharacterBuilderSelectFighterWidget.SelectFighterData();
                    newEntry.FighterInfo = currentFragment.FighterInfo;
                    newEntry.FragmentInfo = currentFragment;
                    CharacterBuilderSelectFighterWidget.SelectFighterData selectFighterEntry = newEntry;

                    lockedFighters.Add(selectFighterEntry);
                }
            }

            /////// Make hash set out of owned fighter ids and the ones listed for their fragments  ///////
            HashSet<int> setToRemove = new HashSet<int>(playerFighters.Concat(lockedFighters).Select((CharacterBuilderSelectFighterWidget.SelectFighterData f) =>
            {
                return f.FighterInfo.FighterId;
            }));

            // Keys are copied, so RemoveAll does not modify FighterMap. The ids of playerFighters
            // and lockedFighters are removed, so no fighter is listed twice.
            List<int> masterAllFighterIdList = GameDataStore.Instance.FighterMap.Keys.ToList();
            masterAllFighterIdList.RemoveAll((int id) =>
            {
                return setToRemove.Contains(id);
            });

            //// Get Unlockable Fighters  ////
            for (int i = 0; i < masterAllFighterIdList.Count; i++)
            {
                FighterDefinition currentFighterDefinition = null;
                // Ids come from the map's own keys, so the lookup finds them; a failed lookup
                // would just skip the id.
                if (GameDataStore.Instance.FighterMap.TryGetValue(masterAllFighterIdList[i], out currentFighterDefinition))
                {
                    //// just continue if not filter type  ////
                    if (elementFilter != ElementDefinition.ElementType.None && currentFighterDefinition.Element != elementFilter)
                        continue;

                    //// if the definition is not unlockable, skip  ////
                    if (currentFighterDefinition.Unlockable == false)
                        continue;

                    // Owned and fragment entries reuse the player's FighterInfo, while catalogue
                    // entries get a new one built from the definition with AgentTypes.Display.
                    FighterInfo fighter = new FighterInfo(currentFighterDefinition, FighterInfo.AgentTypes.Display);

                    CharacterBuilderSelectFighterWidget.SelectFighterData newEntry;
                    newEntry = new CharacterBuilderSelectFighterWidget.SelectFighterData();
                    newEntry.FighterInfo = fighter;
                    CharacterBuilderSelectFighterWidget.SelectFighterData selectFighterEntry = newEntry;

                    unlockableFighters.Add(selectFighterEntry);
                }
            }


            /////// COMBINE FIGHTERS AND FIGHTER FRAGMENTS ///////////////////////////////////
            //// first sort user fighters  ////
            playerFighters = playerFighters.OrderByDescending(fighter => fighter.FighterInfo.FighterRarity).ToList();
            //// second sort the fragments  ////
            lockedFighters = lockedFighters.OrderByDescending(fighter => (float)((float)fighter.FragmentInfo.Count / (float)fighter.FragmentInfo.FragmentDefinition.Count))
                                            .ThenByDescending(fighter => fighter.FighterInfo.FighterRarity).ToList();
            // 3rd sort unlockable fighters  ////
            unlockableFighters = unlockableFighters.OrderByDescending(fighter => fighter.FighterInfo.FighterRarity).ToList();


            // Each group was sorted first: owned and catalogue entries by FighterRarity, highest
            // first; locked entries by fragment progress, Count over the definition's required
            // Count, then rarity. For example 3 of 4 fragments (0.75) lists above 6 of 10 (0.6)
            // whatever their rarity. Appending keeps the group order owned, locked, unlockable.
            playerFighters.AddRange(lockedFighters);
            playerFighters.AddRange(unlockableFighters);

            //// Refresh the list  ////
            RefreshList(playerFighters, delegate ()
            {
                if (selectedObject != null)
                {
                    SetSelectedItemFromObject(selectedObject);
                }

                // Toggles come back here, inside the callback handed to RefreshList, not right
                // after the call.
                EnableToggleInteractable(true);

            });
        }
        /// <summary>
        /// Switches the None toggle on and all others off. Turning None on fires its listener,
        /// which rebuilds the grid unfiltered only if CurrentFilter held another element; turning
        /// toggles off never rebuilds.
        /// </summary>
        public void RefreshToggles()
        {
            foreach (ElementFilter toggle in Toggles)
            {
                if (toggle.ElementType == ElementDefinition.ElementType.None)
                {
                    toggle.Toggle.isOn = true;
                }
                else
                {
                    toggle.Toggle.isOn = false;
                }
            }
        }

        /// <summary>
        /// Calls PopulateWidget on the widgets already in GridItems; which entries exist and their
        /// order stay as the last Initialize left them.
        /// </summary>
        public void RefreshGridItems()
        {
            for (int i = 0; i < GridItems.Count; i++)
            {
                GridItems[i].PopulateWidget();
            }
        }

        private void EnableToggleInteractable(bool enable)
        {
            for (int i = 0; i < Toggles.Count; i++)
            {
                Toggles[i].Toggle.interactable = enable;
            }
        }

        /// <summary>
        /// Names each widget GameObject CharacterGrid_ followed by the definition name and rarity,
        /// reading the widget's FighterInfo.
        /// </summary>
        protected override void NameItem(CharacterBuilderSelectFighterWidget item)
        {
            item.name = string.Format("CharacterGrid_{0}_{1}", item.FighterInfo.FighterDefinition.Name, item.FighterInfo.FighterRarity);
        }

        #region IAnimatablePanelFilterItem implementation

        public int FilterType { get; set; }

        public AnimatablePanel AnimatablePanel { get; set; }

        public void InitializeItem()
        { }

        /// <summary>
        /// Activation only refreshes existing widgets; it neither rebuilds nor applies a filter.
        /// </summary>
        public void Activated()
        {
            RefreshGridItems();
        }

        public void Deactivated()
        { }

        /// <summary>
        /// Matches when state equals FilterType. The panel flag is the inverse of the match, so a
        /// matching item passes false and others pass true, the same value MasteryTreeView passes
        /// to a panel it hides.
        /// </summary>
        public void Animate(int state)
        {
            bool state_type = state == FilterType;

            if (state_type)
                Activated();
            else Deactivated();

            AnimatablePanel.Animate(!state_type, null);
        }
        #endregion
    }
}
