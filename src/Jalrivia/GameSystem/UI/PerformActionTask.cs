/*
 * Tutorial step that waits until the first player has performed each entry of RequiredActions
 * NumExecutionsRequired times. OnExecute finds the battle context, may open a help dialog, limits
 * the player's input to the keys of the required and allowed actions, and forces the opponent's AI
 * behaviour. Each OnUpdate runs CheckRequiredActions, which tests every required action against
 * the most recent action notification through the overridable CheckActionComplete. When all
 * required actions reach the target, the task ends, after the dialog's completion if there is a
 * dialog. OnStop destroys the dialog and lifts the input mask.
 */
using System;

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
    public class PerformActionTask : TutorialBaseTask
    {
        public string HelpDialogName = string.Empty;
        public int NumExecutionsRequired = 1;
        public ZalviDor.Common.FighterActionEnum.eAction[] RequiredActions;
        public ZalviDor.Common.FighterActionEnum.eAction[] AllowedActions;
        public int AIActionId = 4;
        public int AIManagementId = 4;
        public bool SupressNonRequired;

        protected ZalviDor.Common.BattleContext context;
        /// <summary>
        /// Union of the keys of RequiredActions and AllowedActions; it becomes the player's active
        /// input mask.
        /// </summary>
        protected ZalviDor.BattleCore.CharacterInput.KeyValueEnum requiredMask;
        /// <summary>
        /// Counts down from the number of required actions; each action that reaches
        /// NumExecutionsRequired takes one off, and zero or less ends the task.
        /// </summary>
        protected int actionsCompleted;
        /// <summary>
        /// Executions per action, indexed like RequiredActions.
        /// </summary>
        protected int[] completedActionCounts;

        protected InGameActionDialog helpDialog;

        protected override void OnExecute()
        {
            base.OnExecute();

            FindContext();
            if (context == null || context.Fighters == null || context.Fighters[0] == null)
            {
                // FindContext has already called EndAction in this case.
                return;
            }

            completedActionCounts = new int[RequiredActions.Length];

            if (!string.IsNullOrEmpty(HelpDialogName))
            {
                // The dialog arrives through a callback, so early updates may run while helpDialog
                // is still null.
                ViewManager.Instance.ShowDialog(HelpDialogName, (dialog) =>
                {
                    helpDialog = dialog.GetComponent<InGameActionDialog>();
                    helpDialog.RequiredCompletionCount = NumExecutionsRequired;
                    helpDialog.UpdateCompletionCount(0);
                    dialog.gameObject.SetActiveSafe(true);
                });
            }

            requiredMask = ZalviDor.BattleCore.CharacterInput.KeyValueEnum.NONE;
            for (int i = 0; i < RequiredActions.Length; ++i)
            {
                requiredMask |= ZalviDor.Common.FighterActionEnum.KeyFromAction(RequiredActions[i]);
            }

            if(AllowedActions != null)
            {
                for (int i = 0; i < AllowedActions.Length; ++i)
                {
                    requiredMask |= ZalviDor.Common.FighterActionEnum.KeyFromAction(AllowedActions[i]);
                }
            }

            //Lock down the player inputs
            context.Fighters[(int)PlayerType.Player1].UseInputMask = true;
            // Only required and allowed keys pass; with both lists empty, the mask stays NONE.
            context.Fighters[(int)PlayerType.Player1].ActiveInputMask = requiredMask;

            //Init count down
            actionsCompleted = RequiredActions.Length;

            var opponentContext = context.Fighters[(int)PlayerType.Player2];
            opponentContext.ForceAIBehaviour(AIManagementId, AIActionId);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if(context == null || context.Fighters == null || context.Fighters[0] == null)
            {
                D.Error("Context became null");
                EndAction();
                return;
            }

            CheckRequiredActions();

            if (actionsCompleted <= 0)
            {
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

        protected override void OnStop()
        {
            base.OnStop();

            if (helpDialog != null)
            {
                GameObject.Destroy(helpDialog.gameObject);
                helpDialog = null;
            }

            //Revert player inputs back to normal
            if (context != null && context.Fighters != null && context.Fighters[0] != null)
            {
                // Guarded because OnStop may run after FindContext failed and left context null or
                // incomplete.
                context.Fighters[(int)PlayerType.Player1].UseInputMask = false;
                context.Fighters[(int)PlayerType.Player1].ActiveInputMask = ZalviDor.BattleCore.CharacterInput.KeyValueEnum.NONE;
            }
        }

        protected void FindContext()
        {
            context = ZalviDor.Common.BindingService.Instance.Context;
            if (context == null || context.Fighters == null || context.Fighters[0] == null)
            {
                D.Error("Task couldn't find valid battle context");
                EndAction();
                return;
            }
        }

        protected virtual void CheckRequiredActions()
        {
            ZalviDor.Common.FighterContext playerContext = context.Fighters[(int)PlayerType.Player1];

            ZalviDor.Common.FighterActionNotification actionNotification = playerContext.MostRecentAction;
            // Nothing is counted until the player has performed at least one action.
            if (actionNotification == null)
            {
                return;
            }

            if (actionsCompleted > 0)
            {
                ZalviDor.BattleCore.CharacterInput.KeyValueEnum activeInput = context.Fighters[(int)PlayerType.Player1].ActiveInput;

                for (int i = 0; i < RequiredActions.Length; ++i)
                {
                    bool actionDone = CheckActionComplete(RequiredActions[i], activeInput, actionNotification);
                    if (actionDone)
                    {
                        // Counting continues past the target, but the equality test below removes
                        // an action from the countdown only once, when its count equals
                        // NumExecutionsRequired exactly.
                        completedActionCounts[i] += 1;

                        if (helpDialog != null)
                        {
                            // The dialog shows the count of the action that just completed, so
                            // with several required actions the shown number follows the latest
                            // one.
                            helpDialog.UpdateCompletionCount(completedActionCounts[i]);
                        }
                    }

                    // For example, with two required actions and NumExecutionsRequired at 2,
                    // actionsCompleted starts at 2 and reaches 0 once each action has been seen
                    // twice.
                    if(actionDone && completedActionCounts[i] == NumExecutionsRequired)
                    {
                        actionsCompleted -= 1;
                    }
                }
            }
        }

        /// <summary>
        /// Called once per required action on each update; subclasses replace it to judge
        /// completion from other state, as the flag-based and block-based variants do.
        /// </summary>
        protected virtual bool CheckActionComplete(ZalviDor.Common.FighterActionEnum.eAction requiredAction, ZalviDor.BattleCore.CharacterInput.KeyValueEnum activeInput, ZalviDor.Common.FighterActionNotification actionNotification)
        {
            bool actionDone = true;

            //Handle as card action
            if (ZalviDor.Common.FighterActionEnum.IsCard(requiredAction))
            {
                // A card action counts while its key bit is set in this frame's active input; the
                // notification is not consulted.
                actionDone = (activeInput & ZalviDor.Common.FighterActionEnum.KeyFromAction(requiredAction)) != 0;
            }
            else
            {
                //Normal action, check for motion event name and that it is starting this frame.
                actionDone = actionNotification.ActionName.Contains(ZalviDor.Common.FighterActionEnum.MotionNameFromAction(requiredAction)) && (actionNotification.NumFramesActive == 0.0f);
            }

            return actionDone;
        }
    }
}
