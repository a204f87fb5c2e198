using Jalrivia.Shared.GameAPIService.StoreAPI;

namespace Jalrivia.GameSystem.Model
{
    public class InventoryModel : BaseModel
    {
        /// <summary>
        /// Matched against InventoryGrid.InventoryType to pick the grid that shows each kind.
        /// Container is the only kind.
        /// </summary>
        public enum InventoryType
        {
            Container,
        }
        
        /// <summary>
        /// Gets or sets the PlayerInfo used to retrieve the inventory for display
        /// </summary>
        /// <value>The player info.</value>
        public PlayerInfo PlayerInfo { get; set; }

        /// <summary>
        /// Gets or sets if the player info is loaded (has been pulled in).
        /// </summary>
        /// <value><c>true</c> if player info loaded; otherwise, <c>false</c>.</value>
        public bool PlayerInfoLoaded { get; set; }
    }
}
