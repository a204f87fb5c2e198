/*
 * Fills the grid with one CharacterInfoWidget per fighter of the current player, passing an empty
 * completion callback.
 */
using System.Linq;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
    public class WelcomeScreenView : FillableGrid<CharacterInfoWidget>
    {
        public void Initialize()
        {
            var playerInfo = FightingService.Instance.PlayerInfo;
            RefreshList(playerInfo.Fighters.ToList(), () => { });
        }
    }
}
