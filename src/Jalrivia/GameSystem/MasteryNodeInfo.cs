/*
 * Pairs a mastery definition with a lock flag and a Count used as a multiplier by
 * MasteriesEffectCalculator; ToString reports the name and the number of subnodes.
 */
using System.Linq;
using Jalrivia.GameSystem.UI;
using Jalrivia.GameSystem.ViewUtilities;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem
{
    /// <summary>
    /// Wrapper class to hold definition data with extra flags for UI.
    /// </summary>
    public class MasteryNodeInfo
    {
        public MasteryNodeInfo(MasteryNodeDefinition definition)
        {
            Definition = definition;
            // A new node counts once. The calculator scales Add, Subtract and Multiply effects by
            // this value.
            Count = 1;
        }

        public MasteryNodeDefinition Definition { get; set; }
        public bool Locked { get; set; }
        public int Count { get; set; }

        public override string ToString()
        {
            return string.Format("{0} with {1} subnodes", Definition.Name, Definition.SubNodes == null ? 0 : Definition.SubNodes.Count);
        }
    }
}
