/*
 * Grid item for one sub node of a mastery node in the sub node list. It shows the definition's
 * description and its unscaled effect value in both a selected and a deselected container. When
 * the selection changes it switches between the two containers. Its purchase, upgrade and respec
 * buttons are wired by the owning view, and their listeners are removed when the item is
 * destroyed.
 */
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class MasteryTreeSubNodeItem : FillableGridItem
    {
        //    Public Members
        public GameObject SelectedContainer;
        public Text SelectedDescription;
        public Text SelectedBonus;

        public GameObject DeselectedContainer;
        public Text DeselectedDescription;
        public Text DeselectedBonus;

        public Text NodeCount;

        public Image NodeCountContainer_Owned;
        public Image NodeCountContainer_Unowned;

        public Button PurchaseButton;
        public Button UpgradeButton;
        public Button RespecButton;

        //    Accessors/Properties
        public MasteryNodeDefinition Definition => GridObject as MasteryNodeDefinition;
        /// <summary>
        /// Parent reads index 0, so the definition must have at least one parent.
        /// </summary>
        public MasteryNodeDefinition Parent => Definition.Parents[0] as MasteryNodeDefinition;

        public override void Initialize()
        {
            base.Initialize();

            SelectedDescription.text = Definition.Description;
            DeselectedDescription.text = Definition.Description;

            // Both bonuses show the single-level EffectValue, not a value scaled by an owned
            // count.
            SelectedBonus.text = Definition.GetFormattedValue(Definition.EffectValue);
            DeselectedBonus.text = Definition.GetFormattedValue(Definition.EffectValue);
        }

        /// <summary>
        /// The base call updates the shared selection visuals first, and then exactly one of the
        /// two containers is shown.
        /// </summary>
        protected override void SelectionChanged(bool selected)
        {
            // base handles the built-in selection ui elements
            base.SelectionChanged(selected);
            // these are custom selection ui elements
            SelectedContainer.SetActiveSafe(selected);
            DeselectedContainer.SetActiveSafe(!selected);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // These buttons get their listeners from MasteryTreeSubNodeView.OnListRefreshed.
            // Removing them here means no callback can fire for a destroyed item.
            PurchaseButton.onClick.RemoveAllListeners();
            UpgradeButton.onClick.RemoveAllListeners();
            RespecButton.onClick.RemoveAllListeners();
        }
    }
}
