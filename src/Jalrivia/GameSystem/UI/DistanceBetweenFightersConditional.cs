/*
 * Condition that compares the first fighter's distance to its enemy, as reported by that fighter's
 * battle core interface, with ComparisonValue, using a strict less-than or greater-than test.
 * Without a valid battle context it returns false.
 */
using UnityEngine;
using NodeCanvas.Framework;

namespace Jalrivia.GameSystem.UI
{
    public class DistanceBetweenFightersConditional : ConditionTask
    {
        public enum eComparator
        {
            LessThan,
            GreaterThan
        }
        public eComparator Comparator;
        public float ComparisonValue = 1.0f;

        protected override bool OnCheck()
        {
            var context = FindContext();
            if (context == null)
            {
                return false;
            }

            float dist = context.Fighters[0].BattleCoreInterface.getEnemyDistance();

            switch (Comparator)
            {
                case eComparator.GreaterThan:
                    // Both tests are strict, so a distance exactly equal to ComparisonValue fails
                    // either comparator; for example, 1.0 against the default 1.0 fails both.
                    return dist > ComparisonValue;

                case eComparator.LessThan:
                    return dist < ComparisonValue;
            }

            return false;
        }

        protected ZalviDor.Common.BattleContext FindContext()
        {
            var context = ZalviDor.Common.BindingService.Instance.Context;
            if (context == null || context.Fighters == null || context.Fighters[0] == null)
            {
                D.Error("Task couldn't find valid battle context");
                return null;
            }

            return context;
        }
    }
}
