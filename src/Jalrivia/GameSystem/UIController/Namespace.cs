// The namespace Jalrivia.GameSystem.UIController, imported by GameAPIService.cs and InventoryItemFactory.cs.
namespace Jalrivia.GameSystem.UIController
{
}
