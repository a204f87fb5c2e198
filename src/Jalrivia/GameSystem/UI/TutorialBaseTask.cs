/*
 * Base class for tutorial NodeCanvas actions. When SendClydeEventOnStop is set and the owner is an
 * FSM, stopping reports the current state name through ClydeEventBuilder.
 */
using Jalrivia.GameSystem.Analytics;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;

namespace Jalrivia.GameSystem.UI
{
    public class TutorialBaseTask : ActionTask
    {
        public bool SendClydeEventOnStop;

        protected override void OnStop()
        {
            base.OnStop();

            if (SendClydeEventOnStop)
            {
                var fsm = ownerSystem as FSM;
                if (fsm != null)
                {
                    ClydeEventBuilder.TutorialEventSendEventCLYDE(fsm.currentStateName);
                }
            }
        }
    }
}
