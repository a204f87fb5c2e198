/*
 * Base store product: holds the id, display name, class, tags and raw JSON custom data, and gives
 * subclasses helpers to read that custom data as a string-to-string map. Initialize is virtual,
 * and subclasses override it to add their own parsing after calling the base version. The default
 * constructor leaves placeholder values until Initialize runs.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class Product
    {
        public enum Class
        {
            Unsupported,
            Card,
            Fighter,
            Fragment,
            Key,
            TimedPowerup,
            Powerup,
            Slot,
            CurrencyBundle,
            ExchangeBundle,
            Bundle,
            ContainerBundle,
            Container,
            KeyContainer,
            TimeLockedContainer,
            RefillBundle,
            WazaBundle
        }

        public Product()
        {
            string undefined = "UNDEFINED";
            DisplayName = undefined;
            ProductId = undefined;
            ProductClass = Class.Unsupported;
            CustomData = string.Empty;
        }

        /// <summary>
        /// This constructor calls the virtual Initialize, so a subclass override runs before the
        /// subclass constructor body does.
        /// </summary>
        public Product(string productId, string productClass, string displayName, List<string> tags, string customData)
        {
            Initialize(productId, productClass, displayName, tags, customData);
        }

        public string ProductId { get; private set; }

        public string DisplayName { get; private set; }

        public Class ProductClass { get; private set; }

        public string CustomData { get; private set; }

        public List<string> Tags { get; private set; }

        public virtual void Initialize(string productId, string productClass, string displayName, List<string> tags, string customData)
        {
            ProductId = productId;
            try
            {
                // Enum.Parse matches member names case-sensitively and also accepts numeric
                // strings. "Card" gives Class.Card, while "card", null or an unknown name throws
                // and falls back to Unsupported.
                ProductClass = (Class)Enum.Parse(typeof(Class), productClass);
            }
            catch
            {
                ProductClass = Class.Unsupported;
            }

            DisplayName = displayName;
            Tags = tags;
            CustomData = customData;
        }

        protected Dictionary<string, string> GetCustomData(string customData)
        {
            if (customData != null)
            {
                // The JSON must be a flat object; nested objects or arrays as values make
                // DeserializeObject throw to the caller.
                Dictionary<string, string> deserialized = JsonConvert.DeserializeObject<Dictionary<string, string>>(customData);
                return deserialized;
            }

            return new Dictionary<string, string>();
        }

        protected string GetCustomDataMetadataId()
        {
            Dictionary<string, string> dict = GetCustomData(CustomData);
            // A missing "_id" logs an error and yields an empty id rather than throwing.
            if (dict.ContainsKey("_id"))
            {
                return dict["_id"];
            }

            D.Error("Could not find custom data with key _id for product " + ProductId);
            return string.Empty;
        }

        public override string ToString()
        {
            return string.Format("{0} Class: {1} Name:\"{2}\" CustomData: {3}", ProductId, ProductClass.ToString(), DisplayName, CustomData);
        }
    }
}
