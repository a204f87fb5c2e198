/*
 * Condition that succeeds when the blackboard flag equals the expected value, and flips that flag
 * in the same check.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{
    public class CheckFlag : ConditionTask
    {
        [BlackboardOnly]
        public BBParameter<bool> valueA;
        public BBParameter<bool> valueB = true;

        protected override string info
        {
            get { return valueA + " == " + valueB; }
        }

        protected override bool OnCheck()
        {
            //Flipと同時に判定する
            if (valueA.value == valueB.value)
            {
                // Example: with valueB true and valueA true, valueA becomes false and true is
                // returned, so an immediate second check returns false.
                valueA.value = !valueB.value;
                return true;
            }

            return false;
        }
    }
}
