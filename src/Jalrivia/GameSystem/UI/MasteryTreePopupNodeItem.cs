/*
 * Fills one row of the stats popup from a fighter's MasteryNodeInfo. It shows the owned count, the
 * name and description of the node's first parent, and both the parent's effect and the node's own
 * bonus scaled by that count.
 */
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class MasteryTreePopupNodeItem : FillableGridItem
    {
        public MasteryNodeInfo NodeInfo => GridObject as MasteryNodeInfo;
        /// <summary>
        /// Parent reads index 0, so the node's definition must have at least one parent.
        /// </summary>
        public MasteryNodeDefinition Parent => NodeInfo.Definition.Parents[0] as MasteryNodeDefinition;

        public Text SkillName;
        public Text SkillEffect;
        public Text SkillDesc;
        public Text BonusEffect; 
        public Text BonusDesc;

        public Text SkillLevel;
        public Text SkillMax;
        public Image Icon;


     protected   override void OnObjectSet()
        {
            base.OnObjectSet();

            SkillLevel.text = NodeInfo.Count.ToString();
            SkillName.text = Parent.Name;
            SkillDesc.text = Parent.ShortDescription;
            BonusDesc.text = NodeInfo.Definition.ShortDescription;
            // The bonus over 1 grows linearly with the count. For example, EffectValue 1.1 with
            // Count 3 gives (0.1 * 3) + 1 = 1.3 before formatting.
            SkillEffect.text = Parent.GetFormattedValue((Parent.EffectValue - 1) * NodeInfo.Count + 1);
            BonusEffect.text = NodeInfo.Definition.GetFormattedValue((NodeInfo.Definition.EffectValue - 1) * NodeInfo.Count + 1);

            SkillMax.text = NodeInfo.Definition.NodeMax.ToString();
        }
    }
}
