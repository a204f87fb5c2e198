/*
 * Flattens a RewardInfo into two lists. RewardItems holds every reward in a fixed category order.
 * InitialItems holds each reward's root origin, with roots skipped when their ProductID is already
 * listed. Along the way it tracks the highest rarity among fighter fragments, non-initial cards
 * and fighters. Initalize does all of this synchronously and calls its callback at the end. Items
 * are linked through Origin chains, and GetOutcomes uses those chains to find which rewards came
 * directly from a given item.
 */
using System;
using System.Collections.Generic;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
    public class PackOpeningPreProcesser
    {
        /// <summary>
        /// Starts at 0, so a pack with no rated items uses index 0 for its effects.
        /// </summary>
        public int HighestRarity { get; private set; }
        public List<IExchangeable> InitialItems = new List<IExchangeable>();
        public List<IRewardSummary> RewardItems = new List<IRewardSummary>();

        private RewardInfo rewardInfo;
        private Action OnFinishedCallback;

        /// <summary>
        /// Only HighestRarity is reset. The lists keep earlier contents, so each pack relies on a
        /// new instance.
        /// </summary>
        public void Initalize(RewardInfo info, Action callback)
        {
            HighestRarity = 0;
            this.rewardInfo = info;
            OnFinishedCallback = callback;
            ProcessRewards();
        }

        private void ProcessRewards()
        {
            for (int index = 0; index < rewardInfo.Consumables.Count; index++)
            {
                RewardItems.Add(rewardInfo.Consumables[index]);
                AddIfUnique(rewardInfo.Consumables[index]);
            }

            for (int index = 0; index < rewardInfo.Containers.Count; index++)
            {
                RewardItems.Add(rewardInfo.Containers[index]);
                AddIfUnique(rewardInfo.Containers[index]);
            }

            for (int index = 0; index < rewardInfo.KeyContainers.Count; index++)
            {
                RewardItems.Add(rewardInfo.KeyContainers[index]);
                AddIfUnique(rewardInfo.KeyContainers[index]);
            }

            for (int index = 0; index < rewardInfo.CurrencyBundles.Count; index++)
            {
                RewardItems.Add(rewardInfo.CurrencyBundles[index]);
                AddIfUnique(rewardInfo.CurrencyBundles[index]);
            }

            for (int index = 0; index < rewardInfo.FighterFragments.Count; index++)
            {
                if (rewardInfo.FighterFragments[index].FighterInfo.FighterRarity > HighestRarity)
                {
                    HighestRarity = rewardInfo.FighterFragments[index].FighterInfo.FighterRarity;
                }
                RewardItems.Add(rewardInfo.FighterFragments[index]);
                AddIfUnique(rewardInfo.FighterFragments[index]);
            }

            // Cards flagged IsInitial are skipped entirely: they are not listed, counted or rated.
            for (int index = 0; index < rewardInfo.Cards.Count; index++)
            {
                if (!rewardInfo.Cards[index].CardDefinition.IsInitial)
                {
                    if (rewardInfo.Cards[index].CardDefinition.Rarity > HighestRarity)
                    {
                        HighestRarity = rewardInfo.Cards[index].CardDefinition.Rarity;
                    }
                    RewardItems.Add(rewardInfo.Cards[index]);
                    AddIfUnique(rewardInfo.Cards[index]);
                }
            }


            for (int index = 0; index < rewardInfo.ContainerBundles.Count; index++)
            {
                RewardItems.Add(rewardInfo.ContainerBundles[index] as IRewardSummary);
                AddIfUnique(rewardInfo.ContainerBundles[index]);
            }

            for (int index = 0; index < rewardInfo.Fighters.Count; index++)
            {
                if (rewardInfo.Fighters[index].FighterRarity > HighestRarity)
                {
                    HighestRarity = rewardInfo.Fighters[index].FighterRarity;
                }
                RewardItems.Add(rewardInfo.Fighters[index]);
                AddIfUnique(rewardInfo.Fighters[index]);
            }

            if (OnFinishedCallback != null)
            {
                OnFinishedCallback();
            }
        }

        /// <summary>
        /// Follows Origin until an item has none. For C→B→A, GetOrigin(C) returns A.
        /// </summary>
        private IExchangeable GetOrigin(IExchangeable item)
        {
            if(item.Origin == null) 
            {
                return item;
            }
            return GetOrigin(item.Origin);
        }

        /// <summary>
        /// Walks up toCheck's chain and returns the link whose Origin has the target's ProductID,
        /// which is the item made directly from the target. For C→B→A with target A: C's origin B
        /// does not match, so it recurses on B; B's origin A matches, so B is returned. It returns
        /// null if the chain ends, or if it reaches a link whose own ProductID equals the target's.
        /// </summary>
        private IExchangeable ReturnIfHasOrigin(IExchangeable toCheck, IExchangeable originObject)
        {
            if(toCheck.Origin != null && toCheck.ProductID != originObject.ProductID)
            {
                if(toCheck.Origin.ProductID == originObject.ProductID) 
                {
                    return toCheck;
                }
                else 
                {
                    return ReturnIfHasOrigin(toCheck.Origin, originObject);
                }
            }

            return null;
        }

        /// <summary>
        /// Scans every reward for a chain leading to the item. Results are deduplicated by
        /// ProductID, so several rewards sharing one derived item yield it once.
        /// </summary>
        public List<IExchangeable> GetOutcomes(IExchangeable item)
        {
            List<IExchangeable> found = new List<IExchangeable>();
            for (int index = 0; index < RewardItems.Count; index++)
            {
                var toCheck = RewardItems[index] as IExchangeable;
                var outcome = ReturnIfHasOrigin(toCheck, item);
                if (outcome != null)
                {
                    if (IsUnique(outcome, found))
                    {
                        found.Add(outcome);
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Filters by runtime type and keeps the input order.
        /// </summary>
        public List<OutputType> GetItemOfTypeOfType<OutputType>(List<IExchangeable> items)
        {
            List<OutputType> found = new List<OutputType>();
            for (int index = 0; index < items.Count; index++)
            {
                if (items[index] is OutputType)
                {
                    found.Add((OutputType)items[index]);
                }
            }

            return found;
        }

        /// <summary>
        /// Uniqueness is by ProductID only, not by reference.
        /// </summary>
        public bool IsUnique(IExchangeable item, List<IExchangeable> list)
        {
            for (int index = 0; index < list.Count; index++)
            {
                if (list[index].ProductID == item.ProductID)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A reward with no Origin is always added as its own root, even if its ProductID is
        /// already present. A reward with an Origin adds its root only when no listed item has that
        /// root's ProductID.
        /// </summary>
        private void AddIfUnique(IExchangeable reward)
        {
            var initialReward = GetOrigin(reward);
            if (reward.Origin == null || IsUnique(initialReward, InitialItems))
            {
                InitialItems.Add(initialReward);
            }
        }
    }
}
