/*
 * Inventory item types for stackable goods, powerups and time-locked containers. Each type has an
 * Initialize overload that copies fields from its matching product and passes the rest up to the
 * base overload, so a timed powerup goes through the powerup and stackable levels before reaching
 * InventoryItem. A container goes straight to InventoryItem and keeps its purchase time, duration
 * and unlock thresholds. From these it works out the time remaining and the matching unlock
 * product for a UTC time the caller supplies.
 */
using System;
using System.Collections.Generic;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using PlayFab.ClientModels;
using UnityEngine;


namespace Jalrivia.Shared.GameAPIService.InventoryAPI
{
	#region StackableInventoryItem Implementations

	public class PowerupInventoryItem : StackableInventoryItem
	{
		public string MetadataId { get; private set; }

		/// <summary>
		/// This is a new overload, not an override. Calling the Product-typed overload directly
		/// skips it and leaves MetadataId null.
		/// </summary>
		public virtual void Initialize(string instanceId, uint useCount, Data data, PowerupProduct product)
		{
			base.Initialize(instanceId, useCount, data, product);

			MetadataId = product.MetadataId;
		}

		public override string ToString()
		{
			return string.Format("{0} MetadataId: {1}", base.ToString(), MetadataId);
		}
	}

	public class SlotInventoryItem : StackableInventoryItem
	{
		public virtual void Initialize(string instanceId, uint useCount, Data data, SlotProduct product)
		{
			base.Initialize(instanceId, useCount, data, product);
		}
	}

	public class StackableInventoryItem : InventoryItem
	{
		public uint Count { get; set; }

		public StackableInventoryItem()
		{
		}

		public virtual void Initialize(string instanceId, uint count, Data data, Product product)
		{
			base.Initialize(instanceId, data, product);

			Count = count;
		}

		public override string ToString()
		{
			return string.Format("{0} Count: {1}", base.ToString(), Count);
		}
	}

	public class TimeLockedContainerInventoryItem : InventoryItem
	{
		private DateTime purchaseDate;

		private int duration;
		private int containerSize;
		private int containerTier;
		/// <summary>
		/// Unlock product ids keyed by duration in minutes. The keys stay in ascending order
		/// whatever order UnlockList has, and a repeated duration makes Add throw.
		/// </summary>
		private SortedList<int, string> unlockKeys;

		public virtual void Initialize(string instanceId, DateTime purchaseDate, Data data, TimeLockedContainer product)
		{
			base.Initialize(instanceId, data, product);

			this.purchaseDate = purchaseDate;
			duration = product.Duration;
			containerSize = product.Size;
			containerTier = product.Tier;
			unlockKeys = new SortedList<int, string>(product.UnlockList.Length);
			for (int i = 0; i < product.UnlockList.Length; i++)
			{
				unlockKeys.Add(product.UnlockList[i].Duration, product.UnlockList[i].ProductId);
			}
		}

		public int GetMinutesRemaining(DateTime currentUtcTime)
		{
			int result = GetSecondsRemaining(currentUtcTime);
			// Integer division truncates toward zero, so 3000 seconds gives 50 and -30 seconds
			// gives 0.
			return (result / 60);
		}

		public int GetSecondsRemaining(DateTime currentUtcTime)
		{
			TimeSpan elapsedTimespan = currentUtcTime - purchaseDate;
			// Example: a 60-minute duration with 600 seconds elapsed gives 3600 - 600 = 3000. The
			// value turns negative once the duration has passed.
			int result = (duration * 60) - (int)elapsedTimespan.TotalSeconds;
			return result;
		}

		public DateTime GetPurchaseDate()
		{
			return purchaseDate;
		}

		public int GetTotalDuration()
		{
			return duration;
		}

		public int GetContainerSize()
		{
			return containerSize;
		}

		public int GetContainerTier()
		{
			return containerTier;
		}

		public string GetUnlockProductFromUTCTime(DateTime currentTime)
		{
			int remainingMins = GetMinutesRemaining(currentTime);
			// Returns the product of the first, smallest threshold that still covers the remaining
			// minutes. With thresholds 30, 60 and 120 and 45 minutes left, the 60 entry wins. At
			// least one unlock entry is needed for the fallback below.
			for (int i = 0; i < unlockKeys.Count; i++)
			{
				if (remainingMins <= unlockKeys.Keys[i])
				{
					return unlockKeys.Values[i];
				}
			}
			// No threshold is large enough, for example with 200 minutes left, so the product of
			// the largest threshold is used.
			return unlockKeys.Values[unlockKeys.Count - 1];
		}

		public override string ToString()
		{
			return string.Format("{0} Purchase Date : {1} Duration : {2}m", base.ToString(), purchaseDate.ToShortDateString(), duration);
		}
	}

	public class TimedPowerupInventoryItem : PowerupInventoryItem
	{
		public int DurationMinutes { get; private set; }

		public virtual void Initialize(string instanceId, uint useCount, Data data, TimedPowerupProduct product)
		{
			base.Initialize(instanceId, useCount, data, product);

			DurationMinutes = product.DurationMinutes;
		}

		public override string ToString()
		{
			return string.Format("{0} Duration: {1}", base.ToString(), DurationMinutes);
		}
	}

	#endregion
}
