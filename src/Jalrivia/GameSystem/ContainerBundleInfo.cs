/*
 * Describes a store bundle of containers by the reward prefab it should show. CreateFromProduct
 * looks up the product id in GameDataStore.CatalogMetaMap to get a prefab name, and
 * GetFullPrefabPath joins that name to the rewards prefab folder. DefaultPath instead joins the
 * folder to the default chest prefab name held in the string constants.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using System;
using UnityEngine;

namespace Jalrivia.GameSystem
{
    /// <summary>
    /// Represents information related to a bundle of containers available for purchase in the store
    /// </summary>
    public class ContainerBundleInfo : IExchangeable
    {
        static string BundlePrefabPath = "Prefabs/Rewards/";

        public ContainerBundleInfo(string prefabName, string productId) {
            this.PrefabName = prefabName;
            this.ProductID = productId;
        }

        #region GENERICS

        public IExchangeable Origin { get; set; }
        public String ProductID { get; private set; }
        private string PrefabName { get; set; }

        /// <summary>
        /// With PrefabName "Chest", for example, this returns "Prefabs/Rewards/Chest". It returns
        /// null when no prefab name was set.
        /// </summary>
        public string GetFullPrefabPath()
        {
            if (PrefabName != null)
                return BundlePrefabPath + PrefabName;
            else
                return null;
        }

        public static ContainerBundleInfo CreateFromProduct(ContainerBundle bundleProduct)
        {
            D.Log(bundleProduct.ProductId);

            GameDataStore gameData = GameDataStore.Instance;

            // The product id is the CatalogMetaMap key that supplies the prefab name.
            if (gameData.CatalogMetaMap.ContainsKey(bundleProduct.ProductId))
            {
                var catalogMeta = GameDataStore.Instance.CatalogMetaMap[bundleProduct.ProductId];
                return new ContainerBundleInfo(catalogMeta.PrefabName, bundleProduct.ProductId);
            }
            else
            {
                // An unknown product still yields an instance, with null prefab and ProductID, so
                // GetFullPrefabPath returns null for it.
                return new ContainerBundleInfo(null, null);
            }
        }

        public static string DefaultPath()
        {
            return BundlePrefabPath + GameDataStore.Instance.ConstantsStringMap["DEFAULT_CHEST_PREFAB_NAME"].Value;
        }

        #endregion // GENERICS
    }
}
