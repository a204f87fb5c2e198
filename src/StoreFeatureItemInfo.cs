/*
 * Describes one featured store entry. The live event constructor builds an offer priced only in HC
 * from the featured definition, takes its active window from the event's start and end strings,
 * derives the item type from the offer's currency codes, and loads an optional featured fighter.
 * The other constructor just wraps an existing offer and type. IsValid tells whether the current
 * UTC time lies within the window.
 */
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using static Jalrivia.GameSystem.Services.LiveEventsService;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using System;
using System.Collections.Generic;
using SharedStoreItem = Jalrivia.Shared.GameAPIService.StoreAPI;

public class StoreFeatureItemInfo
{
    public SharedStoreItem.Offer FeatureItemOffer;
    public StoreItem.StoreItemType FeatureItemType;
    public FighterInfo FeatureFighter;
    public string FeaturedSpriteName;

    public StoreFeatureItemInfo(BackendLiveEvent backendLiveEvent, FeaturedStoresDefinition definition, SharedStoreItem.Product product)
    {
        // The definition's price becomes the only price point, under the HC code.
        var prices = new Dictionary<string, uint>
        {
            {"HC", (uint)definition.Price}
        };

        var pricePoints = new SharedStoreItem.Pricepoints(prices);
        FeatureItemOffer = new SharedStoreItem.Offer(product, pricePoints);
        if (FeatureItemOffer == null)
        {
            D.Error("[FeatureStoreItem] Could not find the offer!!");
            return;
        }


        FeatureEndTime = DateTime.Parse(backendLiveEvent.End);
        FeatureStartTime = DateTime.Parse(backendLiveEvent.Start);
        AssignFeatureItemType();
        FeatureItemDesc = definition.Description;
        FeatureItemTitle = definition.FeaturedName;
        FeaturePurchaseLimit = definition.PurchaseLimit;
        FeaturedSpriteName = definition.FeaturedSpriteName;
        // Any nonzero value counts as on.
        AlwaysOn = definition.AlwaysOn == 0 ? false : true;
        FeatureId = definition.Id;

        // featured fighter
        if (definition.FighterId == -1)
        {
            FeatureFighter = null;
        }
        else
        {
            FeatureFighter = GetFighterInfo(definition.FighterId);
        }
    }

    /// <summary>
    /// Leaves both times at DateTime.MinValue, so IsValid is false for items made this way.
    /// </summary>
    public StoreFeatureItemInfo(SharedStoreItem.Offer offer, StoreItem.StoreItemType type)
    {
        FeatureItemOffer = offer;
        FeatureItemType = type;
    }

    public string FeatureItemDesc { get; set; }

    public string FeatureItemTitle { get; set; }

    public string FeatureItemCharacterId { get; set; }

    public DateTime FeatureStartTime { get; set; }

    public DateTime FeatureEndTime { get; set; }
    public int FeatureId { get; private set; }

    public bool IsValid
    {
        get
        {
            // Both ends of the window are inclusive.
            return (this.FeatureEndTime >= DateTime.UtcNow && this.FeatureStartTime <= DateTime.UtcNow);
        }
    }

    public bool AlwaysOn { get; set; }

    public int FeaturePurchaseLimit { get; set; }

    private void AssignFeatureItemType()
    {
        // More than one code gives Bundle, a single "RM" gives PremiumCurrency, and a single "HC"
        // gives BundlePack. Any other case leaves the field at its default, PremiumCurrency, the
        // enum's 0 value.
        List<string> currencyCodes = FeatureItemOffer.Pricepoints.CurrencyCodes;
        if (currencyCodes.Count > 1)
        {
            FeatureItemType = StoreItem.StoreItemType.Bundle;
        }
        else if (currencyCodes.Count == 1)
        {
            if (currencyCodes[0] == "RM")
            {
                FeatureItemType = StoreItem.StoreItemType.PremiumCurrency;
            }
            else if (currencyCodes[0] == "HC")
            {
                FeatureItemType = StoreItem.StoreItemType.BundlePack;
            }
        }
    }

    private FighterInfo GetFighterInfo(int fighterId)
    {
        FighterDefinition fighterDefinition;
        // An unknown id leaves fighterDefinition at its default value, which is then passed to the
        // FighterInfo constructor.
        GameDataStore.Instance.FighterMap.TryGetValue(fighterId, out fighterDefinition);
        return new FighterInfo(fighterDefinition, FighterInfo.AgentTypes.Display);
    }
}
