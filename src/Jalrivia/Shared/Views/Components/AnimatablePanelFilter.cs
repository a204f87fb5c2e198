/*
 * Keeps a list of panel items that implement IAnimatablePanelFilterItem and sends them state
 * changes. Each item is created from a prefab or passed in, then initialized, given a filter type,
 * and linked to the AnimatablePanel on its parent. ChangeState forwards one state value to every
 * registered item.
 */
using Jalrivia.Shared.Assets;
using Jalrivia.Shared.Base;
using System.Collections.Generic;
using UnityEngine;


namespace Jalrivia.Shared.Views.Components
{
    public class AnimatablePanelFilter : BaseMonoBehaviour
    {
        List<IAnimatablePanelFilterItem> Filters = new List<IAnimatablePanelFilterItem>();

        /// <summary>
        /// Passing false to SetParent keeps the prefab's local layout rather than its world
        /// position.
        /// </summary>
        public T CreatePanel<T>(T panelPrefab, RectTransform parentTransform, int filterType = 0) where T : Component
        {
            T instObject = Instantiate(panelPrefab);
            instObject.transform.SetParent(parentTransform, false);
            AddPanel(instObject, parentTransform, filterType);
            return instObject;
        }

        /// <summary>
        /// The panel needs a component implementing IAnimatablePanelFilterItem and the parent needs
        /// an AnimatablePanel, or the calls below hit a null reference.
        /// </summary>
        public void AddPanel<T>(T panel, RectTransform parentTransform, int filterType)  where T : Component
        {
            IAnimatablePanelFilterItem panelItem = panel.GetComponent<IAnimatablePanelFilterItem>();
            Filters.Add(panelItem);
            panelItem.InitializeItem();
            panelItem.FilterType = filterType;
            panelItem.AnimatablePanel = parentTransform.GetComponent<AnimatablePanel>();
            panelItem.AnimatablePanel.SetParameters(panelItem.AnimatablePanel.Parameters);
        }

        // change state of all items
        public void ChangeState(int state)
        {
            // Items receive the state in the order they were added. A panel added twice animates
            // twice.
            for (int i = 0; i < Filters.Count; i++)
            {
                Filters[i].Animate(state);
            }
        }
    }
}
