/*
 * Action that animates each AnimatablePanel named in a blackboard dictionary of panel names to
 * booleans, then ends at once.
 */
using Jalrivia.Shared.Views.Components;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using System.Linq;

namespace NodeCanvas.Tasks
{
    public class SetAnimatablePanelState : ActionTask
    {
        [BlackboardOnly]
        public BBParameter<Dictionary<string, bool>> PanelDictionary;

        protected override void OnExecute()
        {
            base.OnExecute();
            // The keys are copied into an array first and then used to look up each entry.
            var PanelNames = PanelDictionary.value.Keys.ToArray();
            for (int i = 0; i < PanelNames.Length; i++)
            {
                // Each key must name an AnimatablePanel blackboard variable. The stored boolean is
                // inverted before Animate, so a true entry passes false.
                ownerBlackboard.GetVariable<AnimatablePanel>(PanelNames[i]).value.Animate(!PanelDictionary.value[PanelNames[i]], null);
            }
            EndAction();
        }
    }
}
