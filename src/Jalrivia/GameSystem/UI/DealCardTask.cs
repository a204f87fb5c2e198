/*
 * Tutorial step that deals cards to the Player1 fighter through the battle context and then ends.
 * It deals by category when CategoryList has entries, then by card id from OutGameCardsForTask;
 * empty lists are skipped, so with both empty the task only ends.
 */
using System.Collections.Generic;

using UnityEngine;
using NodeCanvas.Framework;
using HutongGames.PlayMaker;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.UI
{
    public class DealCardTask : TutorialBaseTask
    {
        public List<int> OutGameCardsForTask = new List<int>();
        public List<CardDefinition.CardCategory> CategoryList = new List<CardDefinition.CardCategory>() ;

        protected override void OnExecute()
        {
            base.OnExecute();

            var context = ZalviDor.Common.BindingService.Instance.Context;
            if (context == null || context.Fighters == null || context.Fighters[0] == null)
            {
                D.Error("Task couldn't find valid battle context");
                EndAction();
                return;
            }

            if(CategoryList.Count > 0)
            {
                // Category dealing runs before the id list, so both can apply in one run.
                context.DealCardsByCategory((int)PlayerType.Player1, CategoryList);
            }

            if (OutGameCardsForTask.Count > 0)
            {
                context.DealCards((int)PlayerType.Player1, OutGameCardsForTask);
            }
            EndAction();
        }
    }
}
