/*
 * Lays out a reward's currency contents inside a grid cell. After the base initialization, each
 * CurrencyBundleInfo of the reward gets its own prefab instance under ContentContainer, which is
 * filled with the bundle's image and its quantity as text.
 */
using Jalrivia.GameSystem.Containers;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Views.Attributes;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
    public class CurrencyView : AnimatedGridItem
    {
        /// <summary>
        /// Reads the grid's bound object as RewardInfo; the as cast yields null when the object is
        /// of another type.
        /// </summary>
        public RewardInfo Reward { get { return GridObject as RewardInfo; } }
        public Transform ContentContainer;
        public GameObject CurrencyBundlePrefab;

        public override void Initialize()
        {
            base.Initialize();

            for (int index = 0; index < Reward.CurrencyBundles.Count; index++)
            {
                InstantiateCurrencyBundle(Reward.CurrencyBundles[index]);
            }
        }

        private void InstantiateCurrencyBundle(CurrencyBundleInfo currencyBundle)
        {
            GameObject gameObject = Instantiate(CurrencyBundlePrefab) as GameObject;
            // Passing false keeps the prefab's local position, rotation and scale instead of
            // preserving its world placement.
            gameObject.transform.SetParent(ContentContainer, false);
            CurrencyContainer container = gameObject.GetComponent<CurrencyContainer>();

            container.Initialize(currencyBundle.GetImage(), currencyBundle.Quantity.ToString());
        }
    }
}
