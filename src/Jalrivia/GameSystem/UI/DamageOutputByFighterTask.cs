/*
 * Tutorial step that waits until the fighter at OutputFighterIndex has registered a set number of
 * damage events, which it counts through the battle core's DamageRegistered event. OnExecute
 * checks the battle context, may open a help dialog that shows progress, and subscribes the
 * handler. The handler counts matching events, updates the dialog and ends the task once the count
 * is reached; when a dialog exists, it plays its completion before the task ends. OnStop
 * unsubscribes and destroys the dialog, so the handler is detached whichever way the task ends.
 */
using UnityEngine;
using Jalrivia.GameSystem.Definitions;
using ZalviDor.Common;
using HutongGames.PlayMaker;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
    public class DamageOutputByFighterTask : TutorialBaseTask
    {
        public int OutputFighterIndex;
        public int RequiredNumDamageEvents = 1;
        public string HelpDialogName = string.Empty;
        /// <summary>
        /// Counts damage events from OutputFighterIndex only; events for other fighter indices are
        /// ignored.
        /// </summary>
        private int actionsCompleted;

        private InGameActionDialog helpDialog;
        

        protected override void OnExecute()
        {
            base.OnExecute();

            ZalviDor.Common.BattleContext context = FindContext();
            if (context == null)
            {
                return;
            }

            if(!string.IsNullOrEmpty(HelpDialogName))
            {
                // The dialog arrives through a callback, so helpDialog may still be null when the
                // first damage events come in; the handler checks for that.
                ViewManager.Instance.ShowDialog(HelpDialogName, (dialog) => {
                    helpDialog = dialog.GetComponent<InGameActionDialog>();
                    helpDialog.RequiredCompletionCount = RequiredNumDamageEvents;
                    helpDialog.UpdateCompletionCount(0);
                    dialog.gameObject.SetActiveSafe(true);
                });
            }

            BindingService.Instance.BattleCoreMain.DamageRegistered += BattleCoreMain_DamageRegistered;
        }

        protected override void OnStop()
        {
            base.OnStop();
            BindingService.Instance.BattleCoreMain.DamageRegistered -= BattleCoreMain_DamageRegistered;

            if (helpDialog != null)
            {
                GameObject.Destroy(helpDialog.gameObject);
                helpDialog = null;
            }
        }

        protected ZalviDor.Common.BattleContext FindContext()
        {
            var context = ZalviDor.Common.BindingService.Instance.Context;
            if (context == null || context.Fighters == null || context.Fighters[0] == null)
            {
                D.Error("Task couldn't find valid battle context");
                EndAction();
                return null;
            }

            return context;
        }

        private void BattleCoreMain_DamageRegistered(int fighterIndex, int damageAmount)
        {
            if (OutputFighterIndex == fighterIndex)
            {
                actionsCompleted += 1;

                if(helpDialog != null)
                {
                    helpDialog.UpdateCompletionCount(actionsCompleted);
                }

                // With RequiredNumDamageEvents at 1, the first matching hit completes the task.
                // Unsubscribing here stops later hits from being counted while the dialog's
                // completion is still playing.
                if (actionsCompleted >= RequiredNumDamageEvents)
                {
                    BindingService.Instance.BattleCoreMain.DamageRegistered -= BattleCoreMain_DamageRegistered;
                    if (helpDialog != null)
                    {
                        helpDialog.ActionComplete(EndAction);
                    }
                    else
                    {
                        EndAction();
                    }
                }
            }
        }
    }
}
