/*
 * Grid of MasteryTreePopupNodeItem rows for the stats popup. UpdateView rebuilds the rows from the
 * given list of node infos.
 */
using Jalrivia.Extensions;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class MasteryTreePopupNodeView : FillableGrid<MasteryTreePopupNodeItem>
    {
        public Action<MasteryTreePopupNodeItem> ItemSelectedAction { get; set; }


        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void UpdateView(List<MasteryNodeInfo> nodeInfos, FighterInfo fighter)
        {
           
            // The completion callback passed to RefreshList is empty, so nothing extra happens
            // once the rows are rebuilt.
            RefreshList(nodeInfos, () => { });
        }
    }
}
