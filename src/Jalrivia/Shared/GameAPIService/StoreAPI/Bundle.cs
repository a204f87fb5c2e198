/*
 * Models a store product that grants other things: a list of Content entries, each being another
 * product, a drop table with a count, or a virtual currency with an amount. All three share an Id
 * from the abstract Content base and expose it again under a type-specific name. Contents can be
 * supplied whole at construction or built up one entry at a time through AddToContents, which is
 * how ContentHelper fills bundles.
 */
using PlayFab.ClientModels;
using System.Collections.Generic;
using Jalrivia.Shared.GameAPIService.Utility;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class Bundle : Product
    {
        public abstract class Content
        {
            public Content(string id)
            {
                this.Id = id;
            }

            public string Id
            {
                get;
                private set;
            }
        }

        public class ContentProduct : Content
        {
            public ContentProduct(string productId) : base(productId)
            {
            }

            // Duplicate property added to be a bit more explicit
            public string ProductId { get { return Id; } }
        }

        public class ContentDropTable : Content
        {
            public ContentDropTable(string tableid, int quantity) : base(tableid)
            {
                this.Quantity = quantity;
            }
            // Duplicate property added to be a bit more explicit
            public string TableId { get { return Id; } }

            public int Quantity { get; private set; }
        }

        public class ContentCurrency : Content
        {
            public ContentCurrency(string currencyCode, uint quantity) : base(currencyCode)
            {
                this.Quantity = quantity;
            }

            // Duplicate property added to be a bit more explicit
            public string CurrencyCode { get { return Id; } }

            public uint Quantity { get; private set; }
        }

        /// <summary>
        /// Null until a list is supplied or the first entry is added; ToString treats null as zero
        /// contents.
        /// </summary>
        public List<Content> Contents { get; private set; }

        // Bundle Catalog Item

        public Bundle()
        {

        }

        /// <summary>
        /// Leaves Contents null; AddToContents creates the list on first use.
        /// </summary>
        public Bundle(string productId, string productClass, string displayName, List<string> tags, string customData) : base(productId, productClass, displayName, tags, customData)
        {
            this.Contents = null;
        }

        /// <summary>
        /// The caller's list is stored by reference, so later changes the caller makes to it show
        /// up in the bundle.
        /// </summary>
        public Bundle(string productId, string productClass, string displayName, List<string> tags, string customData, List<Content> contents) : base(productId, productClass, displayName, tags, customData)
        {
            this.Contents = contents;
        }

        public void AddToContents(Content content)
        {
            if (this.Contents == null)
            {
                this.Contents = new List<Content>();
            }

            this.Contents.Add(content);
        }

        public override string ToString()
        {
            // Example: with three contents the result is the base text followed by "Content Size
            // 3".
            return string.Format("{0} Content Size {1}", base.ToString(), Contents != null ? Contents.Count : 0);
        }

    }
}
