/*
 * Drives a debug panel for a fighter clone's recorded input chains. UpdateUI polls the binding
 * service's battle context and swaps the in-game and out-of-game panels when the context changes.
 * During an active fight it picks up the clone of the second fighter and, while a chain plays
 * back, shows that chain and its progress. In the out-of-game panel, choosing a chain fills the
 * selected-chain view, its event grid and the card list, and choosing an event shows that event's
 * details.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviDor.Common;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Extensions;

namespace ZalviDor.GameSystem.FighterCloning
{
    public class FighterCloneUI : Jalrivia.Shared.Base.BaseMonoBehaviour
    {
        public InputChainUIGrid ChainGrid;
        public InputChainUIGridItem SelectedChain;
        public InputChainUIGridItem InGameSelectedChain;
        public InputEventUIItem SelectedInputEvent;

        public Text CloneId;
        public Text ChainCount;
        public DeckBuilderCardCollection CardList;

        public GameObject OutGameUI;
        public GameObject InGameUI;

        private FighterClone clone;
        private BattleContext activeContext;

        public FighterClone Clone
        {
            get
            {
                return clone;
            }
            // Any assignment refreshes the chain grid, even when the same clone is assigned again.
            set
            {
                clone = value;
                OnCloneSet();
            }
        }

        public BattleContext ActiveContext
        {
            get
            {
                return activeContext;
            }
            set
            {
                // oldContext holds whether the new value differs, so OnContextSet runs only on a
                // real change and repeated calls with the same context do not swap panels again.
                var oldContext = activeContext != value;
                activeContext = value;
                if (oldContext)
                {
                    OnContextSet();
                }
            }
        }

        private void Awake()
        {
            // This wires the grid's selection callback, so ChainGrid must already be set when this
            // object wakes.
            ChainGrid.ChainSelected = InputChainSelected;
        }

        public void UpdateUI()
        {
            if (!BindingService.HasInstance)
            {
                return;
            }

            // The context is assigned on every call, which is cheap because the setter reacts only
            // to a change.
            ActiveContext = BindingService.Instance.Context;
            if (activeContext == null || !activeContext.FightActive)
            {
                return;
            }

            if (activeContext.Fighters.Count <= 1)
            {
                return;
            }

            // Index 1 is the second fighter; earlier returns guarantee at least two fighters exist
            // here.
            FighterClone newClone = activeContext.Fighters[1].Fighter.Clone.Value;
            if (clone != newClone)
            {
                Clone = newClone;
                if (clone == null)
                {
                    return;
                }

                // A new non-null clone forces the in-game panel, overriding whatever OnContextSet
                // chose.
                SwapInAndOutGame(false);
            }

            if (clone == null || !clone.IsChainPlayingBack)
            {
                return;
            }

            InputChain activeChain = clone.ActiveChain;
            // The in-game chain item is rebuilt only when playback moves to a different chain. The
            // index shown is the chain's position in the clone's list, or -1 if it is not there.
            if (InGameSelectedChain.GridObject != activeChain)
            {
                InGameSelectedChain.ChainIndexText.text = clone.Chains.IndexOf(activeChain).ToString();
                InGameSelectedChain.GridObject = activeChain;
                InGameSelectedChain.Initialize();
            }

            if (InGameSelectedChain.GridObject == null)
            {
                return;
            }

            // The progress fill is refreshed on every call while the chain plays back.
            InGameSelectedChain.UpdateChainUI(clone.GetActiveChainPctComplete());
        }

        public void HideUI()
        {
            InGameUI.gameObject.SetActiveSafe(false);
            OutGameUI.gameObject.SetActiveSafe(false);
        }

        private void SwapInAndOutGame(bool isOutgame)
        {
            InGameUI.SetActiveSafe(!isOutgame);
            OutGameUI.SetActiveSafe(isOutgame);
        }

        private void OnCloneSet()
        {
            if (clone == null)
            {
                ChainGrid.ClearGrid();
                return;
            }

            CloneId.text = clone.FighterId.ToString();
            ChainCount.text = clone.Chains.Count.ToString();
            ChainGrid.RefreshList(clone.Chains, () => { });
        }

        private void OnContextSet()
        {
            // No context counts as out of game. With a context, only a FighterPreview fight shows
            // the out-of-game panel.
            if (activeContext == null)
            {
                SwapInAndOutGame(true);
            }
            else
            {
                SwapInAndOutGame(activeContext.BattleType == BattleContext.FightType.FighterPreview);
            }
        }

        private void InputChainSelected(InputChainUIGridItem selectedItem)
        {
            SelectedChain.GridObject = selectedItem.GridObject;
            SelectedChain.Initialize();

            // Each selection wires the selected item's event grid to InputEventSelected. The card
            // list is cleared when the chain played no cards.
            SelectedChain.EventGrid.EventSelected = InputEventSelected;
            if (SelectedChain.Chain.CardsPlayed.Count > 0)
            {
                CardList.RefreshList(SelectedChain.Chain.CardsPlayed, () => { });
            }
            else
            {
                CardList.ClearGrid();
            }
            // Passing null blanks the event detail labels, so no event from a previously chosen
            // chain stays on screen.
            SelectedInputEvent.InitializeDetails(null);
        }

        private void InputEventSelected(InputEventUIItem selectedEvent)
        {
            SelectedInputEvent.GridObject = selectedEvent.GridObject;
            // The details are read back from SelectedInputEvent after its grid object is replaced,
            // so they show the event that was just clicked.
            SelectedInputEvent.InitializeDetails(SelectedInputEvent.InputEvent);
        }
    }
}
