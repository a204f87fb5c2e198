/*
 * Holds the map screen's selected fight mode and routes battle rewards and results to the view
 * filter registered for that mode. Setting Mode looks up the filter in MapFilters, makes it
 * ActiveFilter and then raises ModeSet. PublishReward, PublishResult and UpdateFilters forward
 * only to ActiveFilter and do nothing when none is set. A filter must be registered through
 * AddFilter before its mode is chosen, or selecting that mode leaves the previous filter active.
 */
using Jalrivia.GameSystem.Audio;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.EventSystem;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalrivia.GameSystem.Model
{
    public class MapModel : BaseModel
    {
        public event Action<ZalviDor.Common.BattleContext.FightOrigin> ModeSet;

        ZalviDor.Common.BattleContext.FightOrigin mode = ZalviDor.Common.BattleContext.FightOrigin.None;
        public ZalviDor.Common.BattleContext.FightOrigin Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
                MapViewFilter active = null;
                // When no filter is registered for the new mode, such as None, ActiveFilter keeps
                // its previous value rather than being cleared.
                if (MapFilters.TryGetValue(mode, out active))
                {
                    ActiveFilter = active.ViewFilter;
                }
                if (ModeSet != null) ModeSet(mode);
            }
        }

        public PlayerInfo PlayerInfo { get; set; }
        public bool ModesInitialized { get; set; }
        public List<MapNode> LiveEventNodes = new List<MapNode>();
        public Dictionary<ZalviDor.Common.BattleContext.FightOrigin, MapViewFilter> MapFilters = new Dictionary<ZalviDor.Common.BattleContext.FightOrigin, MapViewFilter>();
        public IMapViewFilter ActiveFilter { get; set; }

        public void PublishReward(RewardInfo rewardInfo)
        {
            if (ActiveFilter != null)
            {
                ActiveFilter.RewardInfo = rewardInfo;
            }
        }

        public void PublishResult(ZalviDor.Common.BattleResults result)
        {
            if (ActiveFilter != null)
            {
                ActiveFilter.BattleResults = result;
            }
        }

        public void AddFilter(ZalviDor.Common.BattleContext.FightOrigin filterType, MapViewFilter filter)
        {
            // Dictionary.Add throws on a mode that already has a filter, so each mode can be
            // registered only once.
            MapFilters.Add(filterType, filter);
        }

        public void UpdateFilters()
        {
            if (ActiveFilter != null)
            {
                ActiveFilter.UpdateFilter();
            }
        }
    }
}
