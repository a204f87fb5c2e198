/*
 * Tutorial step that highlights the card last force-dealt to the first player and waits for that
 * card to be played. It targets the object named after the card and blocks all player input while
 * the scrim is up; once the selectable timer completes, it allows only the Card1 key. Completion
 * comes from DeckInfo's CardPlayedEvent instead of a click listener, and OnStop lifts the input
 * mask and unsubscribes.
 */
using UnityEngine;
using NodeCanvas.Framework;
using HutongGames.PlayMaker;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views;
using Jalrivia.Shared.Views.Widgets;
using UnityEngine.UI;
using PlayMaker;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
    public class WazaSelectableScrimTask : SelectableScrimTask
    {
        private ZalviDor.Common.BattleContext context;
        private CardInfo watchedCard;

        protected override void OnExecute()
        {
            base.OnExecute();

            context = ZalviDor.Common.BindingService.Instance.Context;
            DeckInfo.CardPlayedEvent += DeckInfo_CardPlayedEvent;
        }

        protected override void CheckCreateScrim()
        {
            ZalviDor.Common.FighterContext player = context.Fighters[(int)PlayerType.Player1];
            // With no forced card there is nothing to highlight, so the task ends without a scrim.
            if (player.LastForcedDealtCard == null)
            {
                EndAction();
                return;
            }

            watchedCard = player.LastForcedDealtCard;

            player.UseInputMask = true;
            player.ActiveInputMask = ZalviDor.BattleCore.CharacterInput.KeyValueEnum.NONE;

            SelectableName = string.Format("WazaCard_{0}", watchedCard.CardDefinition.Name);

            base.CheckCreateScrim();
        }

        protected override void AddListenerToSelectable()
        {
            //dont add the select listeners, wait until card has been played.
        }

        protected override void SelectableTimerComplete()
        {

            context.Fighters[(int)PlayerType.Player1].ActiveInputMask = ZalviDor.Common.FighterActionEnum.KeyFromAction(ZalviDor.Common.FighterActionEnum.eAction.Card1);
        }

        protected override void OnStop()
        {
            base.OnStop();

            ZalviDor.Common.FighterContext player = context.Fighters[(int)PlayerType.Player1];
            player.UseInputMask = false;
            player.ActiveInputMask = ZalviDor.BattleCore.CharacterInput.KeyValueEnum.NONE;

            DeckInfo.CardPlayedEvent -= DeckInfo_CardPlayedEvent;
        }

        private void DeckInfo_CardPlayedEvent(DeckInfo deck, CardInfo card)
        {
            // Reacts to every CardPlayedEvent; the deck and card arguments are not read.
            Selected();
        }
    }
}
