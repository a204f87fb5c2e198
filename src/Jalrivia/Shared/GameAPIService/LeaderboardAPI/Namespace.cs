// The namespace Jalrivia.Shared.GameAPIService.LeaderboardAPI, imported by ArbitrateResponse.
namespace Jalrivia.Shared.GameAPIService.LeaderboardAPI
{
}
