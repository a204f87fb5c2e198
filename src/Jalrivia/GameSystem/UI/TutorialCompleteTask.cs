/*
 * Tutorial action that finishes as soon as it executes.
 */
namespace Jalrivia.GameSystem.UI
{
    public class TutorialCompleteTask : TutorialBaseTask
    {
        protected override void OnExecute()
        {
            EndAction();
        }
    }
}
