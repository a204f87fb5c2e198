/*
 * NodeCanvas condition task whose check always returns true.
 */
using NodeCanvas.Framework;
using UnityEngine.Events;


namespace Jalrivia.GameSystem.UI
{
    public class TutorialActiveConditional : ConditionTask
    {
        protected override bool OnCheck()
        {
            return true;
        }
    }
}
