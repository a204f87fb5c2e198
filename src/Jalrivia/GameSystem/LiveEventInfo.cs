/*
 * Builds the runtime view of one live event from a backend record and its local definition, then
 * answers time, progress and reward questions about it. The constructor collects each details
 * definition whose LiveEventId matches the definition's Id and wraps it in a locked
 * LiveEventDetailsInfo. ActiveFightIndex points into that list and drives ActiveDetails and
 * CompletePct. NumberOfPlays picks a reward tier, whose reward ID is then resolved against catalog
 * metadata.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using static Jalrivia.GameSystem.Services.LiveEventsService;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalrivia.GameSystem
{
    public class LiveEventInfo
    {
        /// <summary>
        /// Last minute, hour and day values seen by GetTimeRemainingText; they start at 0 and let
        /// it rewrite the caller's string only when a shown unit changes.
        /// </summary>
        private int previousMinutes;
        private int previousHours;
        private int previousDays;

        #region definitions

        public string Id { get; private set; }
        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }
        public LiveEventDefinition Definition { get; private set; }
        #endregion

        #region runtime
        /// <summary>
        /// True once Start has passed and still true after End; Expired tells a finished event
        /// apart.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return Start < DateTime.UtcNow;
            }
        }

        public bool Expired
        {
            get
            {
                return End < DateTime.UtcNow;
            }
        }

        public List<LiveEventDetailsInfo> DetailsList { get; private set; }

        /// <summary>
        /// Returns null once ActiveFightIndex has moved past the last entry, e.g. index 3 with
        /// three entries.
        /// </summary>
        public LiveEventDetailsInfo ActiveDetails
        {
            get
            {
                if (ActiveFightIndex >= DetailsList.Count)
                {
                    return null;
                }
                else
                {
                    return DetailsList[ActiveFightIndex];
                }
            }
        }

        public int ActiveFightIndex { get; set; }

        public bool IsComplete { get; set; }

        public int NumberOfPlays { get; set; }
        #endregion

        
        public LiveEventInfo(BackendLiveEvent backendLiveEvent, LiveEventDefinition definition)
        {
            Start = DateTime.Parse(backendLiveEvent.Start);
            End = DateTime.Parse(backendLiveEvent.End);
            Id = backendLiveEvent.LiveEventId;
            Definition = definition;
            DetailsList = new List<LiveEventDetailsInfo>();

            NumberOfPlays = 0;

            // DetailsList follows the enumeration order of LiveEventDetailsMap, so
            // ActiveFightIndex refers to positions in that order.
            foreach (var pair in GameDataStore.Instance.LiveEventDetailsMap)
            {
                if (pair.Value.LiveEventId == this.Definition.Id)
                {
                    AddDetailsFromDefinition(pair.Value);
                }
            }

            ActiveFightIndex = 0;
        }

        /// <summary>
        /// Each entry starts locked and not completed; if FighterId is not in FighterMap the entry
        /// is still added, with FighterInfo left unset.
        /// </summary>
        private void AddDetailsFromDefinition(LiveEventDetailsDefinition definition)
        {
            LiveEventDetailsInfo details = new LiveEventDetailsInfo()
            {
                Definition = definition,
                Completed = false,
                Dirty = false,
                Locked = true,
            };

            FighterDefinition fighterDefinition = null;

            if (GameDataStore.Instance.FighterMap.TryGetValue(definition.FighterId, out fighterDefinition))
            {
                details.FighterInfo = FighterInfo.CreateFighterAI(fighterDefinition, definition.DeckTemplateId, definition.MasteriesTemplateId, definition.HpBonus);
            }

            DetailsList.Add(details);
        }

        /// <summary>
        /// Counts down to End once the event has started and to Start before that; the branch is
        /// chosen from DateTime.UtcNow, not from currentUtcTime. Thirty seconds past End it returns
        /// -30.
        /// </summary>
        public int GetSecondsRemaining(DateTime currentUtcTime)
        {
            if (IsActive)
            {
                TimeSpan timeUntil = End - currentUtcTime;
                return (int)timeUntil.TotalSeconds;
            }
            else
            {
                TimeSpan timeUntil = Start - currentUtcTime;
                return (int)timeUntil.TotalSeconds;
            }
        }

        /// <summary>
        /// Whole days plus hours as a fraction, ignoring minutes: 2 days 12 hours 40 minutes gives
        /// 2.5.
        /// </summary>
        public float GetDaysRemaining()
        {
            TimeSpan timeUntil = End - DateTime.UtcNow;

            float time = timeUntil.Days;
            time += timeUntil.Hours / 24.0f;

            return time;
        }

        /// <summary>
        /// The string is passed by ref so the caller keeps the last text, and it is reformatted
        /// only when a unit shown at the current scale changes. Remaining time is clamped at 0, so
        /// an ended event reads as zero.
        /// </summary>
        public void GetTimeRemainingText(ref string returnString)
        {
            TimeSpan timeUntil = TimeSpan.FromSeconds(Mathf.Max(0, GetSecondsRemaining(DateTime.UtcNow)));

            int minutes = timeUntil.Minutes;
            int hours = timeUntil.Hours;
            int days = timeUntil.Days;

            // The scale picks the format: 1 day 3 hours 5 minutes gives "01d:03h:05m", 3 hours 5
            // minutes gives "03h:05m", 5 minutes gives "05m".
            if (timeUntil.Days > 0)
            {
                if (minutes != previousMinutes || hours != previousHours || days != previousDays)
                {
                    returnString = string.Format("{0:D2}d:{1:D2}h:{2:D2}m", timeUntil.Days, timeUntil.Hours, timeUntil.Minutes);
                }
            }
            else
            {
                if (timeUntil.Hours > 0)
                {
                    if (minutes != previousMinutes || hours != previousHours)
                    {
                        returnString = string.Format("{0:D2}h:{1:D2}m", timeUntil.Hours, timeUntil.Minutes);
                    }
                }
                else
                {
                    if (minutes != previousMinutes)
                    {
                        returnString = string.Format("{0:D2}m", timeUntil.Minutes);
                    }
                }
            }

            previousMinutes = minutes;
            previousHours = hours;
            previousDays = days;

            // Covers a caller string with nothing written yet, e.g. a first call where no unit
            // differs from the initial zeros; it uses the day format with the values just stored.
            if (returnString == string.Empty)
            {
                returnString = string.Format("{0:D2}d:{1:D2}h:{2:D2}m", previousDays, previousHours, previousMinutes);
            }
        }

        public CatalogMetadataDefinition GetRewardDefinition()
        {
            return GetRewardDefinitionForTier(GetRewardTier());
        }

        public CatalogMetadataDefinition GetRewardDefinitionForTier(int tier)
        {
            // With three rewards, tier 5 reads Rewards[2].
            string rewardID = Definition.Rewards[Mathf.Min(tier, Definition.Rewards.Count - 1)]; //if we are over the cap, default to the last reward

            //attempting to get the reward item from the CatalogMetadataMap, showing our remote data is paired with the local data
            if (!string.IsNullOrEmpty(rewardID))
            {
                // The reward ID is matched against ProductId across all of CatalogMetaMap and the
                // first match wins; an empty ID or no match falls through to the error log and
                // null.
                List<CatalogMetadataDefinition> rewards = (from n in GameDataStore.Instance.CatalogMetaMap.Values where n.ProductId == rewardID select n).ToList();
                if (rewards.Count > 0)
                {
                    return rewards.First();
                }
            }

            D.Error("[Live Event] We don't have reward information about this event in Metadata!");

            //we should never get here, unless server sent us an invalid LiveEventReward
            return null;
        }

        /// <summary>
        /// Fraction of entries before ActiveFightIndex: index 2 of 4 entries gives 0.5. Any index
        /// outside 0 to Count-1 gives 0.
        /// </summary>
        public float CompletePct()
        {
            if ((ActiveFightIndex < 0) || (ActiveFightIndex >= DetailsList.Count))
            {
                return 0;
            }
            else
            {
                return ActiveFightIndex / (float)DetailsList.Count;
            }
        }

        /// <summary>
        /// Returns the first index whose threshold is at least NumberOfPlays, else the last index.
        /// With thresholds 1, 5, 10: 3 plays gives tier 1 and 12 plays gives tier 2.
        /// </summary>
        public int GetRewardTier()
        {
            List<float> levels = GameDataStore.Instance.ConstantsFloatMap["LIVE_EVENT_REWARD_DISTRIBUTION"].Values;

            for (int i = 0; i < levels.Count; ++i)
            {
                if (NumberOfPlays <= levels[i])
                {
                    return i;
                }
            }

            return levels.Count - 1;
        }

        /// <summary>
        /// Pairs one details definition with the AI fighter built from it; Completed, Dirty and
        /// Locked come from LockableInfoBase.
        /// </summary>
        public class LiveEventDetailsInfo : LockableInfoBase
        {
            #region metadata
            public LiveEventDetailsDefinition Definition { get; set; }
            #endregion

            #region runtime
            public FighterInfo FighterInfo { get; set; }
            #endregion
        }
    }
}
