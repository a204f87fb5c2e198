/*
 * Powerup product that adds a duration read from the "_duration" key of its custom data, falling
 * back to 60 with a warning when the key is absent.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    using System;
    using System.Collections.Generic;

    using PlayFab.ClientModels;

    public class TimedPowerupProduct : PowerupProduct
    {
        public TimedPowerupProduct()
        {
            // EMPTY
        }

        public int DurationMinutes { get; private set; }

        public override void Initialize(string productId, string productClass, string displayName, List<string> tags, string customData)
        {
            base.Initialize(productId, productClass, displayName, tags, customData);
            var dict = GetCustomData(customData);

            if (dict.ContainsKey("_duration"))
            {
                // The value is a string parsed as an integer: "30" gives 30, and a non-numeric
                // value makes Convert.ToInt32 throw.
                DurationMinutes = Convert.ToInt32(dict["_duration"]);
            }
            else
            {
                DurationMinutes = 60;
                D.Warn("Could not find custom data with key _duration for product " + ProductId);
            }
        }

        public override string ToString()
        {
            return string.Format("{0} Duration: {1}", base.ToString(), DurationMinutes);
        }
    }
}
