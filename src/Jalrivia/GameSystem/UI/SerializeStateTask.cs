/*
 * Passes the serialized task blackboard to TutorialService and ends at once.
 */
using Jalrivia.GameSystem.Services;
using NodeCanvas.Framework;

namespace Jalrivia.GameSystem.UI
{
    public class SerializeStateTask : TutorialBaseTask
    {
        protected override void OnExecute()
        {
            Blackboard blackboard = base.blackboard as Blackboard;
            TutorialService.Instance.SerializeTutorialState(blackboard.Serialize());
            EndAction();
        }
    }
}
