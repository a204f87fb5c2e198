// The namespace Jalrivia.Shared.GameAPIService.BattleAPI, imported by BluetoothPrefighterView.
namespace Jalrivia.Shared.GameAPIService.BattleAPI
{
}
