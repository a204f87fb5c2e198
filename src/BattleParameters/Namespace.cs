// The namespace BattleParameters, imported by Jalrivia/Shared/GameAPIService/GameAPIService.cs.
namespace BattleParameters
{
}
