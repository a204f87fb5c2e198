/*
 * Holds the loaded store products and answers lookups by id or by type. RegisterProducts must run
 * first: it stores the list and builds the two indexes that the find methods read. Both find
 * methods throw instead of returning null when nothing matches.
 */
using System.Collections.Generic;
using System;
using PlayFab.ClientModels;
using Jalrivia.Shared.Base;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class Catalog : ICatalog
    {
        public List<Product> Products { get; private set; }
        private Dictionary<string, Product> productMap;
        /// <summary>
        /// Keyed by each product's exact runtime type, not its base types, so a Container is listed
        /// under Container only, never under Bundle. A predicate search for Bundle therefore skips
        /// containers.
        /// </summary>
        private Dictionary<Type, List<Product>> productTypeMap;

        public Catalog()
        {
        }

        public void RegisterProducts(List<Product> products)
        {
            this.Products = products;

            this.productMap = new Dictionary<string, Product>(products.Count);
            this.productTypeMap = new Dictionary<Type, List<Product>>();
            for (int p = 0; p < products.Count; p++)
            {
                var product = products[p];
                // Dictionary.Add throws on a repeated ProductId, so ids must be unique within the
                // list.
                this.productMap.Add(product.ProductId, product);

                var productType = product.GetType();

                if (!this.productTypeMap.ContainsKey(productType))
                {
                    this.productTypeMap.Add(productType, new List<Product>());
                }

                this.productTypeMap[productType].Add(product);
            }
        }

        public T FindProductWithId<T>(string id) where T : Product
        {
            // The is T check accepts subclasses, so asking for a Bundle with a Container's id
            // succeeds.
            if (this.productMap.ContainsKey(id) && this.productMap[id] is T)
            {
                return this.productMap[id] as T;
            }

            throw new Exception(string.Format("Product with id {0} and type {1} not found in catalog", id, typeof(T).Name));
        }

        public T FindProductWithPredicate<T>(Predicate<T> predicate) where T : Product
        {
            var type = typeof(T);

            if (this.productTypeMap.ContainsKey(type))
            {
                var list = this.productTypeMap[type];

                for (int i = 0; i < list.Count; i++)
                {
                    var product = list[i] as T;

                    if (predicate(product))
                    {
                        return product;
                    }
                }
            }

            throw new Exception(string.Format("Products of type {0} not found in catalog", type.Name));
        }
    }
}
