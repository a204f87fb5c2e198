/*
 * Turns mastery nodes into bonuses on a base value. UpdateEffectsMath rebuilds MasteryEffectMap
 * from a node list, adding flat amounts per effect category and merging multipliers by adding
 * their excess over 1, with each node weighted by its Count. GetBonusEffectForValue then applies
 * the summed additions and merged multipliers of the requested categories.
 * GetBonusForListOfMasteries does the same math directly from a node list without the map. So
 * UpdateEffectsMath must run before category lookups reflect current nodes.
 */
using System;
using System.Collections.Generic;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem
{
    public class MasteriesEffectCalculator
    {
        public MasteriesEffectCalculator()
        {
            MasteryEffectMap = new Dictionary<MasteryNodeDefinition.eEffectCategory, MasteryEffectData>();
        }

        /// <summary>
        /// Filled only by UpdateEffectsMath; a category missing from it contributes nothing.
        /// </summary>
        public Dictionary<MasteryNodeDefinition.eEffectCategory, MasteryEffectData> MasteryEffectMap { get; private set; }

        /// <summary>
        /// Categories are summed, not compounded. With value 10, category A at +5 and ×1.2, and B
        /// at ×1.1, value becomes 15 and mult 1 + 0.2 + 0.1 = 1.3, giving 19.5. Passing a category
        /// twice counts it twice.
        /// </summary>
        public float GetBonusEffectForValue(float value, params MasteryNodeDefinition.eEffectCategory[] categories)
        {
            for (int i = 0; i < categories.Length; i++)
            {
                var key = categories[i];
                if (MasteryEffectMap.ContainsKey(key))
                {
                    value += MasteryEffectMap[key].Addition;
                }
            }

            // Multipliers combine by adding their excess over 1, so ×1.2 and ×1.1 give ×1.3 rather
            // than ×1.32.
            var mult = 1.0f;
            for (int i = 0; i < categories.Length; i++)
            {
                var key = categories[i];
                if (MasteryEffectMap.ContainsKey(key))
                {
                    mult += MasteryEffectMap[key].Multiplication - 1.0f;
                }
            }

            // A zero value becomes 1 so that a multiplier still produces a result; a value of 0
            // with mult 1.5 returns 1.5. A zero mult becomes 1 so that it leaves the value
            // unchanged.
            if (value == 0)
                value = 1.0f;
            if (mult == 0)
                mult = 1;

            value *= mult;

            return value;
        }



        /// <summary>
        /// Each node is applied once with its raw EffectValue, without its Count. Add values are
        /// summed into value, and Multiply values are merged as excess over 1. For example, 10 with
        /// Add 2 and Multiply 1.5 gives 12 × 1.5 = 18.
        /// </summary>
        public static float GetBonusForListOfMasteries(float value, List<MasteryNodeInfo> nodes)
        {
            var mult = 1.0f;
            for (int i = 0; i < nodes.Count; i++)
            {
                var key = nodes[i].Definition;
                if (key.EffectMath == MasteryNodeDefinition.eEffectMath.Add)
                {
                    value += key.EffectValue;
                }
                if (key.EffectMath == MasteryNodeDefinition.eEffectMath.Multiply)
                {
                    mult += key.EffectValue - 1.0f;
                }
            }
                // Same zero guards as GetBonusEffectForValue.
                if (value == 0)
                    value = 1.0f;
                if (mult == 0)
                    mult = 1.0f;

                value *= mult;

            return value;
        }






            /// <summary>
            /// Iterate over a list of mastery nodes, and calculate their total bonus (per category)
            /// </summary>
            public void UpdateEffectsMath(List<MasteryNodeInfo> defs)
        {
            // Clearing first makes the map reflect only the nodes passed in, not earlier calls.
            MasteryEffectMap.Clear();
            for (int i = 0; i < defs.Count; i++)
            {
                // A node whose category already has an entry accumulates into it. The first node
                // in a category starts from Addition 0 and Multiplication 1.
                if (MasteryEffectMap.ContainsKey(defs[i].Definition.EffectCategory))
                {
                    MasteryEffectMap[defs[i].Definition.EffectCategory].Addition = CalculateAddition(MasteryEffectMap[defs[i].Definition.EffectCategory].Addition, defs[i]);
                    MasteryEffectMap[defs[i].Definition.EffectCategory].Multiplication = CalculateMultiplication(MasteryEffectMap[defs[i].Definition.EffectCategory].Multiplication, defs[i]);
                }
                else
                {
                    var data = new MasteryEffectData
                    {
                        Addition = CalculateAddition(0, defs[i]),
                        Multiplication = CalculateMultiplication(1, defs[i])
                    };

                    MasteryEffectMap.Add(defs[i].Definition.EffectCategory, data);
                }
            }
        }

        /// <summary>
        /// The cast applies to EffectValue before scaling by Count, so 2.7 with Count 3 adds 2 × 3
        /// = 6. Subtract nodes lower the total by the same amount.
        /// </summary>
        private int CalculateAddition(int currentMod, MasteryNodeInfo info)
        {
            if (info.Definition.EffectMath == MasteryNodeDefinition.eEffectMath.Add)
            {
                currentMod += (int)info.Definition.EffectValue * info.Count;
            }
            else if (info.Definition.EffectMath == MasteryNodeDefinition.eEffectMath.Subtract)
            {
                currentMod -= (int)info.Definition.EffectValue * info.Count;
            }

            return currentMod;
        }

        /// <summary>
        /// Each Multiply node adds (EffectValue − 1) × Count. Starting at 1, a 1.1 node with Count
        /// 2 gives 1.2.
        /// </summary>
        private float CalculateMultiplication(float currentMod, MasteryNodeInfo info)
        {
            if (info.Definition.EffectMath == MasteryNodeDefinition.eEffectMath.Multiply)
            {
                currentMod += (info.Definition.EffectValue - 1.0f) * info.Count;
            }
            else if(info.Definition.EffectMath == MasteryNodeDefinition.eEffectMath.Divide)
            {
                // Any Divide node makes UpdateEffectsMath throw and leaves the map partly rebuilt.
                throw new Exception("MasteriesEffectCalculator, Division should NOT be used");
            }

            return currentMod;
        }

        /// <summary>
        /// Per-category totals: a flat integer addition and a multiplier that starts at 1.
        /// </summary>
        public class MasteryEffectData
        {
            public int Addition { get; set; }
            public float Multiplication { get; set; }
        }
    }
}
