/*
 * Two string keys: one for a default chest prefab name and one for a health slot product id.
 */
namespace Jalrivia.GameSystem
{
	public class StringConstants
	{
		public const string DefaultChestPrefabName = "DEFAULT_CHEST_PREFAB_NAME";
		public const string HealthSlotProductID = "HEALTH_SLOT_PRODUCT_ID";
	}
}
