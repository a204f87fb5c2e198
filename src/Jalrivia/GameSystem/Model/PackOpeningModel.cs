/*
 * Holds the state that the pack-opening controller shares with its view: the panels it hid, the
 * spawned scene and director, and the reward being shown.
 */
using Jalrivia.Shared.Views.Components;
using System.Collections.Generic;
using UnityEngine;

namespace Jalrivia.GameSystem.Model
{
    public class PackOpeningModel : BaseModel
    {
        public List<PanelInfo> PreviouslyOpenPanels;
        public Jalrivia.GameSystem.UI.PackOpeningDirector Director;
        public RewardInfo RewardInfo;
        public GameObject PackOpeningScene;
    }
}
